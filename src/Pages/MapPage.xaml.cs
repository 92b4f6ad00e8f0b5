using System;
using System.Collections.Generic;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class MapPage : ContentPage
    {
        public MapPage(MapPointViewModel point)
        {
            InitializeComponent ();

            // A single stop is centred on the stop itself with a 1.5-mile radius, unlike the list
            // view which centres on the driver.
            Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(point.Latitude, point.Longitude), Distance.FromMiles(1.5)));

            Map.Pins.Add(new Pin
            {
                Label = point.Label,
                Type = PinType.Place,
                Position = new Position(point.Latitude, point.Longitude)
            });
        }

        public MapPage(List<MapPointViewModel> map)
        {
            InitializeComponent();
            
            // Async void, so the constructor returns before the location is known and pins are
            // added later.
            SetMapPointsUsingUserLocation(map);
        }
        
        /// <summary>
        /// Shows a list of map points, centered on the user's current location
        /// </summary>
        public async void SetMapPointsUsingUserLocation(List<MapPointViewModel> map)
        {
            // Without a position fix the map is centred on the first point, not on 0,0.
            var userLat = map.Count > 0 ? map[0].Latitude : 0.0;
            var userLong = map.Count > 0 ? map[0].Longitude : 0.0;

            var locator = Plugin.Geolocator.CrossGeolocator.Current;
            // Desired accuracy in metres for the plugin's position fix.
            locator.DesiredAccuracy = 50;

            if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
            {
                // Any failure or the 10-second timeout is swallowed, leaving the centre on the
                // first point with a 15-mile radius.
                try
                {
                    var position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);
                    userLat = position.Latitude;
                    userLong = position.Longitude;
                }
                catch (Exception)
                {
                }
            }


            Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(userLat, userLong), Distance.FromMiles(15)));

            // The pins do not depend on the location lookup, but they are only added after it
            // finishes.
            foreach (var point in map)
            {
                Map.Pins.Add(new Pin
                {
                    Label = point.Label,
                    Type = PinType.Place,
                    Position = new Position(point.Latitude, point.Longitude)
                });
            }
        }
    }
}
