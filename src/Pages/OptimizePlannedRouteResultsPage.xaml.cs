/*
 * Shows the legs of an optimized route between a named start and end point, as a Xamarin.Forms
 * page. The constructor stores the endpoints and the leg list in bindable properties and makes the
 * page its own binding context, so the XAML binds directly to them. The map button passes the same
 * five values to a map page pushed onto the navigation stack, and tapping a list row clears its
 * selection.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using EvnoTor.Routes.Mobile.ViewModels.App;

using Xamarin.Forms.Xaml;
using Geolocation;
namespace EvnoTor.Routes.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptimizePlannedRouteResultsPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent runs first so the XAML elements exist, and BindingContext is
        /// assigned last, so bindings first resolve against all five values already set.
        /// </summary>
        public OptimizePlannedRouteResultsPage(string startName, Coordinate startLocation, string endName, Coordinate endLocation, List<OptimizeRouteViewModel.OptimizeRouteLegViewModel> result)
        {
            InitializeComponent();
            StartName = startName;
            StartLocation = startLocation;
            EndName = endName;
            EndLocation = endLocation;
            Results = result;
            BindingContext = this;
        }
        /// <summary>
        /// Each property uses the expression-based Create overload, where the lambda names the CLR
        /// property the binding tracks; the names default to an empty string and the locations to a
        /// default Coordinate.
        /// </summary>
        public static readonly BindableProperty StartNameProperty =
        BindableProperty.Create<OptimizePlannedRouteResultsPage, string>(p => p.StartName, string.Empty);

        public string StartName
        {
            get
            {
                return (string)GetValue(StartNameProperty);
            }
            set
            {
                SetValue(StartNameProperty, value);
            }
        }
        public static readonly BindableProperty StartLocationProperty =
        BindableProperty.Create<OptimizePlannedRouteResultsPage, Coordinate>(p => p.StartLocation, default(Coordinate));

        public Coordinate StartLocation
        {
            get
            {
                return (Coordinate)GetValue(StartLocationProperty);
            }
            set
            {
                SetValue(StartLocationProperty, value);
            }
        }
        public static readonly BindableProperty EndNameProperty =
        BindableProperty.Create<OptimizePlannedRouteResultsPage, string>(p => p.EndName, string.Empty);

        public string EndName
        {
            get
            {
                return (string)GetValue(EndNameProperty);
            }
            set
            {
                SetValue(EndNameProperty, value);
            }
        }
        public static readonly BindableProperty EndLocationProperty =
        BindableProperty.Create<OptimizePlannedRouteResultsPage, Coordinate>(p => p.EndLocation, default(Coordinate));

        public Coordinate EndLocation
        {
            get
            {
                return (Coordinate)GetValue(EndLocationProperty);
            }
            set
            {
                SetValue(EndLocationProperty, value);
            }
        }
        /// <summary>
        /// Results defaults to null, so it stays null if only the default is used.
        /// </summary>
        public static readonly BindableProperty ResultsProperty =
        BindableProperty.Create<OptimizePlannedRouteResultsPage, List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>>(p => p.Results, default(List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>));

        public List<OptimizeRouteViewModel.OptimizeRouteLegViewModel> Results
        {
            get
            {
                return (List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>)GetValue(ResultsProperty);
            }
            set
            {
                SetValue(ResultsProperty, value);
            }
        }


        /// <summary>
        /// The map page receives the current property values rather than the constructor arguments,
        /// so any later assignment to these properties is carried over.
        /// </summary>
        private async void MapButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OptimizePlannedRouteMapPage(StartName, StartLocation, EndName, EndLocation, Results));
        }
        /// <summary>
        /// Setting SelectedItem back to null keeps a tapped row from staying selected.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event
            ((ListView)sender).SelectedItem = null;
        }
    }
}
