/*
 * Builds the application from its XAML markup, then opens on the login page.
 */
using EvnoTor.Routes.Mobile.Pages;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new LoginPage();
        }
    }
}
