/*
 * Page listing stories for one menu entry, bound to its own ImageStoryViewModel, which gets the
 * menu in the constructor and again whenever MenuModel is set. Each time the page appears it asks
 * the view model to check for a refresh. Tapping a row opens a detail page over the view model's
 * story list at that index. Row buttons share a story's image URL or pass the story to the view
 * model to like.
 */
using ComedyStory.Controls;
using ComedyStory.ViewModels;
using ComedyStory.Views.StoryDetails;
using Plugin.Connectivity;
using System;
using ComedyStory.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



using System.Runtime.Serialization.Json;
using System.Net.Http;

namespace ComedyStory.Views.ImageStories
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        MenuModel menu;
        ImageStoryViewModel viewModel;

        public ImagePage(MenuModel menu)
        {
            this.menu = menu;


            InitializeComponent();

            System.Console.WriteLine("Initialize component");


            viewModel = new ImageStoryViewModel();
            this.BindingContext = viewModel;

            this.Title = menu.Name;
            viewModel.MenuModel = menu;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel != null)
                viewModel.checkToRefresh();
        }

        public MenuModel MenuModel
        {
            get
            {
                return menu;
            }
            set
            {
                menu = value;
                viewModel.MenuModel = menu;
            }
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (args.SelectedItem == null)
                return;

            Navigation.PushAsync(new StoryDetailPage(viewModel.StoryItems, args.SelectedItemIndex, viewModel.MenuModel));
            ((ListView)sender).SelectedItem = null;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The tapped button's BindingContext is cast to the row's StoryModel.
            var story = (StoryModel)((ImageButton)sender).BindingContext;
            Share.RequestAsync(new ShareTextRequest
            {
                Title = "Chia sẻ",
                Uri = story.ImageUrl
            });
        }

        private void LikeButton_Clicked(object sender, EventArgs e)
        {
            var story = (StoryModel)((ImageButton)sender).BindingContext;
            viewModel.LikeStory(story);
        }
    }
}
