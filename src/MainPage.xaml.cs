/*
 * Builds the main menu page. The constructor binds a MenuViewModel and fills it from the API when
 * the device reports a connection, or from local menus otherwise. Selecting a list item pushes a
 * page chosen from that menu's ids, then clears the selection so the same item can be picked
 * again.
 */
namespace ComedyStory
{
    using System;

    using ComedyStory.Models;
    using ComedyStory.Utils;
    using ComedyStory.ViewModels;
    using ComedyStory.Views.ImageStories;
    using ComedyStory.Views.LikeStories;
    using ComedyStory.Views.SentenceStories;
    using ComedyStory.Views.StoryList;

    using Plugin.Connectivity;

    using Xamarin.Forms;

    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            this.InitializeComponent();

            var menuvm = new MenuViewModel();
            this.BindingContext = menuvm;

            if (CrossConnectivity.Current.IsConnected)
            {
                menuvm.GetMenusFromApi();
            }
            else
            {
                menuvm.GetLocalMenus();
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            Console.WriteLine("OnItemSelected");

            // Clearing SelectedItem at the end raises this event again with null, and this return
            // ends that second call.
            if (args.SelectedItem == null)
            {
                return;
            }

            var menu = (MenuModel)args.SelectedItem;
            Console.WriteLine("Menu Id: " + menu.ServerId.ToString());

            // The liked-stories check uses LocalId and runs before the ServerId switch, so it
            // takes precedence.
            if (menu.LocalId == Constants.LIKED_STORY_ID)
            {
                this.Navigation.PushAsync(new LikeStoriesPage(menu));
            }
            else
            {
                switch (menu.ServerId)
                {
                    case Constants.SENTENCE_ID:
                        this.Navigation.PushAsync(new SentencePage(menu));
                        break;

                    case Constants.IMAGE_ID:
                        this.Navigation.PushAsync(new ImagePage(menu));
                        break;

                    default:
                        // Any other server id opens the tabbed story list.
                        this.Navigation.PushAsync(new StoryListTabbedPage(menu));
                        break;
                }
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
