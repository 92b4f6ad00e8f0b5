/*
 * Reason codes numbered 2 to 6; the values 0 and 1 have no named member.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.Layout
{
    public enum Reasons
    {
        UpdateClient = 2,

        NotVisited = 3,

        VisitedWithoutPicking = 4,

        DemandsComercial = 5,

        PresentedOffers = 6
    }
}
