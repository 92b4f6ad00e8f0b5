using System.Linq;
using EvnoTor.Routes.Mobile.Pages;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using EvnoTor.Routes.Stubs.Server;
using Xamarin.Forms;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class DeliveryTests : AppTest
    {
        public DeliveryTests(ServerFixture server) : base(server) { }

        /// <summary>
        /// Sets the selection of the one Picker on the current page; Single throws if the page has
        /// none or several. An index of -1 leaves the picker with nothing selected.
        /// </summary>
        void Pick(int index) => Phone.Do(() => Phone.CurrentPage.Descendants().OfType<Picker>().Single().SelectedIndex = index);

        [Fact]
        public void ConfirmedDeliveryIsMarkedOnTheServerAndItsButtonGoes()
        {
            OpenClient("Pastelaria Ribeira");
            Tap("BtnDeliver");
            Assert.Equal("2 bidões de 50 L", Find<Label>("LblContent").Text);

            Type("TxtWhoReceived", "Dona Rosa");
            Tap("BtnConfirm");

            // Delivery 1 is Pastelaria Ribeira's pending delivery in data.json. The server stamps
            // DeliveredDate with today's date, hence the comparison with Store.Day(0).
            var deliver = Store.Delivers.Single(d => d.Id == 1);
            Assert.Equal((true, "Dona Rosa", Store.Day(0)), (deliver.IsDelivered, deliver.WhoReceived, deliver.DeliveredDate));
            Assert.IsType<PickingPage>(Phone.CurrentPage);
            Assert.False(Find<Button>("BtnDeliver").IsVisible);
        }

        [Fact]
        public void DeliveryWithoutWhoReceivedAlerts()
        {
            OpenClient("Pastelaria Ribeira");
            Tap("BtnDeliver");

            Tap("BtnConfirm");

            Assert.Equal("Error: Who received is mandatory", Phone.LastAlert);
            Assert.False(Store.Delivers.Single(d => d.Id == 1).IsDelivered);
            Assert.IsType<DeliverPage>(Phone.CurrentPage);
        }

        [Fact]
        public void DirectOfferIsRegisteredOnTheServer()
        {
            OpenClient("Pastelaria Ribeira");
            Tap("BtnDirectOffer");
            var picker = Phone.CurrentPage.Descendants().OfType<Picker>().Single();
            Assert.Equal(new[] { "Bidão 30 L", "Bidão 50 L", "Filtro de óleo", "Funil de recolha" }, picker.Items);

            // Index 1 is "Bidão 50 L", which the assertion below expects to be stored as OfferId 2
            // for client 3.
            Pick(1);
            Type("PART_Quntity", "3");
            Type("PART_WhoReceived", "Sr. Paulo");
            Assert.Contains("BID-050", Texts(Phone.CurrentPage));
            Assert.Contains("18.90 €", Texts(Phone.CurrentPage));
            Tap("BtnConfirm");

            var offer = Store.DirectOfferDeliveries.Single();
            Assert.Equal((3, 2, 3, "Sr. Paulo"), (offer.ClientId, offer.OfferId, offer.Quantity, offer.WhoReceived));
            Assert.IsType<PickingPage>(Phone.CurrentPage);
        }

        /// <summary>
        /// Each row leaves exactly one field missing or wrong: -1 selects no offer, "" gives no
        /// quantity, and "2.5" is not a whole quantity. The app must alert, keep the page open and
        /// send nothing.
        /// </summary>
        [Theory]
        [InlineData(-1, "3", "Sr. Paulo", "Offer: Offer is mandatory")]
        [InlineData(1, "", "Sr. Paulo", "Quantity: Quantity is mandatory")]
        [InlineData(1, "2.5", "Sr. Paulo", "Quantity: Quantity is invalid")]
        [InlineData(1, "3", "", "Who received: Who received is mandatory")]
        public void DirectOfferWithAMissingOrInvalidFieldAlerts(int offer, string quantity, string whoReceived, string alert)
        {
            OpenClient("Pastelaria Ribeira");
            Tap("BtnDirectOffer");
            Pick(offer);
            Type("PART_Quntity", quantity);
            Type("PART_WhoReceived", whoReceived);

            Tap("BtnConfirm");

            Assert.Equal(alert, Phone.LastAlert);
            Assert.Empty(Store.DirectOfferDeliveries);
            Assert.IsType<DirectOfferPage>(Phone.CurrentPage);
        }

        [Fact]
        public void NotificationReachesTheServerAndShowsAmongTheLastProcedures()
        {
            OpenClient("Snack-Bar Aliados");
            Tap("BtnNotify");
            Assert.Equal(EnumDisplayText.GetInstance().PickReasonsDisplayText.Keys, Find<Picker>("PikSubject").Items);

            // Index 3 is the fourth display key, which is expected to map to
            // Reasons.DemandsComercial.
            Pick(3);
            Type("txtObs", "Pede visita do comercial");
            Tap("BtnConfirm");

            var procedure = Store.Procedures.Last();
            Assert.Equal((4, (int)Reasons.DemandsComercial, "Pede visita do comercial"), (procedure.ClientId, procedure.Reason, procedure.Obs));
            Assert.IsType<PickingPage>(Phone.CurrentPage);
            // A new procedure is dated today with state "Open", so the first two labels showing
            // these values means the app lists it first.
            Assert.Equal(new[] { Store.Day(0), "Open" }, Texts(Find<StackLayout>("LtLastProceduresContent")).Take(2));
        }

        [Fact]
        public void NextDeliveriesListThePendingOnesEarliestRouteFirst()
        {
            SignIn();
            // Menu entry 3 is expected to open the next deliveries list. The server returns only
            // undelivered items whose client has a route today or later. The third column is that
            // route's date, so the expected rows run from today to tomorrow.
            Menu(3);

            var list = Find<ListView>("LstClients");
            Assert.Equal(new[]
            {
                new[] { "Pastelaria Ribeira", "2 bidões de 50 L", Store.Day(0) },
                new[] { "Café Cedofeita", "4 filtros de óleo", Store.Day(1) },
                new[] { "Restaurante Gaia Mar", "Funil e bidão de 30 L", Store.Day(1) },
            }, list.TemplatedItems.Select(cell => Texts(((ViewCell)cell).View)));
        }
    }
}
