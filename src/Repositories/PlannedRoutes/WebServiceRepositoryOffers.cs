/*
 * Fetches direct offers from Offers/DirectOffers with the caller's token. Any exception, including
 * a failed cast of the result, gives an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories.PlannedRoutes
{
    public class WebServiceRepositoryOffers : IRepositoryOffers
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();

        public async Task<IEnumerable<OfferViewModel>> GetDirectOffers(string token)
        {
            try
            {
                string uri = "Offers/DirectOffers";
                // The client is given the element type so it can deserialize each item as an
                // OfferViewModel.
                return (IEnumerable<OfferViewModel>)await _client.GetAllAsync(uri, typeof(OfferViewModel), token);
            }
            catch (Exception)
            {
                return new List<OfferViewModel>();
            }
        }
    }
}
