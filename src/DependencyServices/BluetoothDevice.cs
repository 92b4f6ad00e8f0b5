namespace EvnoTor.Routes.Mobile.DependencyServices
{
    /// <summary>
    /// A Bluetooth device; also the table that keeps the chosen printer.
    /// </summary>
    public class BluetoothDevice
    {
        public string Address { get; set; }

        public string Name { get; set; }
    }
}
