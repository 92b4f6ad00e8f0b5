/*
 * Sends pickings to the web service and reads back a client's recent ones. The plain methods
 * swallow errors into false or an empty list. AddOrUpdateWithTransportDocumentAsync throws
 * instead, carrying the server's message when a picking with a transport document is refused.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.Helpers;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories.Pickings
{
    public class WebServiceRepositoryPickings : IRepositoryPickings
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();
        /// <summary>
        /// Fixed count placed in the URI, e.g. client 42 gives Clients/LastPickings/42/6.
        /// </summary>
        private const int lastPickingsNumber = 6;

        public async Task<bool> AddOrUpdate(PickingViewModel model, string token)
        {
            try
            {
                string uri = "Pickings";
                return await _client.PostAsync(uri, model, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<IEnumerable<PickingViewModel>> GetLast(int clientId, string token)
        {
            try
            {
                string uri = $"Clients/LastPickings/{clientId}/{lastPickingsNumber}";
                // Because of as, a result of another type yields null rather than an exception.
                return await _client.GetAllAsync(uri, typeof(PickingViewModel), token) as IEnumerable<PickingViewModel>;
            }
            catch (Exception)
            {
                return new List<PickingViewModel>();
            }
        }

        public async Task AddOrUpdateWithTransportDocumentAsync(PickingViewModel model, WaybillEmissionType waybillEmissionType, string token)
        {
            string uri;

            // Each supported emission type maps to a query value; any other value throws before a
            // request is made.
            switch (waybillEmissionType)
            {
                case WaybillEmissionType.Manual:
                    uri = "Pickings?waybillEmissionType=Manual";
                    break;
                case WaybillEmissionType.ApaId_EGAR1:
                    uri = "Pickings?waybillEmissionType=ApaId_EGAR1";
                    break;
                case WaybillEmissionType.PickingPoint_EGAR2:
                    uri = "Pickings?waybillEmissionType=PickingPoint_EGAR2";
                    break;
                default:
                    throw new InvalidOperationException();
            }

            System.Net.Http.HttpResponseMessage responseMessage = await _client.PostAndReturnMessageAsync(uri, model, token);

            // Any 2xx status completes without a result.
            if(responseMessage.IsSuccessStatusCode)
            {
                return;
            }

            if(responseMessage.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                // For 400 Bad Request the body is read as JSON, and its Message property is
                // rethrown as a ServiceException.
                dynamic s = JsonConvert.DeserializeObject(await responseMessage.Content.ReadAsStringAsync());
                throw new ServiceException((string)s.Message);
            }

            // Any other failure status gives a generic exception.
            throw new Exception("Unknown service error"); 
        }
    }
}
