/*
 * Sends a client's geographic coordinates to the web service as a PUT to Clients/GeoReference/{id}
 * with the caller's token, and reports the outcome as a boolean.
 */
using System;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories.Clients
{
    public class WebServiceRepositoryClients : IRepositoryClients
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();

        public async Task<bool> GeoReference(int id, double latitude, double longitude, string token)
        {
            try
            {
                string uri = $"Clients/GeoReference/{id}";
                return await _client.PutAsync(uri, new Geolocation.Coordinate { Latitude = latitude, Longitude = longitude }, token);
            }
            catch (Exception)
            {
                // Any exception, including a network failure, becomes false, just like a refused
                // request.
                return false;
            }
        }
    }
}
