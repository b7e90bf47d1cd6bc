/*
 * Backs a story list for one menu, filtered by read state: IsRead chooses between the read and the
 * unread stories in the local database. Setting MenuModel loads the cached list, then brings in
 * the server's stories, in the background when the list already had entries and awaited otherwise.
 * A refresh message from StoryDetailViewModel sets a flag that checkToRefresh consumes with one
 * delayed reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Refit;
using Xamarin.Forms;
using ComedyStory.Models;
using ComedyStory.Apis;
using ComedyStory.Utils;
using System.Net.Http;

namespace ComedyStory.ViewModels
{
    public class StoryListViewModel : BaseViewModel
    {
        private ObservableCollection<StoryModel> storyItems;

        private MenuModel menu;

        private bool isRefreshing;

        private string message;

        private bool isShowingMessage;

        /// <summary>
        /// Set by the StoryDetailViewModel message and cleared by checkToRefresh, so repeated
        /// messages cause one reload.
        /// </summary>
        private bool shouldRefresh;

        /// <summary>
        /// IsRead is read when loading starts, and the MenuModel setter starts loading at once, so
        /// the value present at that moment decides the first list.
        /// </summary>
        public bool IsRead
        {
            get;
            set;
        }

        public StoryListViewModel()
        {
            storyItems = new ObservableCollection<StoryModel>();
            MessagingCenter.Subscribe<StoryDetailViewModel>(this, Constants.REFRESH_STORY_LIST_KEY, (sender) =>
            {
                shouldRefresh = true;
            });
        }

        /// <summary>
        /// Assigning a menu starts GetStoriesByType immediately; a null menu makes it return
        /// without loading.
        /// </summary>
        public MenuModel MenuModel
        {
            set
            {
                menu = value;
                GetStoriesByType();
            }
            get
            {
                return menu;
            }
        }

        public string Message
        {
            set
            {
                message = value;
                // Only non-empty text shows the message; null or "" hides it.
                IsShowingMessage = message != null && message.Length > 0;
                OnPropertyChanged("Message");
            }
            get
            {
                return message;
            }
        }

        public bool IsShowingMessage
        {
            set
            {
                isShowingMessage = value;
                OnPropertyChanged("IsShowingMessage");
            }
            get
            {
                return isShowingMessage;
            }
        }


        public ObservableCollection<StoryModel> StoryItems
        {
            get { return storyItems; }
            set
            {
                storyItems = value;
                OnPropertyChanged("StoryItems");
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Each read returns a new Command, and running it repeats the whole load and sync
                // with the current IsRead.
                return new Command(async () =>
                {
                    await GetStoriesByType();
                });
            }
        }

        public async Task GetStoriesByType()
        {
            if (menu == null)
            {
                return;
            }
			IsRefreshing = true;
            // Awaited, so the Count check below sees what is stored now.
            await GetLocalStory(IsRead);
            IWelmetorApis welmetorApi = RestService.For<IWelmetorApis>(new HttpClient()
            {
                BaseAddress = new Uri(Constants.HOST),
                Timeout = TimeSpan.FromSeconds(10)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // With a cache, the server sync updates the database in the background and then
            // reloads the list.
            if (StoryItems.Count > 0)
            {
                try
                {
                    welmetorApi.GetStories(menu.ServerId).ContinueWith(async (result) =>
                    {
                        ObservableCollection<StoryModel> items = result.Result;
                        if (items != null && items.Count > 0)
                        {
                            foreach (StoryModel item in items)
                            {
                                await App.AppDatabase.StoryDB.SaveItemAsync(item, false);
                            }
                            // The reload changes the bound collection, so it is posted to the main
                            // thread. It uses IsRead as it is when the reload runs.
                            Device.BeginInvokeOnMainThread(() => GetLocalStory(IsRead));
                        }
                    });
                }
                catch
                {
                }
            }
            else
            {
                // Only the unread list contacts the server when the list is empty; a read list
                // goes straight to the database. In both cases the final database load decides
                // between the list and the empty message.
                if (!IsRead) {
                    try
                    {
                        ObservableCollection<StoryModel> items = await welmetorApi.GetStories(menu.ServerId);
                        if (items != null && items.Count > 0)
                        {
                            foreach (StoryModel item in items)
                            {
                                await App.AppDatabase.StoryDB.SaveItemAsync(item, false);
                            }
                        }
                    }
                    catch {
                    }
                }
                await GetLocalStory(IsRead);
            }
            // On the cached path the spinner stops before the background sync completes.
            IsRefreshing = false;
        }

        /// <summary>
        /// Picks the read or unread query for the menu's ServerId. The old collection is cleared
        /// first, so a null result leaves an empty list with the empty message showing; otherwise a
        /// new collection replaces it. StoryItems is announced at the end so bindings pick up the
        /// new instance.
        /// </summary>
        public async Task GetLocalStory(bool isRead)
        {
            if (menu == null)
            {
                return;
            }
            List<StoryModel> stories;
            if (isRead)
            {
                stories = await App.AppDatabase.StoryDB.GetReadStoriesAync(menu.ServerId);
            }
            else
            {
                stories = await App.AppDatabase.StoryDB.GetNotReadStoriesAync(menu.ServerId);
            }
            storyItems.Clear();
            if (stories != null)
            {
                storyItems = new ObservableCollection<StoryModel>(stories);
            }

            if (StoryItems.Count == 0)
            {
                Message = "Không có truyện";
            }
            else
            {
                Message = "";
            }
            OnPropertyChanged("StoryItems");
        }

        // Check to refresh: when user read story we should refresh, only refresh one time
        public async Task checkToRefresh()
        {
            // have to delay
            if (shouldRefresh)
            {
                // The flag is reset before the 500 ms wait, so only one reload follows each burst
                // of messages.
                shouldRefresh = false;
                await Task.Delay(500);
                GetLocalStory(IsRead);
            }
        }
    }
}
