/*
 * Posts procedures to the web service and reads a client's previous ones; both methods turn any
 * exception into false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories.Procedures
{
    public class WebServiceRepositoryProcedures : IRepositoryProcedures
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();

        public async Task<bool> AddOrUpdate(ProcedureViewModel model, string token)
        {
            try
            {
                string uri = "Procedures";
                return await _client.PostAsync(uri, model, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<IEnumerable<ProcedureDetailsViewModel>> GetLast(int clientId, string token)
        {
            try
            {
                // The count of previous procedures is fixed at 5 in the path, e.g. client 7 gives
                // Procedures/Previous/7/5.
                string uri = $"Procedures/Previous/{clientId}/5";
                // The cast throws if the result is another type, which the catch turns into an
                // empty list.
                return (IEnumerable<ProcedureDetailsViewModel>)await _client.GetAllAsync(uri, typeof(ProcedureDetailsViewModel), token);
            }
            catch (Exception)
            {
                return new List<ProcedureDetailsViewModel>();
            }
        }
    }
}
