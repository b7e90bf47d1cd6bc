/*
 * Master page that exposes its XAML list view and passes reads and writes of the story list and
 * selected story straight to a view model, which is also the page's binding context.
 */
using System.Collections.ObjectModel;
using ComedyStory.Models;
using ComedyStory.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComedyStory.Views.StoryDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryDetailPageMaster : ContentPage
    {
        public ListView ListView;
        public ObservableCollection<StoryModel> StoryItems
        {
            get { return viewModel.StoryItems; }
            set { viewModel.StoryItems = value; }
        }

        public StoryModel SelectedStory
        {
            get { return viewModel.SelectedModel; }
            set { viewModel.SelectedModel = value; }
        }

        MasterPageViewModel viewModel;

        public StoryDetailPageMaster()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates MenuItemsListView; before that call
            // this field would stay null.
            ListView = MenuItemsListView;

            viewModel = new MasterPageViewModel();
            // Setting the binding context after creating the view model lets XAML bindings resolve
            // against the same instance these properties forward to.
            BindingContext = viewModel;
        }
    }
}
