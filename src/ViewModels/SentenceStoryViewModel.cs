/*
 * Backs a story list for the selected menu. Setting MenuModel loads the menu's newest stories from
 * the local database and then saves the server's stories into it, in the background when a cached
 * list exists and awaited otherwise. Likes are toggled in place, saved, and reported to the server
 * when set. A refresh message from StoryDetailViewModel sets a flag that checkToRefresh turns into
 * one delayed reload.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Refit;
using Xamarin.Forms;
using System.Net.Http;
using System.Collections.Generic;
using ComedyStory.Models;
using ComedyStory.Apis;
using ComedyStory.Utils;

namespace ComedyStory.ViewModels
{
    public class SentenceStoryViewModel : BaseViewModel
    {
        private ObservableCollection<StoryModel> storyItems;

        private MenuModel menu;

        private bool isRefreshing;

        private string message;

        private bool isShowingMessage;

        /// <summary>
        /// The StoryDetailViewModel message sets this and checkToRefresh clears it, so repeated
        /// messages collapse into one reload.
        /// </summary>
        private bool shouldRefresh;

        public SentenceStoryViewModel()
        {
            storyItems = new ObservableCollection<StoryModel>();
            MessagingCenter.Subscribe<StoryDetailViewModel>(this, Constants.REFRESH_STORY_LIST_KEY, (sender) =>
            {
                shouldRefresh = true;
            });
        }

        /// <summary>
        /// Assigning a menu starts loading straight away; a null menu makes GetStoriesByType return
        /// at once.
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
                // Visible only for non-empty text; null and "" both hide the message.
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

        /// <summary>
        /// A new Command is created on each read of the property; executing it repeats the full
        /// load and sync.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetStoriesByType();
                });
            }
        }

        /// <summary>
        /// Flips IsLike between 0 and 1 and moves LikeNumber with it, so 0 and 3 become 1 and 4.
        /// The list entry and the database are updated either way, but the server request goes out
        /// only for a like, never for an unlike.
        /// </summary>
        public void LikeStory(StoryModel storyModel)
        {
            if (storyModel.IsLike > 0)
            {
                storyModel.IsLike = 0;
                storyModel.LikeNumber -= 1;
            }
            else
            {
                storyModel.IsLike = 1;
                storyModel.LikeNumber += 1;
            }
            UpdateStoryList(storyModel);
            // Announces StoryItems as a whole in addition to the Replace change raised by
            // UpdateStoryList.
            OnPropertyChanged("StoryItems");
            App.AppDatabase.StoryDB.SaveItemAsync(storyModel, true);
            if (storyModel.IsLike > 0)
            {
                likeStory(storyModel.ServerId);
            }
        }

        /// <summary>
        /// Looks for the first entry with the same LocalId and reassigns it through the indexer,
        /// which raises a Replace change for that row. When no entry matches, nothing changes.
        /// </summary>
        private void UpdateStoryList(StoryModel story)
        {
            for (var i = 0; i < storyItems.Count; i++)
            {
                if (story.LocalId == storyItems[i].LocalId)
                {
                    storyItems[i] = story;
                    return;
                }
            }
        }

        /// <summary>
        /// Creates a Refit client for HOST with a 10-second timeout and sends {"story_id": id}. The
        /// call's task is not awaited, so its outcome is never observed here. Errors while building
        /// the client or starting the call are swallowed.
        /// </summary>
        private void likeStory(int serverStoryId)
        {
            try
            {
                IWelmetorApis welmetorApi = RestService.For<IWelmetorApis>(new HttpClient()
                {
                    BaseAddress = new Uri(Constants.HOST),
                    Timeout = TimeSpan.FromSeconds(10)
                }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
                Dictionary<string, object> storyIdDictionary = new Dictionary<string, object>();
                storyIdDictionary.Add("story_id", serverStoryId);
                welmetorApi.LikeStory(storyIdDictionary);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the cached list, then syncs the menu's stories from the server into the database.
        /// The Count check below decides whether that sync runs in the background or is awaited.
        /// </summary>
        public async Task GetStoriesByType()
        {
            if (menu == null)
            {
                return;
            }
			IsRefreshing = true;
            GetLocalStory();
            IWelmetorApis welmetorApi = RestService.For<IWelmetorApis>(new HttpClient()
            {
                BaseAddress = new Uri(Constants.HOST),
                Timeout = TimeSpan.FromSeconds(10)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // With a cache, the server fetch updates the database in the background and then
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
                            Device.BeginInvokeOnMainThread(() => GetLocalStory());
                        }
                    });
                }
                catch
                { 
                }
            }
            else
            {
                // When the list is empty, the request is awaited and any exception is ignored. The
                // database is then read again either way, so the empty message appears if nothing
                // arrived.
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
                catch
                {
                }
                await GetLocalStory();
            }
            // On the cached path the spinner is turned off while the background sync may still be
            // running.
            IsRefreshing = false;
        }

        /// <summary>
        /// Clears the current collection before replacing it. If the query yields null, the list
        /// therefore ends up empty and the empty message shows; otherwise a new collection holding
        /// the stories takes its place. Unlike the image list, this method leaves IsRefreshing
        /// alone.
        /// </summary>
        public async Task GetLocalStory()
        {
            if (menu == null)
            {
                return;
            }
            List<StoryModel> stories = await App.AppDatabase.StoryDB.GetNewestStoriesAync(menu.ServerId);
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
                // Clearing the flag before waiting 500 ms means only the first call after a
                // message reloads.
                shouldRefresh = false;
                await Task.Delay(500);
                GetLocalStory();
            }
        }
    }
}
