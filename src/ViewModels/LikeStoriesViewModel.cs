/*
 * Backs the liked-stories list by loading every liked story from the local database, with no
 * server request. It shows the empty message when no story is liked. A refresh message from
 * StoryDetailViewModel reloads the list at once. The menu only gates loading; its value is not
 * used in the query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Refit;
using Xamarin.Forms;
using ComedyStory.Models;
using ComedyStory.Utils;

namespace ComedyStory.ViewModels
{
    public class LikeStoriesViewModel : BaseViewModel
    {
        private ObservableCollection<StoryModel> storyItems;

        private MenuModel menu;

        private bool isRefreshing;

        private string message;

        private bool isShowingMessage;

        public bool IsRead
        {
            get;
            set;
        }

        public LikeStoriesViewModel()
        {
            storyItems = new ObservableCollection<StoryModel>();
            // Unlike the other story lists, this one reloads immediately on the message instead of
            // setting a flag for later.
            MessagingCenter.Subscribe<StoryDetailViewModel>(this, Constants.REFRESH_STORY_LIST_KEY, (sender) =>
            {
                GetLocalStory();
            });
        }

        public MenuModel MenuModel
        {
            set
            {
                menu = value;
                GetLikedStories();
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
                return new Command(async () =>
                {
                    await GetLikedStories();
                });
            }
        }

        /// <summary>
        /// Wraps GetLocalStory with the refresh spinner and returns early when no menu has been
        /// set.
        /// </summary>
        public async Task GetLikedStories()
        {
            if (menu == null)
            {
                return;
            }
			IsRefreshing = true;
            await GetLocalStory();
			IsRefreshing = false;
        }

        /// <summary>
        /// Reads all liked stories regardless of menu. A null result keeps the previous collection,
        /// and an empty one shows the empty message. StoryItems is announced after the field has
        /// been replaced.
        /// </summary>
        public async Task GetLocalStory()
        {
            if (menu == null)
            {
                return;
            }
            List<StoryModel> stories = await App.AppDatabase.StoryDB.GetLikeStoriesAync();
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
    }
}
