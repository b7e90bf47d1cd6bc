using System;
using System.IO;
using System.Linq;
using ComedyStory;
using ComedyStory.DB;
using PhoneHost;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace ComedyStory.Tests
{
    /// <summary>
    /// Starts the app on the stand-in phone, as stubs/PhoneHost's Program does, over a new database.
    /// </summary>
    static class StartedApp
    {
        public static string NewDatabasePath() => Path.Combine(Path.GetTempPath(), "comedystory-" + Guid.NewGuid());

        public static void Launch(string databasePath = null, bool connected = true)
        {
            App.database = new AppDatabase(databasePath ?? NewDatabasePath());
            CrossConnectivity.Current.IsConnected = connected;
            Phone.Launch();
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
            Phone.WaitUntil(() => !list.IsRefreshing && Phone.Rows(list).Count > 0, "a loaded list");
            return list;
        }
    }
}
