/*
 * Shows a list of stories bound to a LikeStoriesViewModel, titled with the menu's name. Tapping a
 * row opens a StoryDetailPage over the view model's whole story list at the tapped index. Each
 * row's image button opens the system share sheet for that row's story.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ComedyStory.Models;
using ComedyStory.Utils;
using ComedyStory.ViewModels;
using ComedyStory.Views.StoryDetails;

namespace ComedyStory.Views.LikeStories
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LikeStoriesPage : ContentPage
	{
		/// <summary>
		/// Backing field for MenuModel; the setter also copies each value into the view model.
		/// </summary>
		MenuModel menu;
		LikeStoriesViewModel viewModel;
		/// <summary>
		/// Write-only; has no effect if the view model has not been created yet.
		/// </summary>
		public bool IsRead
		{
			set
			{
				if (viewModel != null)
				{
					viewModel.IsRead = value;
				}
			}
		}
		public LikeStoriesPage(MenuModel menu)
		{
			InitializeComponent();
			// The view model must exist before MenuModel is set, because the setter writes through
			// to it.
			viewModel = new LikeStoriesViewModel();
			BindingContext = viewModel;
			MenuModel = menu;
			this.Title = menu.Name;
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
			// Setting SelectedItem to null at the end raises this event again with no item, and
			// this check ignores that call.
			if (args.SelectedItem == null)
			{
				return;
			}
			// Not awaited, so the selection is cleared right away and the same row can be tapped
			// again.
			Navigation.PushAsync(new StoryDetailPage(viewModel.StoryItems, args.SelectedItemIndex, viewModel.MenuModel));
			((ListView)sender).SelectedItem = null;
		}
		void ImageButton_Clicked(object sender, EventArgs e)
		{
			// The button's binding context is the story of the row it sits in.
			var story = (StoryModel)((ImageButton)sender).BindingContext;
			// Type 13 stories share their image address as a link; all others share only their title.
			if (story.TypeId == Constants.IMAGE_ID)
			{
				Share.RequestAsync(new ShareTextRequest
				{
					Title = "Chia sẻ",
					Uri = story.ImageUrl
				});
			}
			else
			{
				Share.RequestAsync(new ShareTextRequest
				{
					Title = "Chia sẻ",
					Text = story.Title
				});

			}
		}
	}
}
