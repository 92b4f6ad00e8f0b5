/*
 * Lists upcoming deliveries for the logged-in user. Each time the page appears they are fetched
 * again through the repository with the user's token, and a loading layout is shown during the
 * fetch.
 */
using System.Linq;
using EvnoTor.Routes.Mobile.Repositories;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class NextDeliversPage : ContentPage
    {
        private readonly UnitOfWork _unit = new UnitOfWork();

        public NextDeliversPage()
        {
            InitializeComponent();

            LstClients.ItemTapped += LstClients_ItemTapped;
        }

        private void LstClients_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Rows are display only, so a tap just clears the selection.
            LstClients.SelectedItem = null;
        }

        private async void FillNextDelivers()
        {
            LtLoading.IsVisible = true;

            var nextDelivers = await _unit.Delivers.Get(_unit.User.GetToken());

            // Rows are sorted ascending by NextPlannedRoute and materialised with ToList before
            // binding.
            LstClients.ItemsSource = nextDelivers.OrderBy(nd => nd.NextPlannedRoute).ToList();

            LtLoading.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            FillNextDelivers();
        }
    }
}
