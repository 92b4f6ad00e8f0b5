/*
 * A labelled point to place on the map, in latitude and longitude.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class MapPointViewModel
    {
        public string Label { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
