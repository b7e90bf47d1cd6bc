/*
 * Detail pane of a story viewer: it creates and binds its own StoryDetailViewModel, takes the
 * current story and its position through UpdateStory, and turns button taps into view-model calls
 * or navigation on the enclosing StoryDetailPage.
 */
using ComedyStory.Models;
using ComedyStory.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComedyStory.Views.StoryDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryDetailPageDetail : ContentPage
    {
        public StoryDetailViewModel ViewModel { get; set; }
        public StoryDetailPageDetail()
        {
            InitializeComponent();
            ViewModel = new StoryDetailViewModel();
            // SelectedStory and UpdateStory write through ViewModel, so it must be set before
            // either is used.
            BindingContext = ViewModel;


        }
        public StoryModel SelectedStory { get => ViewModel.StoryModel; set => ViewModel.StoryModel = value; }

        /// <summary>
        /// The host calls this to show a story, storing index and count on the view model with it.
        /// </summary>
        public void UpdateStory(StoryModel story, int index, int count)
        {
            SelectedStory = story;
            ViewModel.Index = index;
            ViewModel.Count = count;
        }
        public void ClickOnNext(object sender, EventArgs args)
        {
            // The cast yields null if the grandparent is not a StoryDetailPage, and the tap does
            // nothing.
            var masterDetailPage = this.Parent.Parent as StoryDetailPage;
            if (masterDetailPage != null)
            {
                masterDetailPage.MoveToNext();
            }
        }
        public void ClickOnPrevious(object sender, EventArgs args)
        {
            var masterDetailPage = this.Parent.Parent as StoryDetailPage;
            if (masterDetailPage != null)
            {
                masterDetailPage.MoveToPrevious();
            }
        }

        public void ClickOnLike(object sender, EventArgs args)
        {
            ViewModel.LikeStory();
        }
        public void ClickOnShare(object sender, EventArgs args)
        {
            // Shares the image URL when an image is shown, otherwise the story title as text.
            if (ViewModel.IsImageVisible)
                Share.RequestAsync(new ShareTextRequest()
                {
                    Title = "Chia sẻ",
                    Uri = ViewModel.ImageUrl
                });
            else
                Share.RequestAsync(new ShareTextRequest()
                {
                    Title = "Chia sẻ",
                    Text = ViewModel.Title
                });
        }
    }
}
