/*
 * Builds the app's root screen as a navigation page with a dark bar and white title text, and
 * lazily opens one shared database file named "comedystory" in the local application data folder
 * on first access. The static screen size properties are only holders for values other code sets.
 */
using System;
using System.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ComedyStory.DB;

namespace ComedyStory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static double ScreenHeight { get; set; }
        public static double ScreenWidth { get; set; }

        public static AppDatabase database;
        public App()
        {
            InitializeComponent();

            // Wrapping the main page in a navigation page gives it a bar and lets later pages be
            // pushed onto the stack.
            NavigationPage page = new NavigationPage(new MainPage());
            page.BarBackgroundColor = Color.FromHex("#1c1c16");
            page.BarTextColor = Color.White;
            MainPage = page;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public static AppDatabase AppDatabase
        {
            get
            {
                // The database is created only on the first read; later reads return that same
                // instance.
                if (database == null)
                {
                    string dbFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    database = new AppDatabase(Path.Combine(dbFolder, "comedystory"));
                }
                return database;
            }
        }
    }
}
