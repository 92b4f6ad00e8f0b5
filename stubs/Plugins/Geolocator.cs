// Stand-in for Plugin.Geolocator: the device's GPS fix comes from the environment variable
// ROUTES_GPS ("lat,lon"), read at each call; unset means the GPS is disabled.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds = -1);
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new EnvironmentGeolocator();

        class EnvironmentGeolocator : IGeolocator
        {
            static string Fix => Environment.GetEnvironmentVariable("ROUTES_GPS");

            public double DesiredAccuracy { get; set; }

            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => !string.IsNullOrWhiteSpace(Fix);

            /// <summary>
            /// The timeout and DesiredAccuracy are ignored and the fix comes back at once, unlike
            /// the plugin, which waits for the device's GPS.
            /// </summary>
            public Task<Position> GetPositionAsync(int timeoutMilliseconds = -1)
            {
                var parts = (Fix ?? throw new InvalidOperationException("GPS is disabled")).Split(',');
                return Task.FromResult(new Position
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
                });
            }
        }
    }
}
