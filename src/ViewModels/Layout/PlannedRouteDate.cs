/*
 * Relative day for a planned route lookup; members start at 1, so the default value 0 is unnamed.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.Layout
{
    public enum PlannedRouteDate
    {
        Today = 1,

        Yesterday = 2,

        Tomorrow = 3
    }
}
