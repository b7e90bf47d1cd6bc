// Stand-in for the phone itself: it sets the stand-in platform up, starts the app, sends
// Appearing and Disappearing to the pages that come to the front and leave it, and reads what
// the screen shows. The app's code runs on its main thread, through Invoke.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ComedyStory;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public static class Phone
    {
        static MainThread mainThread;

        /// <summary>
        /// Sets the platform up, as the phone does before the app starts, and starts the app.
        /// </summary>
        public static void Launch()
        {
            if (mainThread == null)
            {
                mainThread = new MainThread();
                Device.PlatformServices = new PlatformServices(mainThread, Path.Combine(Path.GetTempPath(), "PhoneHost-store"));
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            }
            Invoke(() => ComeToFront(new App().MainPage));
        }

        public static T Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>();
            mainThread.Post(_ =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits, at most the given seconds, until the condition holds. What the screen shows is
        /// read through Invoke.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, string what, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("Waited in vain for: " + what);
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits until the list has loaded: it is not refreshing and shows rows.
        /// </summary>
        public static void WaitUntilLoaded(ListView list, string what)
        {
            WaitUntil(() => Invoke(() => !list.IsRefreshing && Rows(list).Count > 0), what);
        }

        /// <summary>
        /// The page in front: the top page of the app's navigation stack.
        /// </summary>
        public static Page FrontPage => ((NavigationPage)Application.Current.MainPage).CurrentPage;

        public static List<T> Find<T>(Element root) where T : Element
        {
            var found = new List<T>();
            if (root is T t)
            {
                found.Add(t);
            }
            IEnumerable<Element> children = root switch
            {
                ContentPage page => new[] { page.Content },
                ViewCell cell => new[] { cell.View },
                Layout layout => layout.Children,
                _ => Enumerable.Empty<Element>(),
            };
            foreach (var child in children.Where(c => c != null))
            {
                found.AddRange(Find<T>(child));
            }
            return found;
        }

        public static IReadOnlyList<Cell> Cells(ListView list) => ((ITemplatedItemsView<Cell>)list).TemplatedItems;

        /// <summary>
        /// One line per row of the list: what the row shows, in order.
        /// </summary>
        public static List<string> Rows(ListView list)
        {
            return Cells(list).Select(cell => string.Join("  ", Shown(cell))).ToList();
        }

        /// <summary>
        /// What the screen shows of the element: the texts, image addresses and web pages of its
        /// visible views, in order.
        /// </summary>
        public static List<string> Shown(Element root)
        {
            return Find<View>(root).Where(IsVisible).Select(Content).Where(s => !string.IsNullOrEmpty(s)).ToList();
        }

        static bool IsVisible(Element element)
        {
            return !(element is VisualElement visual) || (visual.IsVisible && (element.Parent == null || IsVisible(element.Parent)));
        }

        static string Content(View view)
        {
            switch (view)
            {
                case Label label: return label.Text;
                case Image image: return Address(image.Source);
                case ImageButton button: return Address(button.Source);
                case WebView web: return (web.Source as HtmlWebViewSource)?.Html;
                default: return null;
            }
        }

        static string Address(ImageSource source) => source is UriImageSource uri ? uri.Uri.ToString() : (source as FileImageSource)?.File;

        static void ComeToFront(Page page)
        {
            page.SendAppearing();
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    ComeToFront(e.Page);
                };
                navigation.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    navigation.CurrentPage.SendAppearing();
                };
            }
            if (page is TabbedPage tabs)
            {
                var current = tabs.CurrentPage;
                tabs.CurrentPageChanged += (sender, e) =>
                {
                    current?.SendDisappearing();
                    current = tabs.CurrentPage;
                    current.SendAppearing();
                };
            }
        }
    }
}
