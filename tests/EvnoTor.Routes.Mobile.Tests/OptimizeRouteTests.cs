/*
 * Drives the optimal-route flow on the phone stub. Each test signs in, opens the route screen,
 * picks start and end in the two pickers and taps the page's only button, then checks the leg
 * rows, the map pins and route line, the alerts for missing input, or the outcome of a refused
 * directions call. The helpers always read whatever page is current, so they follow the navigation
 * without keeping references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTor.Routes.Mobile.Converters;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Forms;
using EvnoTor.Routes.Mobile.Pages;
using Xamarin.Forms;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class OptimizeRouteTests : AppTest
    {
        public OptimizeRouteTests(ServerFixture server) : base(server) { }

        /// <summary>
        /// Descendants come in tree order, so index 0 is the start picker and index 1 the end
        /// picker.
        /// </summary>
        T[] Shown<T>() where T : Element => Phone.CurrentPage.Descendants().OfType<T>().ToArray();

        /// <summary>
        /// Single throws unless the current page holds exactly one ListView.
        /// </summary>
        ViewCell[] Cells() => Shown<ListView>().Single().TemplatedItems.Cast<ViewCell>().ToArray();

        /// <summary>A row's visible labels in tree order, as the phone prints them.</summary>
        static string Line(ViewCell cell) => string.Join(" | ", Visible(cell.View).OfType<Label>().Select(l => l.Text));

        /// <summary>
        /// A hidden element drops its whole subtree, so labels inside a collapsed container never
        /// reach Line. Prepend puts each element before its children, giving a pre-order walk.
        /// </summary>
        static IEnumerable<Element> Visible(Element e) => e is VisualElement v && !v.IsVisible
            ? Enumerable.Empty<Element>() : e.LogicalChildren.SelectMany(Visible).Prepend(e);

        /// <summary>
        /// Selects by text; an option the picker lacks gives IndexOf -1.
        /// </summary>
        void Pick(int picker, string option) => Phone.Do(() => Shown<Picker>()[picker].SelectedIndex = Shown<Picker>()[picker].Items.IndexOf(option));

        /// <summary>
        /// Fails if the page shows no button or several.
        /// </summary>
        void TapButton() => Phone.Do(() => Shown<Button>().Single().SendClicked());

        [Fact]
        public void LocatedClientsAreOrderedFromStartToEndAndShownOnTheMap()
        {
            // The GPS fix is what adds "Current location" to the pickers; without it the option is
            // absent.
            Environment.SetEnvironmentVariable("ROUTES_GPS", "41.15,-8.61");
            SignIn();
            Tap("BtnOptimalRoute");

            // Only these two clients get a disabled switch, and neither appears among the pickers'
            // choices or the legs below.
            Assert.Equal(new[] { "Snack-Bar Aliados", "Cervejaria Foz Velha" },
                Cells().Where(c => !c.View.Descendants().OfType<Switch>().Single().IsEnabled).Select(c => Texts(c.View)[0]));
            // The GPS start comes first, then the remaining clients in alphabetical order.
            Assert.Equal(new[] { "Current location", "Churrasqueira Boavista", "Hotel Douro Azul", "Pastelaria Ribeira", "Restaurante O Tripeiro", "Tasca do Bolhão" },
                Shown<Picker>()[0].Items);
            Pick(0, "Current location");
            Pick(1, "Hotel Douro Azul");
            TapButton();

            // Restaurante O Tripeiro, picked today, starts unselected; the rest go nearest first.
            Assert.IsType<OptimizePlannedRouteResultsPage>(Phone.CurrentPage);
            // Only the first row names the start; every row shows one leg's distance, minutes and
            // destination. The five legs visit four clients and end back at Hotel Douro Azul, so
            // that name appears twice.
            Assert.Equal(new[]
            {
                "Current location | 245 m | 0 min | Tasca do Bolhão",
                "82 m | 0 min | Hotel Douro Azul",
                "1.2 km | 2 min | Pastelaria Ribeira",
                "2.3 km | 4 min | Churrasqueira Boavista",
                "2.1 km | 3 min | Hotel Douro Azul"
            }, Cells().Select(Line));

            // The second tap leaves the results for the map page.
            TapButton();
            var map = Find<RouteMap>("PART_Map");
            Assert.Equal(new[] { "Current location", "Tasca do Bolhão", "Hotel Douro Azul", "Pastelaria Ribeira", "Churrasqueira Boavista", "Hotel Douro Azul" },
                map.Pins.Select(p => p.Label));
            // The route line runs through the pin positions in the same order.
            Assert.Equal(map.Pins.Select(p => p.Position), map.RouteCoordinates);
        }

        [Fact]
        public void MissingGpsStartEndOrClientAlerts()
        {
            SignIn();
            Tap("BtnOptimalRoute");
            Assert.DoesNotContain("Current location", Shown<Picker>()[0].Items);

            // Three taps, each made with one more input filled in: nothing picked, then only the
            // start, then all client switches off.
            TapButton();
            Pick(0, "Hotel Douro Azul");
            TapButton();
            Pick(1, "Hotel Douro Azul");
            Phone.Do(() => Array.ForEach(Cells(), c => c.View.Descendants().OfType<Switch>().Single().IsToggled = false));
            TapButton();

            // The GPS alert comes first; after it, each tap reports the first input still missing.
            Assert.Equal(new[]
            {
                "Error: Please, enable to ask for GPS location",
                "Starting location: Starting location is mandatory",
                "End location : End location  is mandatory",
                "Customers: You must select a client to continue"
            }, Phone.Alerts);
            // Failed checks keep the user on the planning page.
            Assert.IsType<OptimizePlannedRoutePage>(Phone.CurrentPage);
        }

        [Fact]
        public void RefusedDirectionsLeaveTheAppRunningWithNoLegs()
        {
            // The concrete service is needed to change the directions address; appending
            // "refused/" makes the stub server refuse the call.
            var config = (ConfigurationService)DependencyService.Get<IConfigurationService>();
            var url = config.DirectionsUrl;
            config.DirectionsUrl = url + "refused/";
            try
            {
                SignIn();
                Tap("BtnOptimalRoute");
                Pick(0, "Hotel Douro Azul");
                Pick(1, "Hotel Douro Azul");
                TapButton();
            }
            finally { config.DirectionsUrl = url; }

            // A refused call records no error and still opens the results, with no legs.
            Assert.Empty(Phone.Errors);
            Assert.IsType<OptimizePlannedRouteResultsPage>(Phone.CurrentPage);
            Assert.Empty(Cells());
        }

        [Fact]
        public void DurationsOfAnHourOrMoreShowHoursAndMinutes() =>
            Assert.Equal("1 h 15 min", new DurationToStringConverter().Convert(4500, typeof(string), null, null));
    }
}
