/*
 * Picking repository contract that extends the shared IRepository for PickingViewModel with a
 * per-client list of recent pickings and a save that also carries the waybill emission type.
 */
namespace EvnoTor.Routes.Mobile.Repositories.Pickings
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.ViewModels.App;
    using EvnoTor.Routes.Mobile.ViewModels.Layout;

    public interface IRepositoryPickings : IRepository<PickingViewModel>
    {
        Task<IEnumerable<PickingViewModel>> GetLast(int clientId, string token);

        Task AddOrUpdateWithTransportDocumentAsync(PickingViewModel model, WaybillEmissionType waybillEmissionType, string token);
    }
}
