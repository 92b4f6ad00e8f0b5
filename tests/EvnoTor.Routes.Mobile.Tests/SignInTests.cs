/*
 * Covers signing in and out. It checks the version label and today's route after valid
 * credentials, the alert for wrong ones, a remembered sign-in that starts the app already signed
 * in, and logging out both online and offline. A restart is simulated by calling ForgetSession and
 * then Phone.Start, which returns a fresh phone instance. Offline points the configuration service
 * at an unreachable address for the duration of its steps, and Store.Logouts lists the users the
 * stub server saw log out.
 */
using System;
using System.Linq;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Pages;
using EvnoTor.Routes.Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class SignInTests : AppTest
    {
        public SignInTests(ServerFixture server) : base(server) { }

        [Fact]
        public void RightCredentialsOpenTheMenuAndTodaysRoute()
        {
            Assert.Equal("Version 1.0.0.0", Find<Label>("PART_Version").Text);

            SignIn();

            Assert.IsType<MasterDetailPage>(Phone.MainPage);
            Assert.IsType<MenuPage>(Phone.MenuPage);
            Assert.Equal("Course [Today]", Phone.CurrentPage.Title);
            // Seven clients, the same count the planned-route tests see for today.
            Assert.Equal(7, Find<ListView>("LstClients").ItemsSource.Cast<object>().Count());
        }

        [Theory]
        [InlineData("joao", "wrong")]
        [InlineData("", "")]
        public void WrongCredentialsAlertInvalidLogin(string username, string password)
        {
            // Both wrong and empty credentials keep LoginPage, show the same alert and leave the
            // login button enabled for another try.
            SignIn(username, password);

            Assert.IsType<LoginPage>(Phone.MainPage);
            Assert.Equal("Invalid login: Please check your login and password", Phone.LastAlert);
            Assert.True(Find<Button>("BtnLogin").IsEnabled);
        }

        [Fact]
        public void RememberedSignInSignsInByItselfOnTheNextStart()
        {
            SignIn(remember: true);
            ForgetSession();

            var next = Phone.Start();

            Assert.IsType<MasterDetailPage>(next.MainPage);
            Assert.Equal("Course [Today]", next.CurrentPage.Title);
        }

        [Fact]
        public void WithoutRememberMeTheNextStartAsksAgain()
        {
            SignIn(remember: false);
            ForgetSession();

            Assert.IsType<LoginPage>(Phone.Start().MainPage);
        }

        [Fact]
        public void MenuEntriesOpenTheirPages()
        {
            SignIn();
            // Menu indices 0 to 5 in order; index 6 is the logout entry used by the tests further
            // down.
            var expected = new[] { "Course [Yesterday]", "Course [Today]", "Course [Tomorrow]", "Next Deliveries", "Settings", "Contacts" };

            for (var entry = 0; entry < expected.Length; entry++)
            {
                Menu(entry);
                Assert.Equal(expected[entry], Phone.CurrentPage.Title);
            }
            // No navigation step may have recorded an error.
            Assert.Empty(Phone.Errors);
        }

        /// <summary>Runs the steps with the server out of reach, as on a phone without network.</summary>
        static void Offline(Action steps)
        {
            // Casts to the concrete service to reach the settable ServiceUrl. Port 1 on localhost
            // stands in for no network, and the finally block restores the URL even when an
            // assertion inside the steps fails.
            var config = (ConfigurationService)DependencyService.Get<IConfigurationService>();
            var url = config.ServiceUrl;
            config.ServiceUrl = "http://localhost:1/";
            try { steps(); }
            finally { config.ServiceUrl = url; }
        }

        [Fact]
        public void FailedSilentSignInLeavesNoSessionForTheAppOpenedAgain()
        {
            SignIn(remember: true);
            ForgetSession();

            // Android keeps the process, and so the app's memory, when the app is opened again.
            Offline(() =>
            {
                // Starting twice checks that the first failed silent sign-in leaves nothing that
                // lets the second start skip the login page.
                Assert.IsType<LoginPage>(Phone.Start().MainPage);
                Assert.IsType<LoginPage>(Phone.Start().MainPage);
            });
        }

        [Fact]
        public void TheUserRememberedLastSignsInByItselfNextTime()
        {
            SignIn(remember: true);
            ForgetSession();
            // The offline start makes the remembered sign-in for joao fail, and ana then signs in
            // with remember set. After the next restart, entry 6 logs out, and only ana reaches
            // the server, so the later remembered user replaced the earlier one.
            Offline(() => Phone = Phone.Start());
            SignIn("ana", "porto2024", remember: true);
            ForgetSession();
            Phone = Phone.Start();

            Menu(6);

            Assert.Equal(new[] { "ana" }, Store.Logouts);
        }

        [Fact]
        public void LogOutWhileOfflineStillSignsOutOnThisPhone()
        {
            SignIn(remember: true);

            // Logging out while the server is unreachable still returns to LoginPage, and the
            // restart below shows the remembered sign-in was dropped too.
            Offline(() => Menu(6));

            Assert.IsType<LoginPage>(Phone.MainPage);
            ForgetSession();
            Assert.IsType<LoginPage>(Phone.Start().MainPage);
        }

        [Fact]
        public void LogOutTellsTheServerAndForgetsTheRememberedSignIn()
        {
            SignIn(remember: true);

            Menu(6);

            Assert.IsType<LoginPage>(Phone.MainPage);
            // The default SignIn user is joao, and the server records exactly one logout for that
            // user.
            Assert.Equal(new[] { "joao" }, Store.Logouts);
            ForgetSession();
            Assert.IsType<LoginPage>(Phone.Start().MainPage);
        }
    }
}
