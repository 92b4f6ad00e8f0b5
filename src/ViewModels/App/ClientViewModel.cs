/*
 * Carries one client of the planned route as the service sends it, including the coordinates used
 * for routing and the map.
 */
using EvnoTor.Routes.Mobile.ViewModels.Layout;

namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class ClientViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Nif { get; set; }
        public string ProducerLocalCode { get; set; }
        public string SirapaCode { get; set; }
        public WaybillEmissionType WaybillEmissionType { get; set; }
        public int DaysBetweenPickigs { get; set; }
        public int NumberOfFilters { get; set; }
        public int NumberOfFiltersNeeded { get; set; }
        public string Contacts { get; set; }
        /// <summary>
        /// RoutesService writes Latitude and Longitude in invariant culture as "lat,lng" waypoints,
        /// so a client with default zeros becomes a stop at 0,0.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string StrOpeningClosingTime { get; set; }
        public string StrRestrictionStartEndTime { get; set; }
        public double Plafon { get; set; }

        /// <summary>
        /// The row colour the planned route page computes.
        /// </summary>
        public string Color { get; set; }
    }
}
