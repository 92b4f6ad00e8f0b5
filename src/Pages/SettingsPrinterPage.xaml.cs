using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Repositories;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages {
    public partial class SettingsPrinterPage : ContentPage {
        private readonly UnitOfWork _unit = new UnitOfWork();

        public SettingsPrinterPage() {
            InitializeComponent();

            // Set binding context
            BindingContext = this;
        }


        private IBluetoothDevicesService BluetoothDevicesService {
            get { return DependencyService.Get<IBluetoothDevicesService>(); }
        }

        private async Task UpdateItemsAsync() {
            IsBusy = true;

            // Scanning runs off the UI thread so the page stays responsive while devices are
            // found; the bound properties are set back on the UI thread. A failed scan (Bluetooth
            // off) lists no devices.
            try {
                var devices = await Task.Run(() => BluetoothDevicesService.ScanDevices());

                // Remove references
                Items = devices.Select(x => new BluetoothDevice {
                    Address = x.Address,
                    Name = x.Name
                }).ToList();
            }
            catch (Exception) {
                Items = new List<BluetoothDevice>();
            }

            IsBusy = false;
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Rescans each time the page appears; the task is not awaited, so the page shows
            // before the scan finishes.
            UpdateItemsAsync();
        }

        // ItemsProperty
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof (List<BluetoothDevice>), typeof (SettingsPrinterPage));

        // Collection and binding reference to ItemsProperty
        public List<BluetoothDevice> Items {
            get { return (List<BluetoothDevice>) GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e) {
            var lv = sender as ListView;
            if (lv == null) {
                return;
            }

            // The item is read before SelectedItem is cleared below, because clearing it makes
            // this null.
            var item = lv.SelectedItem as BluetoothDevice;
            if (item == null) {
                return;
            }

            // Deselect listview
            lv.SelectedItem = null;

            // Store selected printer
            _unit.Configs.StoreBluetoothPrinter(item);

            // The printer is stored before popping, so SettingsPage's OnAppearing reads the new
            // choice.
            await Navigation.PopAsync();
        }

        private async void ButtonRefresh_Clicked(object sender, EventArgs e) {
            await UpdateItemsAsync();
        }
    }
}
