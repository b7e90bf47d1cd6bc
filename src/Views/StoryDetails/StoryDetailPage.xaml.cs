/*
 * Shows one story at a time in a master-detail layout and keeps the master list and the detail
 * pane on the same story. The constructor fills the view model from the caller's collection and
 * index, then shows that story. Picking a list entry, MoveToNext and MoveToPrevious all call
 * showContent, which stores the index in the view model and replaces the detail page. Both
 * navigation methods read their position from the view model's CurrentIndex.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ComedyStory.Models;
using ComedyStory.ViewModels;

namespace ComedyStory.Views.StoryDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryDetailPage : MasterDetailPage
    {
        GeneralStoryDetailViewModel viewModel;

        /// <summary>
        /// selectedIndex must be a valid index into stories, because it is used directly to index
        /// the collection.
        /// </summary>
        public StoryDetailPage(ObservableCollection<StoryModel> stories, int selectedIndex, MenuModel menu)
        {
            InitializeComponent();

			viewModel = new GeneralStoryDetailViewModel() {
				SelectedStory = stories[selectedIndex],
				StoryItems = stories,
				MenuModel = menu,
			};
            
            BindingContext = viewModel;

			MasterPage.StoryItems = stories;
            showContent(viewModel.SelectedStory, selectedIndex);
            MasterPage.ListView.SelectedItem = viewModel.SelectedStory;
            // The initial selection is set before this handler is attached, so that selection does
            // not show the story a second time.
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var story = e.SelectedItem as StoryModel;
            // Clearing the selection gives null, and the story already shown stays on screen.
            if (story == null)
            {
                return;
            }

            showContent(story, e.SelectedItemIndex);
    
            // Closes the master pane once a story has been picked.
            IsPresented = false;
        }

        void showContent(StoryModel story, int index)
        {
            viewModel.CurrentIndex = index;
            // Each call builds a new detail page instead of updating the current one.
            var detailPage = new StoryDetailPageDetail();
            detailPage.UpdateStory(story, index, viewModel.StoryItems.Count);
            Detail = new NavigationPage(detailPage)
            {
                BarBackgroundColor = Color.FromHex("#1c1c16"),
                BarTextColor = Color.White,
            };
        }

        public void MoveToNext()
        {
            // With 3 stories and CurrentIndex 2, the check 3 > 3 fails and the last story stays
            // shown.
            if (viewModel.StoryItems.Count > (viewModel.CurrentIndex + 1))
            {
    			viewModel.CurrentIndex += 1;
                viewModel.SelectedStory = viewModel.StoryItems[viewModel.CurrentIndex];
                showContent(viewModel.SelectedStory, viewModel.CurrentIndex);
                MasterPage.ListView.SelectedItem = viewModel.SelectedStory;
            }
        }

        public void MoveToPrevious()
        {
            var previous = viewModel.CurrentIndex - 1;
            // With 3 stories and CurrentIndex 1, previous is 0 and the step is allowed; at
            // CurrentIndex 0 it is not.
            if (0 <= previous && viewModel.CurrentIndex < viewModel.StoryItems.Count)
            {
    			viewModel.CurrentIndex -= 1;
                viewModel.SelectedStory = viewModel.StoryItems[viewModel.CurrentIndex];
                showContent(viewModel.SelectedStory, viewModel.CurrentIndex);
                MasterPage.ListView.SelectedItem = viewModel.SelectedStory;
            }
        }
    }
}
