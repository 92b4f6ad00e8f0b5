using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Services;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Geolocation;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

[assembly: Dependency(typeof(RoutesService))]
namespace EvnoTor.Routes.Mobile.Services
{
    /// <summary>
    /// Asks the directions service at the configured DirectionsUrl for the route from start to end
    /// through the clients, with the waypoints optimised.
    /// </summary>
    public class RoutesService : IRoutesService
    {
        private static readonly HttpClient Http = new HttpClient();

        public async Task<List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>> OptimizeLegsAsync(Coordinate start, Coordinate end, List<ClientViewModel> clients)
        {
            try
            {
                var waypoints = string.Join("|", clients.Select(c => ToText(c.Latitude, c.Longitude)));
                var query = $"directions/json?origin={ToText(start.Latitude, start.Longitude)}&destination={ToText(end.Latitude, end.Longitude)}&waypoints={Uri.EscapeDataString("optimize:true|" + waypoints)}";
                var response = await Http.GetAsync(new Uri(new Uri(DependencyService.Get<IConfigurationService>().DirectionsUrl), query));
                response.EnsureSuccessStatusCode();
                return ToLegs(JObject.Parse(await response.Content.ReadAsStringAsync()), clients);
            }
            catch (Exception)
            {
                return new List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>();
            }
        }

        /// <summary>
        /// One leg per hop of the reply's first route: the first from the start (no start client),
        /// the last to the end (no end client), the clients in waypoint_order.
        /// </summary>
        private static List<OptimizeRouteViewModel.OptimizeRouteLegViewModel> ToLegs(JObject reply, List<ClientViewModel> clients)
        {
            var route = reply["routes"][0];
            var order = route["waypoint_order"].Select(i => clients[(int)i]).ToList();
            return route["legs"].Select((leg, i) => new OptimizeRouteViewModel.OptimizeRouteLegViewModel
            {
                StartClient = i == 0 ? null : order[i - 1],
                EndClient = i < order.Count ? order[i] : null,
                Distance = (int)leg["distance"]["value"],
                Duration = (int)leg["duration"]["value"]
            }).ToList();
        }

        private static string ToText(double latitude, double longitude) =>
            string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
    }
}
