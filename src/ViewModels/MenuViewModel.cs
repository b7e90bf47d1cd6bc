/*
 * Loads the side menu. The stored menus are shown first, and the server's menu list is then saved
 * into the database and the list is reloaded from there. The list always ends with the
 * liked-stories entry from AppData, because GetLocalMenus appends it after every reload.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Refit;
using Xamarin.Forms;
using System.Net.Http;
using ComedyStory.Apis;
using ComedyStory.Models;
using ComedyStory.Utils;

namespace ComedyStory.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        /// <summary>
        /// GetLocalMenus clears and refills this same instance instead of replacing it, so the
        /// bound view sees each item change without a MenuItems notification.
        /// </summary>
        private ObservableCollection<MenuModel> menuItems;

        private bool isRefreshing;

        public MenuViewModel()
        {
            menuItems = new ObservableCollection<MenuModel>();
        }

        public ObservableCollection<MenuModel> MenuItems
        {
            get { return menuItems; }
            set
            {
                menuItems = value;
                OnPropertyChanged("MenuItems");
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// A fresh Command is built on each read, and every execution runs the full local load and
        /// server sync.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetMenusFromApi();
                });
            }
        }

        public async Task GetMenusFromApi()
        {
            IsRefreshing = true;
            // Awaited, so the Count check below sees the stored menus.
            await GetLocalMenus();
            IWelmetorApis welmetorApi = RestService.For<IWelmetorApis>(new HttpClient()
            {
                BaseAddress = new Uri(Constants.HOST),
                Timeout = TimeSpan.FromSeconds(10)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // The liked entry is always present, so a count above 1 means real menus are cached.
            // In that case the server sync runs in the background and then reloads the list.
            if (MenuItems.Count > 1)
            {
                try
                {
                    welmetorApi.GetMenus().ContinueWith(async (result) =>
                    {
                        ObservableCollection<MenuModel> items = result.Result;
                        if (items != null && items.Count > 0)
                        {
                            foreach (MenuModel item in items)
                            {
                                await App.AppDatabase.MenuDB.SaveItemAsync(item);
                            }
                            // The continuation is not tied to the UI thread, so the reload, which
                            // changes the bound collection, is posted to the main thread.
                            Device.BeginInvokeOnMainThread(() => GetLocalMenus());
                        }
                    });
                }
                catch
                { 
                }
            }
            else {
                // With no real menus cached, the fetch is awaited. On success, on an empty result
                // and on an exception alike, the list is reloaded from the database, so at least
                // the liked entry is shown.
                try
                {
                    ObservableCollection<MenuModel> items = await welmetorApi.GetMenus();
                    if (items != null && items.Count > 0)
                    {
                        foreach (MenuModel item in items)
                        {
                            await App.AppDatabase.MenuDB.SaveItemAsync(item);
                        }
                        GetLocalMenus();
                    }
                    else
                    {
                        GetLocalMenus();
                    }
                }
                catch
                {
                    GetLocalMenus();
                }
            }
            // On the cached path this runs as soon as the background request starts, before its
            // saves finish.
            IsRefreshing = false;
        }

        /// <summary>
        /// Clears the list, adds each stored menu in the order the database returns them, then
        /// appends the liked entry last. With no stored menus the list holds only that entry, which
        /// gives the Count of 1 that GetMenusFromApi checks for.
        /// </summary>
        public async Task GetLocalMenus() {
            menuItems.Clear();
            var menus = await App.AppDatabase.MenuDB.GetMenusAync();
            if (menus != null && menus.Count > 0)
            {
                foreach (MenuModel menu in menus)
                {
                    menuItems.Add(menu);
                }
            }
            menuItems.Add(AppData.GetLikedMenuItem());
        }
    }
}
