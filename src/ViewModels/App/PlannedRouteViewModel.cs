using System.Collections.Generic;

namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    /// <summary>
    /// The lists start empty: a failed load returns a new one and the pages loop over it.
    /// </summary>
    public class PlannedRouteViewModel
    {
        public int Id { get; set; }
        public List<ClientViewModel> Clients { get; set; } = new List<ClientViewModel>();
        public List<PickingViewModel> Pickings { get; set; } = new List<PickingViewModel>();
        public List<ProcedureViewModel> Procedures { get; set; } = new List<ProcedureViewModel>();
        public List<DeliverViewModel> Delivers { get; set; } = new List<DeliverViewModel>();
    }
}
