/*
 * Sends a client's latitude and longitude to the service under the session token; the bool reports
 * the outcome.
 */
namespace EvnoTor.Routes.Mobile.Repositories.Clients
{
    using System.Threading.Tasks;

    public interface IRepositoryClients
    {
        Task<bool> GeoReference(int id, double latitude, double longitude, string token);
    }
}
