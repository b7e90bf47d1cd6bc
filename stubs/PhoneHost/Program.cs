// Stand-in for the phone's start of the app: sets the stand-in platform up, starts the app,
// waits until the category page has loaded, prints what it shows and exits.
using System;
using System.Linq;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main()
        {
            Phone.Launch();
            var page = Phone.Invoke(() => Phone.FrontPage);
            var list = Phone.Invoke(() => Phone.Find<ListView>(page).First());
            Phone.WaitUntilLoaded(list, "the categories");
            Phone.Invoke(() =>
            {
                Console.WriteLine(page.Title);
                Phone.Rows(list).ForEach(Console.WriteLine);
            });
            return 0;
        }
    }
}
