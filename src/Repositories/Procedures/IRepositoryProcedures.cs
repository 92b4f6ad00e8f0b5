/*
 * Procedure repository contract; its per-client recent list returns ProcedureDetailsViewModel
 * items rather than the base ProcedureViewModel type.
 */
namespace EvnoTor.Routes.Mobile.Repositories.Procedures
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.ViewModels.App;

    public interface IRepositoryProcedures : IRepository<ProcedureViewModel>
    {
        Task<IEnumerable<ProcedureDetailsViewModel>> GetLast(int clientId, string token);
    }
}
