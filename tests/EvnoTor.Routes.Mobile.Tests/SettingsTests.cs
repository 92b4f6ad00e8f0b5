/*
 * Checks the settings and contacts pages by reading the texts of the single ListView on the
 * current page. The printer test supplies the scanned printers through an environment variable,
 * picks one, rescans with a longer list and picks another. It then restarts the phone with a
 * remembered sign-in to show that the choice is kept.
 */
using System;
using System.Linq;
using EvnoTor.Routes.Mobile.Pages;
using EvnoTor.Routes.Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class SettingsTests : AppTest
    {
        public SettingsTests(ServerFixture server) : base(server) { }

        /// <summary>The texts of the shown page's one list, row after row.</summary>
        static string[] Rows(Phone phone) =>
            phone.CurrentPage.Descendants().OfType<ListView>().Single().TemplatedItems.Cast<ViewCell>().SelectMany(c => Texts(c.View)).ToArray();

        /// <summary>
        /// Looked up again on every call so that it always follows whichever page is current.
        /// </summary>
        ListView List() => Phone.CurrentPage.Descendants().OfType<ListView>().Single();

        [Fact]
        public void ChosenPrinterIsStoredAndShownAlsoAfterARestart()
        {
            Environment.SetEnvironmentVariable("ROUTES_PRINTERS", "Zebra=00:11:22:33:44:55");
            SignIn(remember: true);
            Menu(4);
            Assert.Equal(new[] { "Printer", "There is no printer configured" }, Rows(Phone));

            // Tapping row 0 picks the only scanned printer; the rows then show its name and
            // address instead of the placeholder text.
            Row(List(), 0);
            Assert.Equal(new[] { "Zebra", "00:11:22:33:44:55" }, Rows(Phone));
            // A second printer is added before the page's single button is clicked, so the new
            // scan lists two and row 1 is Bixolon.
            Environment.SetEnvironmentVariable("ROUTES_PRINTERS", "Zebra=00:11:22:33:44:55;Bixolon=66:77:88:99:AA:BB");
            Phone.Do(() => Phone.CurrentPage.Descendants().OfType<Button>().Single().SendClicked());
            Row(List(), 1);

            Assert.IsType<SettingsPage>(Phone.CurrentPage);
            Assert.Equal(new[] { "Printer", "Bixolon" }, Rows(Phone));
            // Phone.Errors collects failures during the steps; an empty list is the evidence that
            // the scan results reached the list from the UI thread.
            Assert.Empty(Phone.Errors); // the scans' lists were set on the UI thread

            // The app is closed; the remembered sign-in opens the menu on the next start.
            ForgetSession();
            // The new instance is not assigned to Phone, so entry 4 is tapped on its own LstMenu
            // rather than through Menu.
            var next = Phone.Start();
            var menu = next.Find<ListView>("LstMenu");
            next.Do(() => menu.NotifyRowTapped(4, menu.TemplatedItems[4]));
            Assert.Equal(new[] { "Printer", "Bixolon" }, Rows(next));
        }

        [Fact]
        public void ContactsListTheCompanyContactsOfTheConfiguration()
        {
            SignIn();
            Menu(5);

            Assert.Equal(new[]
            {
                "Head office", "Rua do Oleo 12, 4000-123 Porto", "+351 220 000 001", "office@evnotor.example",
                "Logistics", "Zona Industrial Lote 7, 4470-000 Maia", "+351 220 000 002", "logistics@evnotor.example"
            }, Rows(Phone));
        }
    }
}
