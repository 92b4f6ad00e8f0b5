// Stand-in for the phone's Bluetooth (the platform's IBluetoothDevicesService): the devices a scan
// finds come from ROUTES_PRINTERS ("Name=Address;Name2=Address2"); writing to one appends the text's
// bytes (one byte a character, as ESC/POS is sent) to "<Address>.escpos" in ROUTES_PRINTER_DIR
// (default: the current folder). Writing to an address no scan finds throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;

namespace EvnoTor.Routes.Stubs.Phone
{
    public sealed class BluetoothPrinters : IBluetoothDevicesService
    {
        public List<BluetoothDevice> ScanDevices() =>
            (Environment.GetEnvironmentVariable("ROUTES_PRINTERS") ?? "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(entry =>
                {
                    var at = entry.LastIndexOf('=');
                    return at < 0
                        ? new BluetoothDevice { Name = entry, Address = entry }
                        : new BluetoothDevice { Name = entry.Substring(0, at).Trim(), Address = entry.Substring(at + 1).Trim() };
                })
                .ToList();

        /// <summary>The file a device's output goes to.</summary>
        public static string OutputPath(string address)
        {
            var folder = Environment.GetEnvironmentVariable("ROUTES_PRINTER_DIR");
            return Path.Combine(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder, address + ".escpos");
        }

        public Task WriteAsync(string address, string uuid, string text)
        {
            try
            {
                if (!ScanDevices().Any(d => d.Address == address))
                    throw new IOException($"No Bluetooth device at address '{address}'.");
                using (var file = new FileStream(OutputPath(address), FileMode.Append, FileAccess.Write))
                {
                    var bytes = Encoding.Latin1.GetBytes(text ?? "");
                    file.Write(bytes, 0, bytes.Length);
                }
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
