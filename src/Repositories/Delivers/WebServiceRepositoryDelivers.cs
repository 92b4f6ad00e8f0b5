/*
 * Wraps the web service endpoints for deliveries: updating one delivery by id, listing upcoming
 * deliveries and posting a delivery for a direct offer. Every method catches all exceptions and
 * turns them into a neutral result, false or an empty list, so callers never see a throw.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories.Delivers
{
    public class WebServiceRepositoryDelivers : IRepositoryDelivers
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();

        public async Task<bool> AddOrUpdate(DeliverViewModel model, string token)
        {
            try
            {
                // PUT to the delivery's own id, e.g. id 12 targets Delivers/12.
                string uri = $"Delivers/{model.Id}";
                return await _client.PutAsync(uri, model, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<IEnumerable<NextDeliverViewModel>> Get(string token)
        {
            try
            {
                string uri = "Delivers";
                // The cast throws if the result is not that sequence type, and the catch then
                // yields an empty list.
                return (IEnumerable<NextDeliverViewModel>)await _client.GetAllAsync(uri, typeof(NextDeliverViewModel), token);
            }
            catch (Exception)
            {
                return new List<NextDeliverViewModel>();
            }
        }

        public async Task<bool> AddDeliverDirectOffer(DeliverDirectOfferViewModel model, string token)
        {
            try
            {
                string uri = $"Delivers/DeliverDirectOffer";
                return await _client.PostAsync(uri, model, token);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
