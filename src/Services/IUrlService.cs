/*
 * URL shortening contract: takes a URL and asynchronously returns a string.
 */
namespace EvnoTor.Routes.Mobile.Services
{
    using System.Threading.Tasks;

    public interface IUrlService
    {
        Task<string> UrlShortenerAsync(string url);
    }
}
