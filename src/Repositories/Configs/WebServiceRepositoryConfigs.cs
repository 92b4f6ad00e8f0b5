/*
 * Combines a remote setting read from the web service with a Bluetooth printer choice kept in the
 * device's local SQLite database. The printer table holds at most one row, which every store
 * replaces.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.WebServiceClient;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Repositories.Configs
{
    public class WebServiceRepositoryConfigs : IRepositoryConfigs
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();
        private readonly ISQLiteService _sqlLiteService = DependencyService.Get<ISQLiteService>();

        public async Task<double> GetLimitPlafon(string token)
        {
            try
            {
                string uri = "Configs/LimitPlafon";
                return (double)await _client.GetAsync(uri, typeof(double), token);
            }
            catch (Exception)
            {
                // Callers test for -1 to detect any failure of this read.
                return -1;
            }
        }

        public BluetoothDevice GetBluetoothPrinter()
        {
            try
            {
                // Returns the single stored printer; an empty table or any exception gives null.
                return _sqlLiteService.GetConnection().Table<BluetoothDevice>().FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void StoreBluetoothPrinter(BluetoothDevice device)
        {
            try
            {
                var connection = _sqlLiteService.GetConnection();
                // Creating the table first lets the first store succeed, and DeleteAll before
                // Insert keeps only the newest device; errors are swallowed, so the caller is not
                // told of a failed store.
                connection.CreateTable<BluetoothDevice>();
                connection.DeleteAll<BluetoothDevice>();
                connection.Insert(device);

            }
            catch (Exception)
            {
            }
        }
    }
}
