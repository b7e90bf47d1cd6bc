/*
 * Holds selection state for a master page: the story list, the selected index and the selected
 * story. Each of them raises a change notification when set. It makes no database or server calls.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Refit;
using System.Net.Http;
using ComedyStory.Models;
using ComedyStory.Apis;
using ComedyStory.Utils;

namespace ComedyStory.ViewModels
{
    public class MasterPageViewModel :BaseViewModel
    {
        private ObservableCollection<StoryModel> storyItems;

        private int selectedIndex;

        private StoryModel selectedStory;

        public MasterPageViewModel()
        {
        }

        public StoryModel SelectedModel
        {
            // A null assignment is ignored and raises no notification, so the previously selected
            // story stays selected.
            set
            {
                if (value != null)
                {
                    selectedStory = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
            get
            {
                return selectedStory;
            }
        }

        public int SelectedIndex
        {
            set
            {
                selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
            get
            {
                return selectedIndex;
            }
        }

        public ObservableCollection<StoryModel> StoryItems
        {
            get
            {
                return storyItems;
            }
            set
            {
                storyItems = value;
                OnPropertyChanged("StoryItems");
            }
        }
    }
}
