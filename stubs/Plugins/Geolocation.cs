// Stand-in for the Geolocation library: its Coordinate, a latitude and longitude pair.
namespace Geolocation
{
    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
