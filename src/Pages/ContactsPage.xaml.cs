/*
 * Shows the configuration service's contacts in a page that is its own binding context. The
 * constructor copies the contacts into the bindable Items property, and tapping a list item clears
 * the selection.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using EvnoTor.Routes.Mobile.DependencyServices;
namespace EvnoTor.Routes.Mobile.Pages {
    public partial class ContactsPage : ContentPage {
        #region Constructors
        public ContactsPage() {
            InitializeComponent();
            BindingContext = this;
            // Set after BindingContext, so the change goes through SetValue and bindings on Items
            // are notified.
            Items = ConfigurationService.Contacts;
        }
        #endregion
        #region Properties
        public IConfigurationService ConfigurationService {
            get {
                // Each read asks DependencyService again rather than caching the result.
                return DependencyService.Get<IConfigurationService>();
            }
        }
        public List<ConfigurationContact> Items {
            get { return (List<ConfigurationContact>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        #endregion
        #region FrontEnd actions
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e) {
            // A tap with no item leaves the selection as it is.
            if (e.Item == null)
                return;
            // Manually deselect item
            ((ListView)sender).SelectedItem = null;
        }
        #endregion
        /// <summary>
        /// The default list is created once, so every page that never sets Items shares that
        /// instance.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create("Items", typeof(List<ConfigurationContact>), typeof(ContactsPage), new List<ConfigurationContact>(),
                BindingMode.OneWay
                );
    }
}
