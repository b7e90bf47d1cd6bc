/*
 * Shows a list of stories through a view model that it creates and binds to itself. The page
 * forwards a menu and a read flag to that view model and asks it to refresh each time the page
 * appears. Tapping a story opens a detail page at that story.
 */
namespace ComedyStory.Views.StoryList {
    using ComedyStory.Controls;
    using ComedyStory.Models;
    using ComedyStory.ViewModels;
    using ComedyStory.Views.StoryDetails;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class StoryListPage : ContentPage {
        private MenuModel menu;
        private StoryListViewModel viewModel;

        /// <summary>
        /// The value is write-only and is passed straight through to the view model.
        /// </summary>
        public bool IsRead {
            set {
                if (viewModel != null) {
                    viewModel.IsRead = value;
                }
            }
        }

        public StoryListPage() {
            InitializeComponent();
            System.Console.WriteLine("Initialize component");

            this.viewModel = new StoryListViewModel();
            this.BindingContext = this.viewModel;
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            if (this.viewModel != null) {
                this.viewModel.checkToRefresh();
            }
        }

        public MenuModel MenuModel {
            get {
                return this.menu;
            }

            set {
                this.menu = value;
                this.viewModel.MenuModel = this.menu;
            }
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args) {
            // Clearing the selection below raises this handler again with null, and this check
            // ends that second call.
            if (args.SelectedItem == null) return; 

            // The detail page gets the whole list and the tapped index, not just the single item.
            Navigation.PushAsync(new StoryDetailPage(this.viewModel.StoryItems, args.SelectedItemIndex, this.viewModel.MenuModel));
            ((ListView)sender).SelectedItem = null;
        }
    }
}
