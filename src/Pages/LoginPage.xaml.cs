/*
 * Runs the login screen and shows the application version. Each time the page appears it calls the
 * parameterless LoginAsync; the button calls it with the typed login and password. A successful
 * login replaces the app's main page with the menu-and-route layout. After a button login, Store
 * is also called when remember-me is on.
 */
using System;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class LoginPage : ContentPage
    {
        private IConfigurationService ConfigurationService => DependencyService.Get<IConfigurationService>();

        private readonly UnitOfWork _unit = new UnitOfWork();

        public LoginPage()
        {
            InitializeComponent();

            PART_Version.Text = $"{Language.Version} {ConfigurationService.ApplicationVersion}";


            BtnLogin.Clicked += BtnLogin_Clicked;
        }

        private void GoToMainPage()
        {
            // Assigning MainPage swaps the login page out entirely rather than pushing on top of
            // it. The menu becomes the master and today's planned route the detail, and both
            // navigation pages get the themed style by resource key.
            Application.Current.MainPage = new MasterDetailPage
            {
                Master = new NavigationPage(new MenuPage()) {
                    Title = Language.Menu,
                    Icon = "Images/menu.png",
                    Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
                },
                Detail = new NavigationPage(new PlannedRoutePage(PlannedRouteDate.Today))
                {
                    Style = Application.Current.Resources["RoutesThemeNavigationPage"] as Style
                }
            };
        }

        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            // Disabling the button stops a second tap from starting another login while this one
            // is awaited. The indicator and the button are restored at the end on both outcomes.
            ActIndLogin.IsVisible = true;
            BtnLogin.IsEnabled = false;

            var loginRes = await _unit.User.LoginAsync(TxtLogin.Text, TxtPass.Text);
            if (loginRes)
            {
                if (SwtRememberMe.IsToggled)
                {
                    // Store runs only after a successful login and only when the remember-me
                    // switch is on.
                    _unit.User.Store();
                }
				
                GoToMainPage();
            }
            else
            {
                await DisplayAlert(Language.InvalidLogin, Language.CheckYourLoginAndPassword, Language.Ok);
            }

            BtnLogin.IsEnabled = true;
            ActIndLogin.IsVisible = false;
		}

        protected override async void OnAppearing()
        {
            ActIndLogin.IsVisible = true;
            BtnLogin.IsEnabled = false;

            // Runs on every appearance, so a successful parameterless login skips the form and
            // goes straight to the main layout.
            var loginRes = await _unit.User.LoginAsync();

            if (loginRes)
            {
                GoToMainPage();
            }

            BtnLogin.IsEnabled = true;
            ActIndLogin.IsVisible = false;
        }
    }
}
