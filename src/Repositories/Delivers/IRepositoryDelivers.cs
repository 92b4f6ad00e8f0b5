/*
 * Delivery calls to the service: AddOrUpdate from IRepository, plus listing upcoming deliveries
 * and recording a direct offer, each sent with the token.
 */
namespace EvnoTor.Routes.Mobile.Repositories.Delivers
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.ViewModels.App;

    public interface IRepositoryDelivers : IRepository<DeliverViewModel>
    {
        Task<IEnumerable<NextDeliverViewModel>> Get(string token);

        Task<bool> AddDeliverDirectOffer(DeliverDirectOfferViewModel model, string token);
    }
}
