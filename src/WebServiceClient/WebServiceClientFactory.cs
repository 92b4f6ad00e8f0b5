/*
 * Gives each caller a new WebServiceClient; all of them share one HttpClient.
 */
namespace EvnoTor.Routes.Mobile.WebServiceClient
{
    public static class WebServiceClientFactory
    {
        public static IWebServiceClient GetWebServiceClient() => new WebServiceClient();
    }
}
