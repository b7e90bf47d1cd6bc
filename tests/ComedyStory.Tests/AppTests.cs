using PhoneHost;
using Xunit;

namespace ComedyStory.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsTheCategoryPageEndingWithFavourites()
        {
            StartedApp.Launch();
            var list = StartedApp.LoadedList();
            var rows = Phone.Invoke(() => Phone.Rows(list));

            Assert.Equal("Thể loại", Phone.Invoke(() => Phone.FrontPage.Title));
            Assert.Equal("icon_liked_menu  Truyện Yêu Thích", rows[rows.Count - 1]);
        }
    }
}
