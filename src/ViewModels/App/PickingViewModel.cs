/*
 * One picking on a planned route for a client: the QtdPickedLt quantity, the document number and
 * link, and the user who made it. Date is kept as text.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class PickingViewModel
    {
        public int Id { get; set; }
        public int PlannedRouteId { get; set; }
        public int ClientId { get; set; }
        public double QtdPickedLt { get; set; }
        public string NrDocument { get; set; }
        public string Date { get; set; }
        public string DocumentUrl { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
    }
}
