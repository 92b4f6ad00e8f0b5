/*
 * Drives the planned-route pages through the inherited AppTest helpers and checks what a signed-in
 * user sees: the client list with its colours and search filter, the map, and closing the day's
 * route with a real picked quantity. Each test signs in first. It then reads view state from
 * controls found by name and from the stub server's stored routes, so the expected values follow
 * the fixture's data for each day offset.
 */
using System;
using System.Linq;
using EvnoTor.Routes.Mobile.Pages;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class PlannedRouteTests : AppTest
    {
        public PlannedRouteTests(ServerFixture server) : base(server) { }

        /// <summary>
        /// Re-reads the items bound to LstClients on every call, so a call made after typing in the
        /// search box sees the narrowed list.
        /// </summary>
        ClientViewModel[] Clients() => Find<ListView>("LstClients").ItemsSource.Cast<ClientViewModel>().ToArray();

        /// <summary>
        /// The stub server's route for day offset zero; Single throws when the fixture holds none
        /// or several, which fails the close-route assertions at once.
        /// </summary>
        Stubs.Server.PlannedRoute Today => Store.Routes.Single(r => r.DayOffset == 0);

        [Fact]
        public void RouteListsClientsInTheirColoursAndSearchNarrowsIt()
        {
            SignIn();

            // Seven clients in list order, where only the first three differ and the last four
            // share #ffffff.
            Assert.Equal(new[] { "#66cc99", "#99CCFF", "#ffa64d", "#ffffff", "#ffffff", "#ffffff", "#ffffff" }, Clients().Select(c => c.Color));
            Type("TxtSearch", "prt10");
            // The same box matches a client's name case-insensitively, as the upper-case RIBEIRA
            // search below shows, and also matches by the numeric value.
            Assert.Equal(4, Clients().Length);
            Type("TxtSearch", "501250398");
            Assert.Equal("Churrasqueira Boavista", Clients().Single().Name);
            Type("TxtSearch", "RIBEIRA");
            Assert.Equal("Pastelaria Ribeira", Clients().Single().Name);

            // Yesterday: Restaurante Paranhos has a procedure of the day and a pending delivery; orange wins.
            Menu(0);
            Assert.Equal("#ffa64d", Clients().Single(c => c.Name == "Restaurante Paranhos").Color);
        }

        [Theory]
        [InlineData("41.15,-8.61", 41.15, -8.61)]
        [InlineData(null, 41.1479, -8.6045)] // no fix: the first client, Restaurante O Tripeiro
        public void MapPinsEveryClientCentredOnTheGpsFix(string gps, double latitude, double longitude)
        {
            // Setting null removes the variable, so the second case runs with no fix and the map
            // is expected to centre on the first client instead.
            Environment.SetEnvironmentVariable("ROUTES_GPS", gps);
            SignIn();
            // Names are taken before opening the map so the pins can be compared against them in
            // the same order.
            var names = Clients().Select(c => c.Name).ToArray();

            Tap("BtnMap");

            var map = Find<Map>("Map");
            Assert.Equal((latitude, longitude), (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
            // The visible radius must equal 15 miles expressed in metres, compared exactly.
            Assert.Equal(Distance.FromMiles(15).Meters, map.VisibleRegion.Radius.Meters);
            Assert.Equal(names, map.Pins.Select(p => p.Label));
        }

        [Fact]
        public void RealQuantityClosesTheRouteAndReturnsToIt()
        {
            SignIn();
            Tap("BtnClose");

            Type("TxtRealPickedKg", "250");
            Tap("BtnConfirm");

            // On success the app alerts, returns to PlannedRoutePage, and the stub has recorded
            // today's route as closed with 250 kg.
            Assert.Equal("Information: Route was closed successfully", Phone.LastAlert);
            Assert.IsType<PlannedRoutePage>(Phone.CurrentPage);
            Assert.True(Today.Closed);
            Assert.Equal(250, Today.RealKg);
        }

        /// <summary>
        /// Empty, non-numeric and zero input each give their own alert. In every case the app stays
        /// on ClosePlannedRoutePage, today's route stays open, and the confirm button is usable
        /// again.
        /// </summary>
        [Theory]
        [InlineData("", "Error: Real quantity picked Kg is mandatory")]
        [InlineData("abc", "Error: Value entered is invalid")]
        [InlineData("0", "Error: There was an error closing your route")]
        public void EmptyInvalidOrRefusedQuantityAlertsAndLeavesTheRouteOpen(string quantity, string alert)
        {
            SignIn();
            Tap("BtnClose");

            Type("TxtRealPickedKg", quantity);
            Tap("BtnConfirm");

            Assert.Equal(alert, Phone.LastAlert);
            Assert.IsType<ClosePlannedRoutePage>(Phone.CurrentPage);
            Assert.False(Today.Closed);
            Assert.True(Find<Button>("BtnConfirm").IsEnabled);
        }
    }
}
