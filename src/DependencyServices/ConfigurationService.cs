/*
 * Loads the company settings once, from a JSON resource embedded in the assembly. The constructor
 * copies each matching JSON key onto a settable property. The class is registered with
 * DependencyService, so DependencyService.Get hands out this implementation wherever the settings
 * are read.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EvnoTor.Routes.Mobile.DependencyServices;
using Newtonsoft.Json;
using Xamarin.Forms;

[assembly: Dependency(typeof(ConfigurationService))]
namespace EvnoTor.Routes.Mobile.DependencyServices
{
    /// <summary>
    /// Reads the company's settings from the embedded Configuration.json.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        public ConfigurationService()
        {
            var assembly = typeof(ConfigurationService).GetTypeInfo().Assembly;
            // If no resource has this exact name, the stream is null and constructing the reader
            // throws, so the service cannot be created at all.
            using (var reader = new StreamReader(assembly.GetManifestResourceStream("EvnoTor.Routes.Mobile.Configuration.json")))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
        }

        /// <summary>
        /// Not settable, so the JSON cannot set it; the value always comes from the assembly's own
        /// version number.
        /// </summary>
        public string ApplicationVersion => typeof(ConfigurationService).GetTypeInfo().Assembly.GetName().Version.ToString();

        public string CompanyName { get; set; }

        public string CompanyNIF { get; set; }

        public string PrinterSignature { get; set; }

        /// <summary>
        /// Starts as an empty list, so a file without a Contacts key still gives a list that can be
        /// looped over.
        /// </summary>
        public List<ConfigurationContact> Contacts { get; set; } = new List<ConfigurationContact>();

        public string ServiceUrl { get; set; }

        public string DirectionsUrl { get; set; }

        public string ShortenerUrl { get; set; }
    }
}
