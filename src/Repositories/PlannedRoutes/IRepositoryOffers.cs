/*
 * Offers contract, kept apart from the generic repository: it only reads direct offers, scoped by
 * the caller's token.
 */
namespace EvnoTor.Routes.Mobile.Repositories.PlannedRoutes
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.ViewModels.App;

    public interface IRepositoryOffers
    {
        Task<IEnumerable<OfferViewModel>> GetDirectOffers(string token);
    }
}
