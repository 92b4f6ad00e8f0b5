using System.Collections.Generic;
using System.Linq;
using EvnoTor.Routes.Mobile.Services;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvnoTor.Routes.Mobile.Tests
{
    public class RoutesServiceTests
    {
        [Fact]
        public void DirectionsReplyBecomesOneLegPerHopInWaypointOrder()
        {
            var clients = new List<ClientViewModel> { new ClientViewModel { Name = "A" }, new ClientViewModel { Name = "B" }, new ClientViewModel { Name = "C" } };
            var reply = JObject.Parse(@"{ ""routes"": [ { ""waypoint_order"": [2, 0, 1], ""legs"": [
                { ""distance"": { ""value"": 100 }, ""duration"": { ""value"": 10 } },
                { ""distance"": { ""value"": 200 }, ""duration"": { ""value"": 20 } },
                { ""distance"": { ""value"": 300 }, ""duration"": { ""value"": 30 } },
                { ""distance"": { ""value"": 400 }, ""duration"": { ""value"": 40 } } ] } ] }");

            var legs = RoutesService.ToLegs(reply, clients);

            Assert.Equal(new[] { "-", "C", "A", "B" }, legs.Select(l => l.StartClient?.Name ?? "-"));
            Assert.Equal(new[] { "C", "A", "B", "-" }, legs.Select(l => l.EndClient?.Name ?? "-"));
            Assert.Equal(new[] { 100, 200, 300, 400 }, legs.Select(l => l.Distance));
            Assert.Equal(new[] { 10, 20, 30, 40 }, legs.Select(l => l.Duration));
        }
    }
}
