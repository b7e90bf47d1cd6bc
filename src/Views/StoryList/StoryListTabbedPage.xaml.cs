using ComedyStory.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComedyStory.Views.StoryList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryListTabbedPage : TabbedPage
    {
        public StoryListTabbedPage(MenuModel menu)
        {
            // The XAML sets IsRead on both tabs before the menu is given, as StoryListViewModel
            // asks.
            InitializeComponent();
            Title = menu.Name;
            notReadPage.MenuModel = menu;
            readPage.MenuModel = menu;
        }
    }
}
