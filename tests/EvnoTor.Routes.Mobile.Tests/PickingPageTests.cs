/*
 * Exercises a client's picking screen on the phone stub against the server's in-memory Store. It
 * covers the detail fields, the plafon colour, the folding history panels, saving pickings for
 * electronic and manual waybills, georeferencing from a GPS fix, printing a receipt to a Bluetooth
 * stub, and opening a picking's document. Tests seed or read Store directly, reach the screen with
 * OpenClient and then tap controls by name. Dates come from Store.Day(n), counted from today, so
 * expected texts follow the current date.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Forms;
using EvnoTor.Routes.Mobile.Pages;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Stubs.Phone;
using EvnoTor.Routes.Stubs.Server;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class PickingPageTests : AppTest
    {
        public PickingPageTests(ServerFixture server) : base(server) { }

        /// <summary>
        /// The same address names the printer in ROUTES_PRINTERS and in the stored configuration,
        /// and it locates the file the stub writes.
        /// </summary>
        const string Printer = "00:11:22:33:44:55";

        /// <summary>
        /// The first four characters of today's date, as used in document numbers.
        /// </summary>
        static string Year => Store.Day(0).Substring(0, 4);

        /// <summary>
        /// The layout must carry exactly one tap recognizer; the layout itself is passed as the
        /// sender.
        /// </summary>
        void TapLayout(string name) => Phone.Do(() =>
        {
            var layout = Find<View>(name);
            layout.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(layout);
        });

        /// <summary>Today's electronic-waybill picking at Hotel Douro Azul; returns its document address.</summary>
        static string SeedPickingWithDocument()
        {
            // This is the same document number the electronic-waybill save expects the server to
            // issue.
            var nr = $"EGAR1-{Year}-000110";
            Store.Pickings.Add(new Picking { Id = 99, PlannedRouteId = 311, ClientId = 8, QtdPickedLt = 75, NrDocument = nr, Date = Store.Day(0), DocumentUrl = $"/Documents/{nr}.pdf" });
            // The store keeps a relative path; the app is expected to show and shorten it with the
            // stub server's base in front.
            return $"http://localhost:5080/Documents/{nr}.pdf";
        }

        [Fact]
        public void ClientDetailsShowFieldsPlafonColourAndFoldingHistory()
        {
            OpenClient("Churrasqueira Boavista"); // plafon 320, below the server's 500

            // These three detail labels are checked by name: tax number, waybill emission type and
            // days between pickings.
            Assert.Equal(new[] { "501250398", "eGar Tipo 1", "21" }, new[] { "LblNif", "LblWaybillEmissionType", "LblDaysBetweenPickigs" }.Select(n => Find<Label>(n).Text));
            Assert.Equal(Color.Red, Find<BoxView>("BvPlaffon").BackgroundColor);

            // Each tap on the header toggles the frame: open here, closed after the second tap.
            TapLayout("LtLastPickings");
            Assert.True(Find<Frame>("FrLastPickings").IsVisible);
            // Newest picking first. Each one adds three texts: number, date and litres with an
            // "L".
            Assert.Equal(new[] { $"EGAR1-{Store.Day(-7).Substring(0, 4)}-000106", Store.Day(-7), "70L", $"EGAR1-{Store.Day(-21).Substring(0, 4)}-000101", Store.Day(-21), "85L" },
                Texts(Find<StackLayout>("LtLastPickingsContent")));
            TapLayout("LtLastPickings");
            Assert.False(Find<Frame>("FrLastPickings").IsVisible);

            TapLayout("LtLastProcedures");
            // StartsWith is used because the alert carries more text after the state.
            Phone.Do(() => Find<StackLayout>("LtLastProceduresContent").Descendants().OfType<Button>().First().SendClicked());
            Assert.StartsWith($"Additional Information: Date: {Store.Day(0)}\nReason: Client visited without picking\nState: Open", Phone.LastAlert);

            // Lowering the limit to the client's own 320 turns the box green, so only a plafon
            // strictly below the limit is red. Going back and reopening the second row reloads the
            // details.
            Store.LimitPlafon = 320;
            Phone.Run("back");
            Row(Find<ListView>("LstClients"), 1);
            Assert.Equal(Color.Green, Find<BoxView>("BvPlaffon").BackgroundColor);
        }

        [Fact]
        public void ElectronicWaybillPickingGetsItsTransportDocumentAndTheClientTurnsGreen()
        {
            OpenClient("Hotel Douro Azul");

            Type("TxtQtdLt", "75");
            Tap("BtnConfirm");

            Assert.Equal("Success: Picking was saved successfully", Phone.LastAlert);
            Assert.IsType<PlannedRoutePage>(Phone.CurrentPage);
            var saved = Store.Pickings.Last();
            // The saved picking keeps the route, client and litres, and records the client's
            // waybill emission type.
            Assert.Equal((311, 8, 75.0, "ApaId_EGAR1"), (saved.PlannedRouteId, saved.ClientId, saved.QtdPickedLt, saved.WaybillEmissionType));
            // The server fills in the document number and the absolute document address.
            Assert.Equal(($"EGAR1-{Year}-000110", $"http://localhost:5080/Documents/EGAR1-{Year}-000110.pdf"), (saved.NrDocument, saved.DocumentUrl));
            // The client's row colour in the route list changes after the save.
            Assert.Equal("#66cc99", Find<ListView>("LstClients").ItemsSource.Cast<ClientViewModel>().Single(c => c.Name == "Hotel Douro Azul").Color);
        }

        [Fact]
        public void ManualWaybillWithoutDocumentNumberAlertsTheServersMessage()
        {
            OpenClient("Snack-Bar Aliados");

            Type("TxtQtdLt", "40");
            Tap("BtnConfirm");

            // The server's message is shown as is; the page stays open and the button is enabled
            // again, so the user can retry.
            Assert.Equal("Error: The document number is mandatory for a manual waybill.", Phone.LastAlert);
            Assert.IsType<PickingPage>(Phone.CurrentPage);
            Assert.True(Find<Button>("BtnConfirm").IsEnabled);

            Type("TxtNrDoc", "M-5001");
            Tap("BtnConfirm");
            // Single confirms that the rejected attempt stored nothing.
            var saved = Assert.Single(Store.Pickings, p => p.PlannedRouteId == 311 && p.ClientId == 4);
            // A manual waybill keeps the typed number and gets no document address.
            Assert.Equal(("M-5001", 40.0, null), (saved.NrDocument, saved.QtdPickedLt, saved.DocumentUrl));
        }

        [Fact]
        public void GeoreferenceSendsTheGpsFixAndTheMapShowsTheClientsPin()
        {
            Environment.SetEnvironmentVariable("ROUTES_GPS", "41.14712,-8.61078");
            OpenClient("Snack-Bar Aliados");

            Tap("BtnGeoRef");

            Assert.Equal("Success: Customer's address georeferenced successfully", Phone.LastAlert);
            var client = Store.Clients.Single(c => c.Id == 4);
            Assert.Equal((41.14712, -8.61078), (client.Latitude, client.Longitude));
            // The labels use culture-dependent formatting, so the expected values are formatted
            // the same way.
            Assert.Equal(new[] { 41.14712.ToString(), (-8.61078).ToString() }, new[] { Find<Label>("LblLat").Text, Find<Label>("LblLong").Text });

            Tap("BtnMap");
            var pin = Assert.Single(Find<Map>("Map").Pins);
            Assert.Equal(("Snack-Bar Aliados", "41.14712,-8.61078"), (pin.Label, pin.Position.ToString()));
        }

        [Fact]
        public void GeoreferenceWithoutGpsAlertsToEnableIt()
        {
            OpenClient("Snack-Bar Aliados");

            Tap("BtnGeoRef");

            Assert.Equal("Error: Please, enable to ask for GPS location", Phone.LastAlert);
            // A latitude still at 0 shows that no coordinates were sent.
            Assert.Equal(0, Store.Clients.Single(c => c.Id == 4).Latitude);
        }

        [Fact]
        public void ReceiptWithTheQrOfTheShortDocumentAddressReachesTheChosenPrinter()
        {
            var url = SeedPickingWithDocument();
            // The printer stub only reaches printers listed here as name=address.
            Environment.SetEnvironmentVariable("ROUTES_PRINTERS", "Zebra=" + Printer);
            // Stores the chosen printer in the app's local configuration before the screen opens.
            new UnitOfWork().Configs.StoreBluetoothPrinter(new BluetoothDevice { Name = "Zebra", Address = Printer });
            OpenClient("Hotel Douro Azul");

            Tap("BtnPrint");

            // Latin1 maps each byte to one character, so control bytes compare as written.
            var receipt = File.ReadAllText(BluetoothPrinters.OutputPath(Printer), Encoding.Latin1);
            // Printing creates exactly one short address for the document's full address.
            var code = Assert.Single(Store.ShortUrls, s => s.Value == url).Key;
            Assert.StartsWith("\u001b@\u001bE1Shipping Company\n\u001bE0Name: EvnoTor Oils\n", receipt);
            Assert.Contains("Name: Hotel Douro Azul\n", receipt);
            Assert.Contains($"Quantity: 75 Lt.\nDate: {Store.Day(0)}\nDocument Code: EGAR1-{Year}-000110\n", receipt);
            // The QR holds the short address, not the full one, and is followed by the next QR
            // command.
            Assert.Contains($"1P0http://localhost:5080/s/{code}\u001d(k", receipt);
            // A successful print shows no alert.
            Assert.Empty(Phone.Alerts);

            Environment.SetEnvironmentVariable("ROUTES_PRINTERS", null); // the printer is out of reach
            Tap("BtnPrint");
            Assert.Equal("Error: Error printing", Phone.LastAlert);
        }

        [Fact]
        public void PrintWithNoPrinterChosenAlerts()
        {
            // No printer has been chosen, so printing cannot start.
            OpenClient("Restaurante O Tripeiro");

            Tap("BtnPrint");

            Assert.Equal("There is no printer configured: You should configure a printer first", Phone.LastAlert);
        }

        [Fact]
        public void OpenDocumentShowsThePickingsDocumentAddress()
        {
            var url = SeedPickingWithDocument();
            OpenClient("Hotel Douro Azul");

            Tap("BtnOpenDocument");

            var page = Assert.IsType<DocumentPage>(Phone.CurrentPage);
            // The web view gets the absolute document address.
            Assert.Equal(url, ((DocumentWebView)page.Content).Url);
            Assert.Contains($"document: {url} (", Phone.Screen());
        }
    }
}
