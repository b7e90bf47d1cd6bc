using System.Linq;
using System.Text.Json.Nodes;
using ComedyStory.Views.SentenceStories;
using PhoneHost;
using Xunit;

namespace ComedyStory.Tests
{
    /// <summary>
    /// The app's jobs, driven as a user would on the stand-in phone against the story server
    /// stand-in.
    /// </summary>
    public class AppTests
    {
        const string Favourites = "icon_liked_menu  Truyện Yêu Thích";

        [Fact]
        public void StartListsTheServersCategoriesThenFavouritesAndStoresThem()
        {
            var server = StartedApp.Launch();
            var rows = StartedApp.Rows(StartedApp.LoadedList());

            Assert.Equal("Thể loại", Phone.Invoke(() => Phone.FrontPage.Title));
            var expected = server.Categories.Select(c => StartedApp.Host + "/" + c["icon_url"] + "  " + c["name"]).Append(Favourites);
            Assert.Equal(expected, rows);
            Assert.Equal(new[] { 1, 2, 12, 13 }, App.AppDatabase.MenuDB.GetMenusAync().Result.Select(m => m.ServerId));
        }

        [Fact]
        public void PullToRefreshShowsCategoriesTheServerAddedOrRenamed()
        {
            var server = StartedApp.Launch();
            var list = StartedApp.LoadedList();
            lock (server)
            {
                server.Categories[0]["name"] = "Truyện cười ngắn";
                server.Categories.Add(new JsonObject { ["id"] = 3, ["name"] = "Truyện cười gia đình", ["description"] = "", ["icon_url"] = "gia-dinh.png" });
            }

            StartedApp.PullToRefresh(list);
            var expected = new[] { "Truyện cười ngắn", "Truyện cười học đường", "Câu nói vui", "Ảnh vui", "Truyện cười gia đình", "Truyện Yêu Thích" };
            Phone.WaitUntil(() => StartedApp.Rows(list).Select(row => row.Split("  ")[1]).SequenceEqual(expected), "the renamed and the new category");
        }

        [Fact]
        public void SentencePageTogglesTheLikeAndSendsOnlyANewOneToTheServer()
        {
            var server = StartedApp.Launch();
            StartedApp.Tap(StartedApp.LoadedList(), "Câu nói vui");
            var list = StartedApp.LoadedList();
            Assert.IsType<SentencePage>(Phone.Invoke(() => Phone.FrontPage));
            const string sentence = "Ăn kiêng từ thứ Hai, tuần nào cũng là thứ Hai tuần sau.";
            Assert.Equal(sentence + "  unselected_heart.png  8  ic_share_stroke.png", StartedApp.Rows(list)[0]);

            StartedApp.Click(list, 0);
            Assert.Equal(sentence + "  selected_heart.png  9  ic_share_stroke.png", StartedApp.Rows(list)[0]);
            Phone.WaitUntil(() => StartedApp.ServerLikes(server, 1203) == 9, "the like on the server");
            Phone.WaitUntil(() => Stored(12, 1203) == (1, 9), "the like stored");

            StartedApp.Click(list, 0);
            Assert.Equal(sentence + "  unselected_heart.png  8  ic_share_stroke.png", StartedApp.Rows(list)[0]);
            Phone.WaitUntil(() => Stored(12, 1203) == (0, 8), "the like taken back, stored");
            Assert.Equal(9, StartedApp.ServerLikes(server, 1203));
        }

        static (int, int) Stored(int typeId, int storyId)
        {
            var story = App.AppDatabase.StoryDB.GetNewestStoriesAync(typeId).Result.First(s => s.ServerId == storyId);
            return (story.IsLike, story.LikeNumber);
        }
    }
}
