/*
 * Web service client contract: a login call plus generic HTTP-style operations, each taking a uri
 * and an optional token that defaults to an empty string.
 */
namespace EvnoTor.Routes.Mobile.WebServiceClient
{
    using System.Collections;
    using System.Net.Http;
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.WebServiceClient.Models;

    public interface IWebServiceClient
    {
        Task<LoginUser> LoginAsync(LoginUser user);

        Task<bool> PostAsync(string uri, object data, string token = "");

        /// <summary>
        /// The result is a non-generic IEnumerable, so the Type argument is the only place the
        /// expected element type is named.
        /// </summary>
        Task<IEnumerable> GetAllAsync(string uri, System.Type type, string token = "");

        Task<object> GetAsync(string uri, System.Type type, string token = "");

        Task<bool> PutAsync(string uri, object data, string token = "");

        Task<bool> DeleteAsync(string uri, string token = "");

        Task<bool> CheckAsync(string uri, object data, string token = "");

        Task<string> PostImageAsync(string uri, System.IO.Stream image, string fileName, string token = "");

        /// <summary>
        /// Returns the whole HttpResponseMessage rather than a bool, so callers can read its status
        /// and content.
        /// </summary>
        Task<HttpResponseMessage> PostAndReturnMessageAsync(string uri, object data, string token = "");
    }
}
