using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvnoTor.Routes.Mobile.DependencyServices
{
    /// <summary>
    /// The phone's Bluetooth: the devices a scan finds and a write of text to one of them.
    /// </summary>
    public interface IBluetoothDevicesService
    {
        List<BluetoothDevice> ScanDevices();

        Task WriteAsync(string address, string uuid, string text);
    }
}
