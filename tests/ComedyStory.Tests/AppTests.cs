/*
 * Drives the app end to end, as a user would, through StartedApp and Phone against a story server
 * started from its data file, with a new database for each launch unless one is passed in. Screens
 * are checked as text: each list row is the texts and image names of its visible views, joined by
 * two spaces. Everything that touches pages runs on the phone's main thread through Phone.Invoke.
 * Results that arrive later, such as server replies, database writes and list reloads, are polled
 * with Phone.WaitUntil. Server data is changed only under lock(server), the same lock that
 * Server.Answer holds while it reads.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ComedyStory.Views.ImageStories;
using ComedyStory.Views.LikeStories;
using ComedyStory.Views.SentenceStories;
using ComedyStory.Views.StoryDetails;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace ComedyStory.Tests
{
    /// <summary>
    /// The app's jobs, driven as a user would on the stand-in phone against the story server
    /// stand-in.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// The favourites row as Rows renders it: icon name, two spaces, title. The app adds it
        /// after the server's categories.
        /// </summary>
        const string Favourites = "icon_liked_menu  Truyện Yêu Thích";

        [Fact]
        public async Task StartListsTheServersCategoriesThenFavouritesAndStoresThem()
        {
            // StartServer disposes any earlier server, so each test starts from the unchanged data
            // file even though other tests edit it.
            var server = StartedApp.StartServer();
            StartedApp.Launch();
            var rows = StartedApp.Rows(StartedApp.LoadedList());

            Assert.Equal("Thể loại", Phone.Invoke(() => Phone.FrontPage.Title));
            // Each category row shows its icon address (Host, a slash and the icon_url) followed
            // by its name, in the server's order.
            var expected = server.Categories.Select(c => StartedApp.Host + "/" + c["icon_url"] + "  " + c["name"]).Append(Favourites);
            Assert.Equal(expected, rows);
            // After an online start, the database holds the server's four category ids in the same
            // order.
            Assert.Equal(new[] { 1, 2, 12, 13 }, (await App.AppDatabase.MenuDB.GetMenusAync()).Select(m => m.ServerId));
        }

        [Fact]
        public void OfflineStartShowsTheStoredCategoriesThenFavourites()
        {
            var server = StartedApp.StartServer();
            // The same database path is passed to both launches, so the second launch reads what
            // the first one stored.
            var database = StartedApp.NewDatabasePath();
            StartedApp.Launch(database);
            var online = StartedApp.Rows(StartedApp.LoadedList());
            // The rename happens only on the server. If the offline start still shows the old
            // name, its rows came from the database and not the server.
            lock (server)
            {
                server.Categories[0]["name"] = "Chỉ có trên máy chủ";
            }

            // connected: false sets the IsConnected override, which sends the app down its offline
            // branch.
            StartedApp.Launch(database, connected: false);
            Assert.Equal(online, StartedApp.Rows(StartedApp.LoadedList()));
            Assert.Equal(Favourites, online.Last());
        }

        [Fact]
        public void PullToRefreshShowsCategoriesTheServerAddedOrRenamed()
        {
            var server = StartedApp.StartServer();
            StartedApp.Launch();
            var list = StartedApp.LoadedList();
            lock (server)
            {
                server.Categories[0]["name"] = "Truyện cười ngắn";
                server.Categories.Add(new JsonObject { ["id"] = 3, ["name"] = "Truyện cười gia đình", ["description"] = "", ["icon_url"] = "gia-dinh.png" });
            }

            // SendRefreshing only starts the reload, so the new rows are polled for below.
            StartedApp.PullToRefresh(list);
            var expected = new[] { "Truyện cười ngắn", "Truyện cười học đường", "Câu nói vui", "Ảnh vui", "Truyện cười gia đình" };
            // Split("  ")[1] takes the name column of each row. The new category, id 3, is
            // expected after id 13, just before favourites. The renamed category keeps its place.
            Phone.WaitUntil(() => StartedApp.Rows(list).Select(row => row.Split("  ")[1]).SequenceEqual(expected.Append("Truyện Yêu Thích")), "the renamed and the new category");
        }

        [Fact]
        public async Task CategoryTabsListUnreadAndReadStoriesAndAReadStoryMoves()
        {
            StartedApp.LaunchAndOpen("Truyện cười dân gian");
            // exactMatch false accepts StoryListTabbedPage, which derives from TabbedPage.
            var tabs = Assert.IsType<TabbedPage>(Phone.Invoke(() => Phone.FrontPage), false);
            Assert.Equal(("Truyện cười dân gian", "Chưa đọc", "Đã đọc"), Phone.Invoke(() => (tabs.Title, tabs.Children[0].Title, tabs.Children[1].Title)));
            var unread = StartedApp.LoadedList();
            // Each unread row shows the title, the heart image and the like count.
            Assert.Equal(new[] { "Con gà biết gáy  selected_heart.png  4", "Cái nón mới  selected_heart.png  2", "Đi chợ  selected_heart.png  7" }, StartedApp.Rows(unread));
            // Loading the tab stores all three stories of category 1.
            Assert.Equal(3, (await App.AppDatabase.StoryDB.GetNewestStoriesAync(1)).Count);

            // Selecting a row opens the detail page, and opening it marks the story read. Back
            // then returns to the tabs, and the unread list loses that row only after its reload,
            // so the row count is polled.
            StartedApp.Tap(unread, "Con gà biết gáy");
            StartedApp.Back();
            Phone.WaitUntil(() => StartedApp.Rows(unread).Length == 2, "the read story gone from the unread tab");
            Assert.DoesNotContain(StartedApp.Rows(unread), row => row.StartsWith("Con gà"));
            // Story 104 goes into category 1 on the server. It appears among the unread stories
            // only after a refresh.
            StartedApp.AddServerStory(104, 1, "Lợn biết bay", "<html><body><p>Lợn biết bay.</p></body></html>");
            StartedApp.PullToRefresh(unread);
            Phone.WaitUntil(() => StartedApp.Rows(unread).Any(row => row.StartsWith("Lợn biết bay")), "the server's new story after a refresh");
            // Changing the tab raises CurrentPageChanged. Phone turns that into Disappearing for
            // the old tab and Appearing for the new one, whose list then holds only the story read
            // above.
            Phone.Invoke(() => tabs.CurrentPage = tabs.Children[1]);
            Assert.Equal(new[] { "Con gà biết gáy  selected_heart.png  4" }, StartedApp.Rows(StartedApp.LoadedList()));
        }

        [Fact]
        public void SentencePageTogglesTheLikeAndSendsOnlyANewOneToTheServer()
        {
            StartedApp.LaunchAndOpen("Câu nói vui");
            var list = StartedApp.LoadedList();
            Assert.IsType<SentencePage>(Phone.Invoke(() => Phone.FrontPage));
            const string sentence = "Ăn kiêng từ thứ Hai, tuần nào cũng là thứ Hai tuần sau.";
            Assert.Equal(sentence + "  unselected_heart.png  8  ic_share_stroke.png", StartedApp.Rows(list)[0]);

            // Cell 0's first image button is the heart. The row changes at once, while the server
            // and database updates are polled for.
            StartedApp.Click(() => Phone.Cells(list)[0]);
            Assert.Equal(sentence + "  selected_heart.png  9  ic_share_stroke.png", StartedApp.Rows(list)[0]);
            Phone.WaitUntil(() => StartedApp.ServerLikes(1203) == 9, "the like on the server");
            Phone.WaitUntil(() => StartedApp.Stored(12, 1203) is { IsLike: 1, LikeNumber: 9 }, "the like stored");

            // A second click takes the like back. The row and the database return to 8, but the
            // server keeps 9, because only a new like is posted.
            StartedApp.Click(() => Phone.Cells(list)[0]);
            Assert.Equal(sentence + "  unselected_heart.png  8  ic_share_stroke.png", StartedApp.Rows(list)[0]);
            Phone.WaitUntil(() => StartedApp.Stored(12, 1203) is { IsLike: 0, LikeNumber: 8 }, "the like taken back, stored");
            Assert.Equal(9, StartedApp.ServerLikes(1203));

            StartedApp.AddServerStory(1204, 12, "Câu mới trên máy chủ", "Câu mới trên máy chủ");
            StartedApp.PullToRefresh(list);
            // After the refresh, the new server sentence is expected as the first row.
            Phone.WaitUntil(() => StartedApp.Rows(list)[0].StartsWith("Câu mới trên máy chủ"), "the server's new sentence after a refresh");
        }

        [Fact]
        public void ImagePageListsImageAddressesAndTogglesALike()
        {
            StartedApp.LaunchAndOpen("Ảnh vui");
            var list = StartedApp.LoadedList();
            Assert.IsType<ImagePage>(Phone.Invoke(() => Phone.FrontPage));
            var cat = "Mèo ngủ trưa  " + StartedApp.Host + "/uploads/images/meo-ngu-trua.jpg  ";
            // Image rows show the title, the image address (Host plus the content path), the
            // heart, the count and the share icon.
            Assert.Equal(new[] { "Chó đi học  " + StartedApp.Host + "/uploads/images/cho-di-hoc.jpg  unselected_heart.png  5  ic_share_stroke.png", cat + "unselected_heart.png  12  ic_share_stroke.png" }, StartedApp.Rows(list));

            StartedApp.Click(() => Phone.Cells(list)[1]);
            Assert.Equal(cat + "selected_heart.png  13  ic_share_stroke.png", StartedApp.Rows(list)[1]);
            Phone.WaitUntil(() => StartedApp.ServerLikes(1301) == 13, "the like on the server");

            StartedApp.AddServerStory(1303, 13, "Gà tập bay", "uploads/images/ga-tap-bay.jpg");
            StartedApp.PullToRefresh(list);
            Phone.WaitUntil(() => StartedApp.Rows(list)[0].StartsWith("Gà tập bay  " + StartedApp.Host + "/uploads/images/ga-tap-bay.jpg"), "the server's new image after a refresh");
        }

        [Fact]
        public void FavouritesSayThereAreNoneThenListALikedStory()
        {
            StartedApp.LaunchAndOpen("Truyện Yêu Thích");
            var page = Assert.IsType<LikeStoriesPage>(Phone.Invoke(() => Phone.FrontPage));
            // With nothing liked, the page's only visible content is its empty-list message.
            Phone.WaitUntil(() => Phone.Invoke(() => Phone.Shown(page)).SequenceEqual(new[] { "Không có truyện" }), "no stories");

            StartedApp.Back();
            StartedApp.Tap(StartedApp.LoadedList(), "Ảnh vui");
            var images = StartedApp.LoadedList();
            // The first image row is story 1302. Liking it raises its count from 5 to 6, as the
            // favourites row below shows.
            StartedApp.Click(() => Phone.Cells(images)[0]);
            Phone.WaitUntil(() => StartedApp.Stored(13, 1302).IsLike == 1, "the like stored");
            StartedApp.Back();
            StartedApp.Tap(StartedApp.LoadedList(), "Truyện Yêu Thích");
            var liked = "Chó đi học  " + StartedApp.Host + "/uploads/images/cho-di-hoc.jpg  selected_heart.png  6  ic_share_stroke.png";
            Assert.Equal(new[] { liked }, StartedApp.Rows(StartedApp.LoadedList()));
        }

        [Fact]
        public void DetailStepsThroughTheListMarksReadAndTogglesTheLike()
        {
            StartedApp.LaunchAndOpen("Truyện cười dân gian");
            StartedApp.Tap(StartedApp.LoadedList(), "Con gà biết gáy");
            var detail = Assert.IsType<StoryDetailPage>(Phone.Invoke(() => Phone.FrontPage));
            // The detail page's content sits on its own NavigationPage, so the story page shown is
            // that page's current page.
            Page Front() => ((NavigationPage)detail.Detail).CurrentPage;
            // Screen()[0] is the story's HTML from its WebView. The items after it are the visible
            // image buttons.
            string[] Screen() => Phone.Invoke(() => Phone.Shown(Front()).ToArray());

            Assert.Equal(("Truyện cười dân gian", "Con gà biết gáy"), Phone.Invoke(() => (detail.Title, Front().Title)));
            Assert.Contains("con gà gáy đúng giờ", Screen()[0]);
            Assert.Equal(new[] { "unselected_heart.png", "next_btn.png" }, Screen().Skip(1));
            // Opening a story marks it read in the database without any further tap.
            Phone.WaitUntil(() => StartedApp.Stored(1, 101).IsRead == 1, "the story stored as read");

            // Click counts every ImageButton, hidden ones included, while Screen lists only
            // visible ones. So index 3 is next, 0 is previous and 1 is the heart, even when
            // previous is hidden.
            StartedApp.Click(Front, 3);
            Assert.Contains("mua nón mới", Screen()[0]);
            Assert.Equal(new[] { "previous_btn.png", "unselected_heart.png", "next_btn.png" }, Screen().Skip(1));
            StartedApp.Click(Front, 3);
            Assert.Contains("một chục trứng", Screen()[0]);
            // On the last story the next button is hidden.
            Assert.Equal(new[] { "previous_btn.png", "unselected_heart.png" }, Screen().Skip(1));
            StartedApp.Click(Front, 0);
            Assert.Contains("mua nón mới", Screen()[0]);

            // Selecting a title in the master list jumps straight back to that story.
            StartedApp.Tap(((StoryDetailPageMaster)detail.Master).ListView, "Con gà biết gáy");
            Assert.Contains("con gà gáy đúng giờ", Screen()[0]);
            StartedApp.Click(Front, 1);
            Assert.Equal(new[] { "selected_heart.png", "next_btn.png" }, Screen().Skip(1));
            Phone.WaitUntil(() => StartedApp.Stored(1, 101).IsLike == 1, "the like stored");
            Phone.Invoke(() => ((StoryDetailPageDetail)Front()).SelectedStory = null);
        }

        [Fact]
        public void DetailShowsImageAndSentenceStoriesByType()
        {
            StartedApp.LaunchAndOpen("Ảnh vui");
            StartedApp.Tap(StartedApp.LoadedList(), "Mèo ngủ trưa");
            // An image story shows its title, image address, previous button, heart and share
            // icon.
            var image = new[] { "Mèo ngủ trưa", StartedApp.Host + "/uploads/images/meo-ngu-trua.jpg", "previous_btn.png", "unselected_heart.png", "ic_share_stroke" };
            Assert.Equal(image, Phone.Invoke(() => Phone.Shown(((NavigationPage)((StoryDetailPage)Phone.FrontPage).Detail).CurrentPage)));

            // The first Back leaves the detail page and the second leaves the category page,
            // returning to the category list.
            StartedApp.Back();
            StartedApp.Back();
            StartedApp.Tap(StartedApp.LoadedList(), "Câu nói vui");
            StartedApp.Tap(StartedApp.LoadedList(), "Ăn kiêng");
            // A sentence story shows its text, then the heart, share and next. There is no
            // previous button because it is the first row.
            var sentence = new[] { "Ăn kiêng từ thứ Hai, tuần nào cũng là thứ Hai tuần sau.", "unselected_heart.png", "ic_share_stroke", "next_btn.png" };
            Assert.Equal(sentence, Phone.Invoke(() => Phone.Shown(((NavigationPage)((StoryDetailPage)Phone.FrontPage).Detail).CurrentPage)));
        }
    }
}
