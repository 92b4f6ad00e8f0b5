using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace EvnoTor.Routes.Mobile.Forms
{
    /// <summary>
    /// A map that also draws a line through RouteCoordinates, in order.
    /// </summary>
    public class RouteMap : Map
    {
        public List<Position> RouteCoordinates { get; } = new List<Position>();
    }
}
