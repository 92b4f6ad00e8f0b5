/*
 * Fetches a limit value from the service with the session token, and reads or saves the chosen
 * Bluetooth printer.
 */
namespace EvnoTor.Routes.Mobile.Repositories.Configs
{
    using System.Threading.Tasks;

    using EvnoTor.Routes.Mobile.DependencyServices;

    public interface IRepositoryConfigs
    {
        Task<double> GetLimitPlafon(string token);

        BluetoothDevice GetBluetoothPrinter();

        void StoreBluetoothPrinter(BluetoothDevice device);
    }
}
