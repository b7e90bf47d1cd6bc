/*
 * A view model for a story detail page that holds a story list, the chosen story and a menu entry,
 * and raises property-change notifications so bound views refresh. Title has no field of its own
 * and is read from the menu entry's name.
 */
using ComedyStory.Models;
using ComedyStory.Views;
using Refit;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;

namespace ComedyStory.ViewModels
{
    public class GeneralStoryDetailViewModel : BaseViewModel
    {
        StoryModel selectedStory;
        MenuModel menuModel;
        ObservableCollection<StoryModel> storyItems;

        /// <summary>
        /// Setting CurrentIndex raises no change notification, so a bound view does not update when
        /// it changes.
        /// </summary>
        public int CurrentIndex { get; set; }
        public GeneralStoryDetailViewModel()
        {

        }

        /// <summary>
        /// Fields are assigned directly, so no notifications fire during construction.
        /// </summary>
        public GeneralStoryDetailViewModel(ObservableCollection<StoryModel> storyItems, StoryModel selectedStory)
        {
            this.storyItems = storyItems;
            this.selectedStory = selectedStory;
        }

        public StoryModel SelectedStory
        {
            get
            {
                return selectedStory;
            }
            set
            {
                selectedStory = value;
                OnPropertyChanged("SelectedStory");
            }
        }

        public MenuModel MenuModel
        {
            get
            {
                return menuModel;
            }
            set
            {
                menuModel = value;
                OnPropertyChanged("MenuModel");
                // Title is computed from menuModel, so its change is raised here as well, or a
                // bound title would stay stale.
                OnPropertyChanged("Title");
            }
        }

        public ObservableCollection<StoryModel> StoryItems
        {
            set
            {
                storyItems = value;
                OnPropertyChanged("StoryItems");
            }
            get
            {
                return storyItems;
            }
        }

        public string Title
        {
            get
            {
                if (menuModel != null)
                {
                    return menuModel.Name;
                }
                // With no menu entry set, Title is an empty string, not null.
                return "";
            }
        }
    }
}
