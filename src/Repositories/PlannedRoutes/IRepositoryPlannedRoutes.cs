/*
 * Planned route repository contract that adds a lookup by relative day and a close operation to
 * the shared repository.
 */
namespace EvnoTor.Routes.Mobile.Repositories.PlannedRoutes
{
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.ViewModels.App;
    using EvnoTor.Routes.Mobile.ViewModels.Layout;

    public interface IRepositoryPlannedRoutes : IRepository<PlannedRouteViewModel>
    {
        Task<PlannedRouteViewModel> Get(PlannedRouteDate date, string token);

        Task<bool> Close(int id, double value, string token);
    }
}
