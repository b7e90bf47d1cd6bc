namespace ComedyStory
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Static so any page can read the screen size; nothing shown here sets these values.
        /// </summary>
        public static double ScreenHeight { get; set; }
        public static double ScreenWidth { get; set; }

        public App()
        {
            InitializeComponent();

            // The category list is the first page shown.
            MainPage = new ComedyStory.MainPage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
