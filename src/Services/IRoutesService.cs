/*
 * Route optimization contract that turns start and end coordinates plus the clients to visit into
 * a list of legs.
 */
namespace EvnoTor.Routes.Mobile.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Geolocation;
    using EvnoTor.Routes.Mobile.ViewModels.App;

    public interface IRoutesService
    {
        Task<List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>> OptimizeLegsAsync(Coordinate start, Coordinate end, List<ClientViewModel> clients);
    }
}
