/*
 * Lets the user choose which clients of a planned route to include, plus a start and an end
 * location, then asks the routes service to optimize the legs and opens a results page. Each time
 * the page appears, InitializeFieldsAsync builds the client rows and one shared list of candidate
 * locations: the device position if it can be read, then every client that has coordinates.
 * OptimizeButton_Clicked checks that a start, an end and at least one client are chosen, sends
 * only the selected clients to OptimizeLegsAsync, and passes the outcome on. IsBusy is shared
 * state: it is set during both setup and optimization, and the button handler does nothing while
 * it is set.
 */
using Geolocation;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTor.Routes.Mobile.Helpers;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.Services;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvnoTor.Routes.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptimizePlannedRoutePage : ContentPage
    {
        /// <summary>
        /// Wraps a route client for the selection list. IsSelectable is false for clients without
        /// coordinates, so they can be shown but not chosen.
        /// </summary>
        public class SelectableClientViewModel : ObservableObject
        {
            bool isSelected;
            public bool IsSelected
            {
                get { return isSelected; }
                set { SetProperty(ref isSelected, value, "IsSelected"); }
            }

            bool isSelectable;
            public bool IsSelectable
            {
                get { return isSelectable; }
                set { SetProperty(ref isSelectable, value, "IsSelectable"); }
            }

            ClientViewModel client;
            public ClientViewModel Client
            {
                get { return client; }
                set { SetProperty(ref client, value, "Client"); }
            }
        }

        /// <summary>
        /// A named coordinate offered as a start or end choice. It is either the device's current
        /// position or a client's location.
        /// </summary>
        public class SelectableLocation : ObservableObject
        {
            public SelectableLocation(string name, Coordinate coordinate)
            {
                this.Name = name;
                this.Coordinate = coordinate;
            }

            string name;
            public string Name
            {
                get { return name; }
                set { SetProperty(ref name, value, "Name"); }
            }

            Coordinate coordinate;
            public Coordinate Coordinate
            {
                get { return coordinate; }
                set { SetProperty(ref coordinate, value, "Coordinate"); }
            }
        }

        /// <summary>
        /// Supplied by the caller. Its Clients fill both the client rows and the location choices,
        /// and its Pickings decide which clients start out selected.
        /// </summary>
        private PlannedRouteViewModel _route;
        private readonly UnitOfWork _unit = new UnitOfWork();

        public OptimizePlannedRoutePage(PlannedRouteViewModel route)
        {
            _route = route;
            InitializeComponent();
            // Binding to the page itself lets the XAML use the bindable properties declared below.
            BindingContext = this;
        }

        /// <summary>
        /// Resolved from DependencyService again on every access rather than stored.
        /// </summary>
        public IRoutesService RoutesService => DependencyService.Get<IRoutesService>();

        /// <summary>
        /// A null value also tells InitializeFieldsAsync that the page has not been set up yet.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create("Items", typeof(List<SelectableClientViewModel>), typeof(OptimizePlannedRoutePage), null, BindingMode.OneWay);

        public List<SelectableClientViewModel> Items
        {
            get { return (List<SelectableClientViewModel>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static readonly BindableProperty SelectableStartLocationProperty = BindableProperty.Create("SelectableStartLocation", typeof(List<SelectableLocation>), typeof(OptimizePlannedRoutePage), null, BindingMode.OneWay);

        public List<SelectableLocation> SelectableStartLocation
        {
            get { return (List<SelectableLocation>)GetValue(SelectableStartLocationProperty); }
            set { SetValue(SelectableStartLocationProperty, value); }
        }

        public static readonly BindableProperty SelectedStartLocationProperty = BindableProperty.Create("SelectedStartLocation", typeof(SelectableLocation), typeof(OptimizePlannedRoutePage), null, BindingMode.OneWay);

        public SelectableLocation SelectedStartLocation
        {
            get { return (SelectableLocation)GetValue(SelectedStartLocationProperty); }
            set { SetValue(SelectedStartLocationProperty, value); }
        }

        public static readonly BindableProperty SelectableEndLocationProperty = BindableProperty.Create("SelectableEndLocation", typeof(List<SelectableLocation>), typeof(OptimizePlannedRoutePage), null, BindingMode.OneWay);

        public List<SelectableLocation> SelectableEndLocation
        {
            get { return (List<SelectableLocation>)GetValue(SelectableEndLocationProperty); }
            set { SetValue(SelectableEndLocationProperty, value); }
        }

        public static readonly BindableProperty SelectedEndLocationProperty = BindableProperty.Create("SelectedEndLocation", typeof(SelectableLocation), typeof(OptimizePlannedRoutePage), null, BindingMode.OneWay);

        public SelectableLocation SelectedEndLocation
        {
            get { return (SelectableLocation)GetValue(SelectedEndLocationProperty); }
            set { SetValue(SelectedEndLocationProperty, value); }
        }

        /// <summary>
        /// Items is assigned before the first await. A second OnAppearing that arrives while the
        /// position request is pending therefore returns at the guard instead of building
        /// everything again.
        /// </summary>
        public async void InitializeFieldsAsync()
        {
            if (Items != null)
                return;

            IsBusy = true;

            // Example: a client with latitude 0 is neither selectable nor selected. A client with
            // coordinates and a picking whose ClientId matches it is selectable but starts
            // unselected. A client with coordinates and no such picking starts selected.
            Items = _route.Clients.Select(x => new SelectableClientViewModel
            {
                Client = x,
                IsSelectable = x.Latitude != 0 && x.Longitude != 0,
                IsSelected = x.Latitude != 0 && x.Longitude != 0 && !_route.Pickings.Any(p => p.ClientId == x.Id)
            }).ToList();

            SelectableLocation currentLocation = null;

            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 1000;
            if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
            {
                try
                {
                    // Waits at most 5000 milliseconds for a position fix.
                    var position = await locator.GetPositionAsync(5000);

                    currentLocation = new SelectableLocation(Language.CurrentLocation, new Coordinate { Latitude = position.Latitude, Longitude = position.Longitude });
                }
                catch (Exception)
                {
                    await DisplayAlert(Language.Error, Language.UnableDetectYourCurrentLocation, Language.Ok);
                }
            }
            else
                await DisplayAlert(Language.Error, Language.PleaseEnableGPS, Language.Ok);

            // When the current location is found it comes first, followed by the clients with
            // coordinates sorted by name.
            var locations = new List<SelectableLocation>();

            if (currentLocation != null)
                locations.Add(currentLocation);

            locations.AddRange(_route.Clients.Where(x => x.Latitude != 0 && x.Longitude != 0).Select(x => new SelectableLocation(x.Name, new Coordinate { Latitude = x.Latitude, Longitude = x.Longitude })).OrderBy(x => x.Name));

            // Both pickers get the same list instance, so they always offer identical choices.
            SelectableStartLocation = locations;
            SelectableEndLocation = locations;

            IsBusy = false;
        }

        protected override void OnAppearing()
        {
            // Not awaited, because InitializeFieldsAsync is async void. OnAppearing returns before
            // the position lookup finishes.
            InitializeFieldsAsync();
        }

        /// <summary>
        /// The checks run in this order: busy, start, end, clients. Only the first failing check
        /// shows an alert.
        /// </summary>
        private async void OptimizeButton_Clicked(object sender, EventArgs e)
        {
            if (IsBusy)
                return;

            if (SelectedStartLocation == null)
            {
                await DisplayAlert(Language.StartLocation, string.Format(Language.FieldXMandatory, Language.StartLocation), Language.Ok);
                return;
            }

            if (SelectedEndLocation == null)
            {
                await DisplayAlert(Language.EndLocation, string.Format(Language.FieldXMandatory, Language.EndLocation), Language.Ok);
                return;
            }

            if (!Items.Any(x => x.IsSelected))
            {
                await DisplayAlert(Language.Clients, Language.YouMustSelectOneClient, Language.Ok);
                return;
            }

            // Setting IsBusy here makes further taps return at the first check until the service
            // call completes.
            IsBusy = true;

            var results = await RoutesService.OptimizeLegsAsync(SelectedStartLocation.Coordinate, SelectedEndLocation.Coordinate, Items.Where(x => x.IsSelected).Select(x => x.Client).ToList());

            IsBusy = false;

            // Names and coordinates are passed separately so the results page can label the
            // endpoints next to the optimized legs.
            await Navigation.PushAsync(new OptimizePlannedRouteResultsPage(SelectedStartLocation.Name, SelectedStartLocation.Coordinate, SelectedEndLocation.Name, SelectedEndLocation.Coordinate, results));
        }

        /// <summary>
        /// Clears the list's own selection after each tap so no row stays highlighted. Which
        /// clients are chosen is tracked through IsSelected instead.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;

            ((ListView)sender).SelectedItem = null;
        }

    }
}
