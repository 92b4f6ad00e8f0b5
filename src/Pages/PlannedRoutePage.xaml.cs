/*
 * Shows the clients of one day's planned route. The route is loaded each time the page appears and
 * stored on the shared Data instance, so the map, close, optimize and search handlers all read the
 * same route. Loading colors each client by its pickings, procedures and pending deliveries, and
 * the search box then filters the list. Tapping a client opens its picking page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.ViewModels;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class PlannedRoutePage : ContentPage
    {
        private readonly UnitOfWork _unit = new UnitOfWork();

        private readonly PlannedRouteDate _date;
        private readonly Data _data;

        public PlannedRoutePage(PlannedRouteDate date)
        {
            _data = Data.GetInstance();
            _date = date;

            InitializeComponent();

            // Only the three listed dates set a title, and any other value leaves Title unchanged.
            switch (_date)
            {
                case PlannedRouteDate.Today:
                    Title = Mobile.Resources.Language.Course + " [" + Mobile.Resources.Language.Today + "]";
                    break;
                case PlannedRouteDate.Yesterday:
                    Title = Mobile.Resources.Language.Course + " [" + Mobile.Resources.Language.Yesterday + "]";
                    break;
                case PlannedRouteDate.Tomorrow:
                    Title = Mobile.Resources.Language.Course + " [" + Mobile.Resources.Language.Tomorrow + "]";
                    break;
            }

            BtnClose.Style = Application.Current.Resources["RoutesThemeWarningButtonStyle"] as Style;

            LstClients.ItemTapped += LstClients_ItemTapped;
            TxtSearch.TextChanged += TxtSearch_TextChanged;
            BtnMap.Clicked += BtnMap_Clicked;
            BtnClose.Clicked += BtnClose_Clicked;
            BtnOptimalRoute.Clicked += BtnOptimalRoute_Clicked;
        }

        #region Private voids

        private async void BtnMap_Clicked(object sender, EventArgs e)
        {
            var points = new List<MapPointViewModel>();

            // Uses the full client list, not the search-filtered one.
            foreach (var client in _data.PlannedRoute.Clients)
            {
                points.Add(new MapPointViewModel()
                {
                    Label = client.Name,
                    Latitude = client.Latitude,
                    Longitude = client.Longitude
                });
            }

            await Navigation.PushAsync(new MapPage(points));
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClosePlannedRoutePage(_data.PlannedRoute.Id));
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetItems();
        }

        private async void LstClients_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            await Navigation.PushAsync(new PickingPage((ClientViewModel)e.Item));
        }

        private void SetItems()
        {
            // A null search text shows every client. Otherwise the match is a case-insensitive
            // substring test on Nif, ProducerLocalCode or Name that skips null fields, so an empty
            // text matches any client with at least one non-null field.
            LstClients.ItemsSource = TxtSearch.Text != null ? _data.PlannedRoute.Clients.Where(c =>
                (c.Nif != null && c.Nif.ToUpper().Contains(TxtSearch.Text.ToUpper())) ||
                (c.ProducerLocalCode != null && c.ProducerLocalCode.ToUpper().Contains(TxtSearch.Text.ToUpper())) ||
                (c.Name != null && c.Name.ToUpper().Contains(TxtSearch.Text.ToUpper()))) : _data.PlannedRoute.Clients;
        }

        private async void FillWithData(PlannedRouteDate date)
        {
            LtLoading.IsVisible = true;

            // Replaces the shared route, so every handler reading _data.PlannedRoute sees the
            // result of the latest load.
            _data.PlannedRoute = await _unit.PlannedRoutes.Get(date, _unit.User.GetToken());

            var today = $"{DateTime.Now.Year:0000}-{DateTime.Now.Month:00}-{DateTime.Now.Day:00}";
            var yesterday = $"{DateTime.Now.AddDays(-1).Year:0000}-{DateTime.Now.AddDays(-1).Month:00}-{DateTime.Now.AddDays(-1).Day:00}";

            foreach (var client in _data.PlannedRoute.Clients)
            {
                // Each later rule overwrites the earlier color, so orange (undelivered delivery)
                // beats blue (procedure), which beats green (picking), which beats white.
                client.Color = _data.PlannedRoute.Pickings.Count(p => p.ClientId == client.Id) > 0 ? "#66cc99" : "#ffffff";

                // The last p.Date == today term matches any procedure dated today, whatever the
                // chosen day. For Yesterday, a procedure dated yesterday or today turns the client
                // blue, and for Tomorrow only today's procedures count.
                if (_data.PlannedRoute.Procedures.Count(p => p.ClientId == client.Id && (date == PlannedRouteDate.Today && p.Date == today || date == PlannedRouteDate.Yesterday && p.Date == yesterday || p.Date == today)) > 0)
                {
                    client.Color = "#99CCFF";
                }

                if (_data.PlannedRoute.Delivers.Count(p => p.ClientId == client.Id && !p.IsDelivered) > 0)
                {
                    client.Color = "#ffa64d";
                }
            }

            // Rebinding after coloring applies the current search filter to the reloaded clients.
            SetItems();

            LtLoading.IsVisible = false;
        }

        private void BtnOptimalRoute_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OptimizePlannedRoutePage(_data.PlannedRoute));
        }

        #endregion

        protected override void OnAppearing()
        {
            // Runs on every appearance, so coming back from another page reloads and recolors the
            // route.
            FillWithData(_date);
        }
    }
}
