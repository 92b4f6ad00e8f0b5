using EvnoTor.Routes.Mobile.ViewModels.App;

namespace EvnoTor.Routes.Mobile.ViewModels
{
    /// <summary>
    /// Process-wide holder of the planned route the driver is working on.
    /// </summary>
    public class Data
    {
        private static Data _instance;

        public static Data GetInstance() => _instance ?? (_instance = new Data());

        private Data() { }

        public PlannedRouteViewModel PlannedRoute { get; set; } = new PlannedRouteViewModel();
    }
}
