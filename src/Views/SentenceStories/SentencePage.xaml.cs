/*
 * Lists the sentence stories of one menu entry through a SentenceStoryViewModel, which the
 * constructor creates and binds as the page's context. The menu is held both here and on the view
 * model, and the MenuModel setter keeps the two matched. Tapping a row opens a detail page, and
 * the row buttons share or like the bound story.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ComedyStory.Models;
using ComedyStory.ViewModels;
using Xamarin.Essentials;
using ComedyStory.Controls;
using ComedyStory.Views.StoryDetails;

namespace ComedyStory.Views.SentenceStories
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SentencePage : ContentPage
    {
        private MenuModel menu;
        private SentenceStoryViewModel viewModel;
        public SentencePage(MenuModel menu)
        {
            this.menu = menu;
            InitializeComponent();
            Console.WriteLine("Initialize component");
            viewModel = new SentenceStoryViewModel();
            BindingContext = viewModel;
            Title = menu.Name;
            viewModel.MenuModel = menu;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel != null)
            {
                // This runs each time the page becomes visible, including on return from the
                // detail page, so the view model can decide whether to reload.
                viewModel.checkToRefresh();
            }
        }

        public MenuModel MenuModel
        {
            get => menu;
            set
            {
                menu = value;
                viewModel.MenuModel = menu;
            }
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing SelectedItem below raises this handler again with a null item, which this
            // check ignores.
            if (args.SelectedItem == null)
            {
                return;
            }
            // The detail page gets the whole list and the tapped index, not just the one story.
            Navigation.PushAsync(new StoryDetailPage(viewModel.StoryItems, args.SelectedItemIndex, viewModel.MenuModel));
            ((ListView)sender).SelectedItem = null;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The row's StoryModel is the binding context the button inherits.
            var storyItem = (StoryModel)((ImageButton)sender).BindingContext;
            Share.RequestAsync(new ShareTextRequest
            {
                Text = storyItem.Title,
                Title = "Chia sẻ"
            });
        }

        private void LikeButton_Clicked(object sender, System.EventArgs e)
        {
            StoryModel item = (StoryModel)((ImageButton)sender).BindingContext;
            viewModel.LikeStory(item);
        }
    }
}
