/*
 * Shows an optimized route on a map. The constructor stores the start point, the end point and the
 * ordered route legs in bindable properties. It then makes the page its own binding context and
 * draws the map once. DrawRouteMap rebuilds the route line and the pins from scratch in visiting
 * order: start point, each leg's end client, then the end point.
 */
using System.Collections.Generic;
using Geolocation;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using EvnoTor.Routes.Mobile.Repositories;
using System;
using EvnoTor.Routes.Mobile.Resources;

namespace EvnoTor.Routes.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptimizePlannedRouteMapPage : ContentPage
    {
        /// <summary>
        /// Each bindable property defaults to two-way binding. It backs the matching CLR property
        /// below, so XAML bound to the page can read and write these values.
        /// </summary>
        public static readonly BindableProperty StartNameProperty = BindableProperty.Create("StartName", typeof(string), typeof(OptimizePlannedRouteResultsPage), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty StartLocationProperty = BindableProperty.Create("StartLocation", typeof(Coordinate), typeof(OptimizePlannedRouteResultsPage), null, BindingMode.TwoWay);
        public static readonly BindableProperty EndNameProperty = BindableProperty.Create("EndName", typeof(string), typeof(OptimizePlannedRouteResultsPage), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty EndLocationProperty = BindableProperty.Create("EndLocation", typeof(Coordinate), typeof(OptimizePlannedRouteResultsPage), null, BindingMode.TwoWay);
        public static readonly BindableProperty ResultsProperty = BindableProperty.Create("Results", typeof(List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>), typeof(OptimizePlannedRouteResultsPage), null, BindingMode.TwoWay);

        public OptimizePlannedRouteMapPage(string startName, Coordinate startLocation, string endName, Coordinate endLocation, List<OptimizeRouteViewModel.OptimizeRouteLegViewModel> result)
        {
            InitializeComponent();

            StartName = startName;
            StartLocation = startLocation;
            EndName = endName;
            EndLocation = endLocation;
            Results = result;
            // The binding context is set after all values are assigned, so bindings first resolve
            // against populated properties.
            BindingContext = this;

            // The map is drawn only here. Later changes to these properties do not trigger a
            // redraw.
            DrawRouteMap();
        }

        public string StartName
        {
            get { return (string)GetValue(StartNameProperty); }
            set { SetValue(StartNameProperty, value); }
        }

        public Coordinate StartLocation
        {
            get { return (Coordinate)GetValue(StartLocationProperty); }
            set { SetValue(StartLocationProperty, value); }
        }

        public string EndName
        {
            get { return (string)GetValue(EndNameProperty); }
            set { SetValue(EndNameProperty, value); }
        }

        public Coordinate EndLocation
        {
            get { return (Coordinate)GetValue(EndLocationProperty); }
            set { SetValue(EndLocationProperty, value); }
        }

        public List<OptimizeRouteViewModel.OptimizeRouteLegViewModel> Results
        {
            get { return (List<OptimizeRouteViewModel.OptimizeRouteLegViewModel>)GetValue(ResultsProperty); }
            set { SetValue(ResultsProperty, value); }
        }

        /// <summary>
        /// Clearing first lets the method run again without duplicating points. Coordinates are
        /// appended in visiting order because the route line connects them in sequence.
        /// </summary>
        private void DrawRouteMap()
        {
            PART_Map.RouteCoordinates.Clear();
            PART_Map.Pins.Clear();

            // A null start adds no point or pin and skips recentering. The map then keeps its
            // previous region.
            if (StartLocation != null)
            {
                PART_Map.RouteCoordinates.Add(new Position(StartLocation.Latitude, StartLocation.Longitude));
                PART_Map.Pins.Add(new Pin
                {
                    Label = StartName,
                    Position = new Position(StartLocation.Latitude, StartLocation.Longitude),
                    Type = PinType.Generic
                });
                //Move the center of the map    
                PART_Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Position(StartLocation.Latitude, StartLocation.Longitude), Distance.FromKilometers(50)));
            }

            // Results must not be null, or the loop throws. For a start S, legs ending at clients
            // A and B, and an end E, this yields the line S→A→B→E and four pins.
            foreach (var leg in Results)
            {
                // A leg without an end client adds nothing, so the line joins the points on either
                // side of it directly.
                if (leg.EndClient != null)
                {
                    PART_Map.RouteCoordinates.Add(new Position(leg.EndClient.Latitude, leg.EndClient.Longitude));
                    PART_Map.Pins.Add(new Pin
                    {
                        Label = leg.EndClient.Name,
                        Position = new Position(leg.EndClient.Latitude, leg.EndClient.Longitude),
                        Type = PinType.Generic
                    });
                }
            }

            if (EndLocation != null)
            {
                PART_Map.RouteCoordinates.Add(new Position(EndLocation.Latitude, EndLocation.Longitude));
                // When the end compares equal to the start under !=, the line still returns to
                // that point but no second pin is placed on top of the first.
                if (StartLocation != EndLocation)
                {
                    PART_Map.Pins.Add(new Pin
                    {
                        Label = EndName,
                        Position = new Position(EndLocation.Latitude, EndLocation.Longitude),
                        Type = PinType.Generic
                    });
                }
            }
        }
    }
}
