/*
 * Holds one company contact (name, address, phone and email) as read from the configuration file.
 */
namespace EvnoTor.Routes.Mobile.DependencyServices
{
    public class ConfigurationContact
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }
    }
}
