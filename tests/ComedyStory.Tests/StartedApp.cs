using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ComedyStory.DB;
using PhoneHost;
using Plugin.Connectivity;
using StoryServer;
using Xamarin.Forms;

namespace ComedyStory.Tests
{
    /// <summary>
    /// Starts the story server stand-in afresh and the app on the stand-in phone, as stubs/PhoneHost's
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

        public static Server Launch(string databasePath = null, bool connected = true)
        {
            server?.Dispose();
            server = new Server(port, Path.Combine(AppContext.BaseDirectory, "stories.json"));
            App.database = new AppDatabase(databasePath ?? NewDatabasePath());
            CrossConnectivity.Current.IsConnected = connected;
            Phone.Launch();
            return server;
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
            Phone.WaitUntil(() => Phone.Invoke(() => !list.IsRefreshing && Phone.Rows(list).Count > 0), "a loaded list");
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

        public static void Click(ListView list, int row, int button = 0)
        {
            Phone.Invoke(() => ((IButtonController)Phone.Find<ImageButton>(Phone.Cells(list)[row])[button]).SendClicked());
        }

        public static int ServerLikes(Server server, int storyId)
        {
            lock (server)
            {
                return (int)server.Stories.First(story => (int)story["id"] == storyId)["like_number"];
            }
        }
    }
}
