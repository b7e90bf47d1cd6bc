using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using ComedyStory.DB;
using ComedyStory.Models;
using PhoneHost;
using Plugin.Connectivity;
using StoryServer;
using Xamarin.Forms;

namespace ComedyStory.Tests
{
    /// <summary>
    /// Starts the story server stand-in and the app on the stand-in phone, as stubs/PhoneHost's
    /// Program does, and does what a user's finger does.
    /// </summary>
    static class StartedApp
    {
        static readonly int port = FreePort();
        static Server server;

        public static string Host => "http://127.0.0.1:" + port + "/develop";

        static StartedApp()
        {
            Environment.SetEnvironmentVariable("COMEDYSTORY_HOST", Host);
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        public static string NewDatabasePath() => Path.Combine(Path.GetTempPath(), "comedystory-" + Guid.NewGuid());

        /// <summary>
        /// Starts the story server afresh from its data file.
        /// </summary>
        public static Server StartServer()
        {
            server?.Dispose();
            return server = new Server(port, Server.DataFile);
        }

        public static void Launch(string databasePath = null, bool connected = true)
        {
            App.database = new AppDatabase(databasePath ?? NewDatabasePath());
            CrossConnectivity.Current.IsConnected = connected;
            Phone.Launch();
        }

        /// <summary>
        /// Starts the server and the app, and opens the category whose row shows the given name.
        /// </summary>
        public static void LaunchAndOpen(string category)
        {
            StartServer();
            Launch();
            Tap(LoadedList(), category);
        }

        public static void Back()
        {
            Phone.Invoke(() => ((NavigationPage)Application.Current.MainPage).PopAsync());
        }

        /// <summary>
        /// The list of the page in front (or of its current tab), once it has loaded.
        /// </summary>
        public static ListView LoadedList()
        {
            var list = Phone.Invoke(() =>
            {
                var page = Phone.FrontPage is TabbedPage tabs ? tabs.CurrentPage : Phone.FrontPage;
                return Phone.Find<ListView>(page).First();
            });
            Phone.WaitUntilLoaded(list, "a loaded list");
            return list;
        }

        public static string[] Rows(ListView list) => Phone.Invoke(() => Phone.Rows(list).ToArray());

        public static void Tap(ListView list, string rowText)
        {
            Phone.Invoke(() => list.SelectedItem = Phone.Cells(list)[Phone.Rows(list).FindIndex(row => row.Contains(rowText))].BindingContext);
        }

        public static void PullToRefresh(ListView list)
        {
            Phone.Invoke(() => ((IListViewController)list).SendRefreshing());
        }

        /// <summary>
        /// Clicks the given image button (counted in order) of what the function returns.
        /// </summary>
        public static void Click(Func<Element> on, int button = 0)
        {
            Phone.Invoke(() => ((IButtonController)Phone.Find<ImageButton>(on())[button]).SendClicked());
        }

        public static StoryModel Stored(int typeId, int storyId)
        {
            return App.AppDatabase.StoryDB.GetNewestStoriesAync(typeId).Result.First(story => story.ServerId == storyId);
        }

        /// <summary>
        /// Adds a story to the running server.
        /// </summary>
        public static void AddServerStory(int storyId, int typeId, string title, string content)
        {
            lock (server)
            {
                server.Stories.Add(new JsonObject { ["id"] = storyId, ["title"] = title, ["content"] = content, ["like_number"] = 0, ["type_id"] = typeId });
            }
        }

        /// <summary>
        /// The like_number that the running server holds for the story.
        /// </summary>
        public static int ServerLikes(int storyId)
        {
            lock (server)
            {
                return (int)server.Stories.First(story => (int)story["id"] == storyId)["like_number"];
            }
        }
    }
}
