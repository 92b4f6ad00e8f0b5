/*
 * Read-only view of the app's settings. Callers get it through DependencyService;
 * ConfigurationService fills it from the embedded JSON.
 */
using System.Collections.Generic;

namespace EvnoTor.Routes.Mobile.DependencyServices
{
    public interface IConfigurationService
    {
        string ApplicationVersion { get; }

        string CompanyName { get; }

        string CompanyNIF { get; }

        string PrinterSignature { get; }

        List<ConfigurationContact> Contacts { get; }

        string ServiceUrl { get; }

        string DirectionsUrl { get; }

        string ShortenerUrl { get; }
    }
}
