/*
 * User session contract covering login with or without credentials, logout, Store, and reads of
 * the session's token, name and id.
 */
namespace EvnoTor.Routes.Mobile.Repositories.User
{
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.ViewModels.App;
    using EvnoTor.Routes.Mobile.WebServiceClient.Models;

    public interface IRepositoryUser
    {
        Task<bool> LoginAsync();

        Task<bool> LoginAsync(string username, string password);

        Task Logout();

        void Store();

        string GetToken();

        string GetName();

        string GetId();
    }
}
