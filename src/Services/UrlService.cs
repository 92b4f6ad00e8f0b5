using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(UrlService))]
namespace EvnoTor.Routes.Mobile.Services
{
    /// <summary>
    /// Asks the shortener at the configured ShortenerUrl: GET shorten?url=… answers the short
    /// address as plain text.
    /// </summary>
    public class UrlService : IUrlService
    {
        private static readonly HttpClient Http = new HttpClient();

        public async Task<string> UrlShortenerAsync(string url)
        {
            var shortener = new Uri(DependencyService.Get<IConfigurationService>().ShortenerUrl);
            var response = await Http.GetAsync(new Uri(shortener, "shorten?url=" + Uri.EscapeDataString(url)));
            response.EnsureSuccessStatusCode();
            return (await response.Content.ReadAsStringAsync()).Trim();
        }
    }
}
