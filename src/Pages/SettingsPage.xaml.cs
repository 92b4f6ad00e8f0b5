/*
 * Settings screen that is its own binding context and rebuilds its list of settings rows every
 * time it appears. Each row pairs a title and current value with an action run when the row is
 * tapped. The printer row shows the stored Bluetooth printer's name, or a fallback text when none
 * is stored, and opens the printer selection page.
 */
using System;
using System.Collections.Generic;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages {
    public partial class SettingsPage : ContentPage {
        private readonly UnitOfWork _unit = new UnitOfWork();

        public SettingsPage() {
            InitializeComponent();

            // Set binding context
            BindingContext = this;
        }


        /// <summary>
        /// Assigns a new list instead of changing the old one, so SetValue sees a different value
        /// and the bound list refreshes.
        /// </summary>
        private void UpdateItems() {
            Items = new List<SettingsViewModel> {
                new SettingsViewModel {
                    Title = Language.Printer,
                    Text = _unit.Configs.GetBluetoothPrinter()?.Name ?? Language.NoPrinter,
                    Action = async () => {
                        await Navigation.PushAsync(new SettingsPrinterPage());
                    }
                },

            };
        }

        /// <summary>
        /// Runs on first display and again after returning from the printer page, so the row shows
        /// the printer chosen there.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            UpdateItems();
        }

        // ItemsProperty
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof (List<SettingsViewModel>), typeof (SettingsPage));

        // Collection and binding reference to ItemsProperty
        public List<SettingsViewModel> Items {
            get { return (List<SettingsViewModel>) GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e) {
            var lv = sender as ListView;
            if (lv == null) {
                return;
            }

            // Ignores taps with no selection or a non-settings item; otherwise the selection is
            // cleared so the same row can be tapped again.
            var item = lv.SelectedItem as SettingsViewModel;
            if (item == null) {
                return;
            }

            // Deselect list view
            lv.SelectedItem = null;

            // Execute action
            item.Action.Invoke();
        }
    }
}
