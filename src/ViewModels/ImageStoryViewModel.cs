/*
 * Backs a story list for the selected menu. Setting MenuModel loads that menu's newest stories
 * from the local database and then brings in the server's stories, and the bound list, spinner and
 * empty message follow through property notifications. Likes are toggled in place, saved, and
 * reported to the server. A refresh message from StoryDetailViewModel only raises a flag, and
 * checkToRefresh later consumes that flag with one reload from the database.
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
    public class ImageStoryViewModel : BaseViewModel
    {
        private ObservableCollection<StoryModel> storyItems;

        private MenuModel menu;

        private bool isRefreshing;

        private string message;

        private bool isShowingMessage;

        /// <summary>
        /// The StoryDetailViewModel message sets this flag and checkToRefresh clears it, so several
        /// messages between two checks still cause a single reload.
        /// </summary>
        private bool shouldRefresh;

        public ImageStoryViewModel()
        {
            storyItems = new ObservableCollection<StoryModel>();
            MessagingCenter.Subscribe<StoryDetailViewModel>(this, Constants.REFRESH_STORY_LIST_KEY, (sender) =>
            {
                shouldRefresh = true;
            });
        }

        /// <summary>
        /// Assigning a menu starts GetStoriesByType at once; assigning null makes that call return
        /// without loading anything.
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
                // Any non-empty text shows the message; null or "" hides it.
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
        /// A new Command is built on every read of this property, and each execution runs the full
        /// local load and server sync.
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
        /// Toggles the like state in place: IsLike 0 with LikeNumber 5 becomes 1 and 6, and a
        /// second call brings it back to 0 and 5. The list and the database are updated either way.
        /// The server is told only when the story ends up liked, so unliking sends nothing.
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
            // Also announces the StoryItems property itself, so bindings to it re-read the
            // collection.
            OnPropertyChanged("StoryItems");
            App.AppDatabase.StoryDB.SaveItemAsync(storyModel, true);
            if (storyModel.IsLike > 0) {
                likeStory(storyModel.ServerId);
            }
        }

        /// <summary>
        /// Finds the entry with the same LocalId and assigns it through the indexer. That raises a
        /// Replace collection change, so the row rebinds even when the same object goes back in.
        /// With no match the list is left unchanged.
        /// </summary>
        private void UpdateStoryList(StoryModel story)
        {
            for (var i=0; i < storyItems.Count; i++)
            {
                if (story.LocalId == storyItems[i].LocalId)
                {
                    storyItems[i] = story;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a Refit client on HOST with a 10-second timeout and Newtonsoft serialization,
        /// then sends a body of {"story_id": id}. The returned task is neither awaited nor
        /// inspected. Exceptions thrown while building the client or starting the call are
        /// discarded.
        /// </summary>
        private void likeStory(int serverStoryId) {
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
            catch {
            }
        }

        /// <summary>
        /// Shows the cached list first, then fetches the menu's stories from the server and saves
        /// each one into the database. Which of the two paths below runs depends on whether the
        /// list has entries at the time of the check.
        /// </summary>
        public async Task GetStoriesByType()
        {
            // Without a menu there is no ServerId to query, so nothing is loaded or fetched.
            if (menu == null) {
                return;
            }
            IsRefreshing = true;
            GetLocalStory();
            IWelmetorApis welmetorApi = RestService.For<IWelmetorApis>(new HttpClient()
            {
                BaseAddress = new Uri(Constants.HOST),
                Timeout = TimeSpan.FromSeconds(10)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // When cached stories exist, the server fetch runs in the background, writes to the
            // database and then reloads the list on screen from it.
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
            else {
                // With nothing cached, the fetch is awaited and any failure is ignored. The list
                // is then reloaded from the database whether or not anything was saved, which is
                // what shows the empty message when the server has nothing.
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
                await GetLocalStory();
            }
            // On the cached path this line is reached as soon as the background request has
            // started, so the spinner stops before that sync finishes.
            IsRefreshing = false;
        }

        /// <summary>
        /// Replaces the field with a new collection of the menu's newest stories from the database;
        /// if the query yields null, the previous list stays. An empty result shows the empty
        /// message, and any other result clears it. StoryItems is announced once at the end, after
        /// the field has been swapped.
        /// </summary>
        public async Task GetLocalStory()
        {
            if (menu == null)
            {
                return;
            }
            IsRefreshing = true;
            List<StoryModel> stories = await App.AppDatabase.StoryDB.GetNewestStoriesAync(menu.ServerId);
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
            IsRefreshing = false;
            OnPropertyChanged("StoryItems");
        }

        // Check to refresh: when user read story we should refresh, only refresh one time
        public async Task checkToRefresh()
        {
            // have to delay
            if (shouldRefresh)
            {
                // The flag is cleared before the delay, so a second call during the 500 ms wait
                // does not start another reload.
                shouldRefresh = false;
                await Task.Delay(500);
                GetLocalStory();
            }
        }
    }
}
