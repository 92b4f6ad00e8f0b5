/*
 * Builds the side menu of the master-detail layout from seven entries, each carrying an integer
 * Action code. Tapping an entry switches on that code. Codes 1 to 3 open the planned route for
 * yesterday, today and tomorrow, and 4 to 6 open next deliveries, settings and contacts, each
 * wrapped in a themed NavigationPage set as the new Detail. Code 7 logs out through a new
 * UnitOfWork and replaces the whole main page with the login page. The drawer is closed after
 * every tap.
 */
using System;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent ();
			// The themed colour is applied to both the page and the list only when the resource
			// value is not null, so the list matches the page background.
			if(Application.Current.Resources["RoutesThemeMenuBackgroundColor"] != null)
			{
				BackgroundColor = (Color)Application.Current.Resources["RoutesThemeMenuBackgroundColor"];
				LstMenu.BackgroundColor = (Color)Application.Current.Resources["RoutesThemeMenuBackgroundColor"];
			}
			
			
            // The Action numbers are the only link between these entries and the cases in
            // LstMenu_ItemTapped. Adding or renumbering an entry needs a matching case there.
            var menus = new[] {
                new MenuViewModel {
                    Name = $"{Language.Course} [{Language.Yesterday}]",
                    Image = "",
                    Action = 1
                },
                new MenuViewModel {
                    Name = $"{Language.Course} [{Language.Today}]",
                    Image = "",
                    Action = 2
                },
                new MenuViewModel {
                    Name = $"{Language.Course} [{Language.Tomorrow}]",
                    Image = "",
                    Action = 3
                },

                new MenuViewModel {
                    Name = Language.NextDeliveries,
                    Image = "",
                    Action = 4
                },
                new MenuViewModel {
                    Name = Language.Settings,
                    Image = "",
                    Action = 5
                },
                new MenuViewModel {
                    Name = Language.Contacts,
                    Image = "",
                    Action = 6
                },
                new MenuViewModel {
                    Name = Language.LogOut,
                    Image = "",
                    Action = 7
                },
            };
            
            LstMenu.ItemsSource = menus;

            LstMenu.ItemTapped += LstMenu_ItemTapped;
        }
        
        private async void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            // The cast relies on the menu being shown inside the MasterDetailPage built after
            // login.
            var page = (MasterDetailPage)Application.Current.MainPage;

            // A new page instance is created on every tap, so returning to an entry reloads it
            // instead of restoring earlier state. An Action with no matching case changes nothing
            // but still closes the drawer.
            switch (((MenuViewModel)e.Item).Action)
            {
                case 1:
                    page.Detail = new NavigationPage(new PlannedRoutePage(PlannedRouteDate.Yesterday))
                    {
                        Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
					};
                    break;

                case 2:
                    page.Detail = new NavigationPage(new PlannedRoutePage(PlannedRouteDate.Today))
                    {
                        Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
                    };
                    break;

                case 3:
                    page.Detail = new NavigationPage(new PlannedRoutePage(PlannedRouteDate.Tomorrow))
                    {
						Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
					};
                    break;

                case 4:
                    page.Detail = new NavigationPage(new NextDeliversPage())
                    {
						Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
					};
                    break;

                case 5:
                    page.Detail = new NavigationPage(new SettingsPage())
                    {
						Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
					};
                    break;

                case 6:
                    page.Detail = new NavigationPage(new ContactsPage())
                    {
						Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
					};
                    break;

                case 7:
                    var unit = new UnitOfWork();
                    // Logout is awaited before the login page is shown, so the switch happens only
                    // after it completes.
                    await unit.User.Logout();

                    Application.Current.MainPage = new LoginPage();
                    break;
            }

            // For Action 7 this runs on the master-detail page that has just been replaced by the
            // login page.
            page.IsPresented = false;
        }
    }
}
