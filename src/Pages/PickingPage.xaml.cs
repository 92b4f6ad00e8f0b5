/*
 * Shows one client's details for the current planned route and lets the driver record a picking,
 * print a receipt for it, georeference the client, and open related pages. The constructor finds
 * any existing picking for this client in the shared route data, and whether one exists decides
 * which fields and buttons are editable or visible. Confirming saves through the unit of work and
 * closes the page. Printing builds an ESC/POS buffer and sends it to the configured Bluetooth
 * printer. Each time the page appears it re-reads the plafon limit and the open delivery, then
 * loads the previous pickings and procedures from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.Extensions;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.ViewModels;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using Xamarin.Forms;
using Plugin.Geolocator;
using EvnoTor.Routes.Mobile.Services;
using EvnoTor.Routes.Mobile.Helpers;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class PickingPage : ContentPage
    {
        /// <summary>
        /// Null until a picking exists for this client; the confirm handler creates one on demand
        /// and the print and document handlers assume it is set.
        /// </summary>
        private PickingViewModel _picking;
        /// <summary>
        /// Assigned in OnAppearing rather than the constructor, so it reflects the route's
        /// deliveries each time the page is shown.
        /// </summary>
        private DeliverViewModel _deliver;
        /// <summary>
        /// Shared route data from a single instance, so pickings and deliveries found here are the
        /// same objects other pages see.
        /// </summary>
        private readonly Data _data = Data.GetInstance();
        private readonly UnitOfWork _unit = new UnitOfWork();
        private readonly ClientViewModel _client;
        /// <summary>
        /// Both service properties resolve through DependencyService on every access instead of
        /// being cached in a field.
        /// </summary>
        private IConfigurationService ConfigurationService => DependencyService.Get<IConfigurationService>();
        private IBluetoothDevicesService BluetoothDevicesService => DependencyService.Get<IBluetoothDevicesService>();

        public PickingPage(ClientViewModel client)
        {
            InitializeComponent();

            SetStyles();

            _client = client;

            // Takes the first picking whose ClientId matches; later matches are ignored.
            _picking = _data.PlannedRoute.Pickings.FirstOrDefault(c => c.ClientId == _client.Id);

            // The document number stays editable only for a new picking with manual waybill
            // emission; an existing picking makes both inputs read-only.
            TxtNrDoc.IsEnabled = _picking == null && _client.WaybillEmissionType == WaybillEmissionType.Manual;
            TxtQtdLt.IsEnabled = _picking == null;
            // Exactly one of the two buttons is visible: coordinates of exactly 0,0 count as not
            // georeferenced and offer the georeference action, and any other pair offers the map.
            BtnGeoRef.IsVisible = _client.Latitude == 0 && _client.Longitude == 0;
            BtnMap.IsVisible = _client.Latitude != 0 || _client.Longitude != 0;

            // With an existing picking the page switches to view mode: confirm is hidden and
            // printing is offered instead.
            BtnConfirm.IsVisible = _picking == null;
            BtnOpenDocument.IsVisible = !string.IsNullOrEmpty(_picking?.DocumentUrl);
            BtnPrint.IsVisible = _picking != null;

            // Concatenating with an empty string turns a missing picking (a null quantity) into an
            // empty field instead of throwing.
            TxtQtdLt.Text = "" + _picking?.QtdPickedLt;
            TxtNrDoc.Text = _picking?.NrDocument;

            LblName.Text = _client.Name;
            LblAddress.Text = _client.Address;
            LblNif.Text = _client.Nif;
            LblProducerLocalCode.Text = _client.ProducerLocalCode;
            // Enum values not listed here leave the label with whatever text it already had.
            switch (_client.WaybillEmissionType)
            {
                case WaybillEmissionType.Manual:
                    LblWaybillEmissionType.Text = "Manual";
                    break;
                case WaybillEmissionType.ApaId_EGAR1:
                    LblWaybillEmissionType.Text = "eGar Tipo 1";
                    break;
                case WaybillEmissionType.PickingPoint_EGAR2:
                    LblWaybillEmissionType.Text = "eGar Tipo 2";
                    break;
            }
            LblDaysBetweenPickigs.Text = Convert.ToString(_client.DaysBetweenPickigs);
            LblNumberOfFilters.Text = Convert.ToString(_client.NumberOfFilters);
            LblNumberOfFiltersNeeded.Text = Convert.ToString(_client.NumberOfFiltersNeeded);
            LblConatcts.Text = _client.Contacts;
            // Shows at most five decimals with no trailing zeros, e.g. 38.7223456 becomes
            // "38.72235" and 40 becomes "40".
            LblLat.Text = string.Format("{0:0.#####}", _client.Latitude);
            LblLong.Text = string.Format("{0:0.#####}", _client.Longitude);
            LblOpeningClosingTime.Text = _client.StrOpeningClosingTime;
            LblRestrictionStartEndTime.Text = _client.StrRestrictionStartEndTime;

            BtnOpenDocument.Clicked += BtnOpenDocument_Clicked;
            BtnNotify.Clicked += BtnNotify_Clicked;
            BtnConfirm.Clicked += BtnConfirm_Clicked;
            BtnGeoRef.Clicked += BtnGeoRef_Clicked;
            BtnMap.Clicked += BtnMap_Clicked;
            BtnDeliver.Clicked += BtnDeliver_Clicked;
            BtnDirectOffer.Clicked += BtnDirectOffer_Clicked;
            BtnPrint.Clicked += BtnPrint_Clicked;

            // The two section headers toggle their frames on tap, and each has its own recognizer.
            var tapGestureRecognizerPickigs = new TapGestureRecognizer();
            tapGestureRecognizerPickigs.Tapped += TapPickigsGesture_Tapped;
            LtLastPickings.GestureRecognizers.Add(tapGestureRecognizerPickigs);

            var tapGestureRecognizerProcedures = new TapGestureRecognizer();
            tapGestureRecognizerProcedures.Tapped += TapProceduresGesture_Tapped;
            LtLastProcedures.GestureRecognizers.Add(tapGestureRecognizerProcedures);
        }

        /// <summary>
        /// Reachable only when a picking exists, since the button is shown just in that case. The
        /// button is disabled while the receipt is built and sent, so a second tap cannot start
        /// another print.
        /// </summary>
        private async void BtnPrint_Clicked(object sender, EventArgs e)
        {
            LtLoadingServerInfo.IsVisible = true;
            BtnPrint.IsEnabled = false;

            // Create a new escpos object
            var escPos = new EscPos();

            escPos.SetBold(true);
            escPos.PrintString(Language.ShippingCompany);
            escPos.SetBold(false);
            escPos.PrintString($"{Language.Name}: {ConfigurationService.CompanyName.ToSafeString()}");
            escPos.PrintString($"{Language.VAT}: {ConfigurationService.CompanyNIF.ToSafeString()}");
            // If there are no contacts, FirstOrDefault yields null, the chain stops before
            // ToSafeString, and the interpolation prints an empty value.
            escPos.PrintString($"{Language.Address}: {ConfigurationService.Contacts.FirstOrDefault()?.Address.ToSafeString()}");
            escPos.PrintString($"{Language.Phone}: {ConfigurationService.Contacts.FirstOrDefault()?.Phone.ToSafeString()}");
            escPos.Feed(2);
            escPos.SetBold(true);
            escPos.PrintString(Language.Producer);
            escPos.SetBold(false);
            escPos.PrintString($"{Language.Name}: {_client.Name.ToSafeString()}");
            escPos.PrintString($"{Language.Address}: {_client.Address.ToSafeString()}");
            escPos.PrintString($"{Language.ProducerCode}: {_client.SirapaCode.ToSafeString()}");
            escPos.PrintString($"{Language.VAT}: {_client.Nif.ToSafeString()}");
            escPos.Feed(2);
            escPos.SetBold(true);
            escPos.PrintString(Language.Picking);
            escPos.SetBold(false);
            escPos.PrintString($"{Language.Quantity}: {_picking.QtdPickedLt} Lt.");
            escPos.PrintString($"{Language.Date}: {_picking.Date.ToSafeString()}");
            escPos.PrintString($"{Language.DocumentCode}: {_picking.NrDocument.ToSafeString()}");


            // The QR block is added only when the picking has a document URL; the justification
            // change is undone afterwards so later lines keep the default.
            if (_picking.DocumentUrl != null)
            {
                escPos.Feed(1);
                escPos.SetJustification(1);
                escPos.PrintString(Language.DocumentName);
                try
                {
                    // If shortening fails, the catch below prints the full URL as text in place of
                    // the QR code.
                    var url = await DependencyService.Get<IUrlService>().UrlShortenerAsync(_picking.DocumentUrl);
                    escPos.PrintQR(url, 50, 8);
                }
                catch (Exception)
                {
                    // In case of error just print the url
                    escPos.PrintString(_picking.DocumentUrl);
                }
                escPos.SetJustification(0);
                escPos.Feed(2);
            }

            escPos.Feed(2);
            escPos.SetJustification(1);
            escPos.PrintString(ConfigurationService.PrinterSignature);
            escPos.Feed(4);
            escPos.PrintString("_______________________________");
            escPos.PrintString($"({Language.ProducerSignature})");
            escPos.SetJustification(0);
            escPos.Feed(6);

            // The printer is looked up only after the buffer is built; with none configured, the
            // user is told to set one up and the buffer is discarded.
            var bluetoothDevice = _unit.Configs.GetBluetoothPrinter();

            if (bluetoothDevice == null)
            {
                await DisplayAlert(Language.NoPrinter, Language.YouShouldConfigurePrinter, Language.Ok);
            }
            else
            {
                try
                {
                    // The whole buffer is sent as one string via ToString; any failure in the
                    // write shows a generic print error.
                    await BluetoothDevicesService.WriteAsync(bluetoothDevice.Address, "00001101-0000-1000-8000-00805F9B34FB", escPos.ToString());
                }
                catch (Exception)
                {
                    await DisplayAlert(Language.Error, Language.PrintError, Language.Ok);
                }
            }

            // Reached on every path, so the loading overlay is always cleared and the button
            // re-enabled.
            LtLoadingServerInfo.IsVisible = false;
            BtnPrint.IsEnabled = true;
        }

        private async void BtnOpenDocument_Clicked(object sender, EventArgs e)
        {
            // Each open gets a fresh GUID-based file name, so repeated opens never reuse the same
            // name.
            await Navigation.PushAsync(new DocumentPage(_picking.DocumentUrl, $"{Guid.NewGuid()}.pdf"));
        }

        private void TapProceduresGesture_Tapped(object sender, EventArgs e)
        {
            FrLastProcedures.IsVisible = !FrLastProcedures.IsVisible;
            // The indicator shows « while the frame is open and » while it is closed.
            LblIndLastProcedures.Text = FrLastProcedures.IsVisible ? "«" : "»";
        }

        private void TapPickigsGesture_Tapped(object sender, EventArgs e)
        {
            FrLastPickings.IsVisible = !FrLastPickings.IsVisible;
            LblIndLastPickings.Text = FrLastPickings.IsVisible ? "«" : "»";
        }

        /// <summary>
        /// The styles are taken from the application resources by key; a missing key or a value
        /// that is not a Style leaves the button with a null style.
        /// </summary>
        private void SetStyles()
        {
            BtnNotify.Style = Application.Current.Resources["RoutesThemeDangerButtonStyle"] as Style;
            BtnDeliver.Style = Application.Current.Resources["RoutesThemeWarningButtonStyle"] as Style;
            BtnDirectOffer.Style = Application.Current.Resources["RoutesThemeWarningButtonStyle"] as Style;
        }

        /// <summary>
        /// Adds one row with three equal-width columns (document number, date, litres), e.g. a
        /// quantity of 250 shows as "250L".
        /// </summary>
        private void AppendPickingsToGrid(StackLayout layout, PickingViewModel picking)
        {
            var grdData = new Grid
            {
                Padding = new Thickness(10, 1, 10, 1),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var nrDocLabel = new Label { Text = picking.NrDocument, FontSize = 16, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
            var dateLabel = new Label { Text = picking.Date, FontSize = 16, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
            var qtdLabel = new Label { Text = picking.QtdPickedLt + "L", FontSize = 16, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };

            grdData.Children.Add(nrDocLabel, 0, 0);
            grdData.Children.Add(dateLabel, 1, 0);
            grdData.Children.Add(qtdLabel, 2, 0);

            layout.Children.Add(grdData);
        }

        /// <summary>
        /// Adds one row whose columns are weighted 2:2:1, so the "+" button gets half the width of
        /// the date and state columns.
        /// </summary>
        private void AppendProceduresToGrid(StackLayout layout, ProcedureDetailsViewModel procedure)
        {
            var grdData = new Grid
            {
                Padding = new Thickness(10, 1, 10, 1),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var dateLabel = new Label { Text = procedure.Date, FontSize = 16, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
            var stateLabel = new Label { Text = procedure.State, FontSize = 16, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
            var moreButton = new Button { Text = "+", Style = Application.Current.Resources["RoutesThemeNormalButtonStyle"] as Style, FontSize = 13 };
            // The details text is built at click time from the row's labels and the captured
            // procedure, then shown in an alert.
            moreButton.Clicked += (async (o, args) =>
            {
                string moreInfo = $"{Language.Date}: {dateLabel.Text}\n";
                moreInfo += $"{Language.Reason}: {EnumDisplayText.GetInstance().ReasonsDisplayText[(Reasons)procedure.Reason]}\n";
                moreInfo += $"{Language.State}: {stateLabel.Text}\n__________\n\n";
                moreInfo += $"{Language.Observations}: {procedure.Obs}\n__________\n\n";
                moreInfo += $"{Language.ResolutionDate}: {procedure.ResolutionDate}\n";
                moreInfo += $"{Language.Resolution}: {procedure.Resolution}";

                await DisplayAlert(Language.AdditionalInformation, moreInfo, Language.Close);
            });

            grdData.Children.Add(dateLabel, 0, 0);
            grdData.Children.Add(stateLabel, 1, 0);
            grdData.Children.Add(moreButton, 2, 0);

            layout.Children.Add(grdData);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; its own progress indicator shows
        /// loading in the meantime.
        /// </summary>
        private async void FillLastPickings(int clientId)
        {
            LtLastPickingsContent.Children.Clear();
            ActIndLoadingLastPickings.IsVisible = true;
            var result = await _unit.Pickings.GetLast(clientId, _unit.User.GetToken());
            // A result that is not a List of PickingViewModel casts to null and is treated the
            // same as an empty list.
            var responsePickings = result as List<PickingViewModel>;
            // Cleared again after the await, so anything added to the container while the request
            // was pending is dropped before the new rows go in.
            LtLastPickingsContent.Children.Clear();
            if (responsePickings == null || !responsePickings.Any())
            {
                LtLastPickingsContent.Children.Add(new Label { Text = Language.NoPreviousPickings, FontSize = 16 });
            }
            else
            {
                foreach (var picking in responsePickings)
                {
                    AppendPickingsToGrid(LtLastPickingsContent, picking);
                }
            }
            ActIndLoadingLastPickings.IsVisible = false;
        }

        /// <summary>
        /// Same flow as FillLastPickings, but for procedures: clear, show the indicator, fetch,
        /// clear again, then add rows or the empty message.
        /// </summary>
        private async void FillLastProcedures(int clientId)
        {
            LtLastProceduresContent.Children.Clear();
            ActIndLoadingLastProcedures.IsVisible = true;
            var result = await _unit.Procedures.GetLast(clientId, _unit.User.GetToken());
            var responseProcedures = result as List<ProcedureDetailsViewModel>;
            LtLastProceduresContent.Children.Clear();
            if (responseProcedures == null || !responseProcedures.Any())
            {
                LtLastProceduresContent.Children.Add(new Label { Text = Language.NoPreviousProcesses, FontSize = 16 });
            }
            else
            {
                foreach (var procedure in responseProcedures)
                {
                    AppendProceduresToGrid(LtLastProceduresContent, procedure);
                }
            }
            ActIndLoadingLastProcedures.IsVisible = false;
        }

        private async void BtnDirectOffer_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DirectOfferPage(_client));
        }

        private async void BtnDeliver_Clicked(object sender, EventArgs e)
        {
            // Passes whatever OnAppearing found; the button is visible only when that was
            // non-null.
            await Navigation.PushAsync(new DeliverPage(_deliver));
        }

        private void BtnMap_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(new MapPage(new MapPointViewModel
            {
                Label = _client.Name,
                Latitude = _client.Latitude,
                Longitude = _client.Longitude
            }));
        }

        private async void BtnGeoRef_Clicked(object sender, EventArgs e)
        {
            BtnGeoRef.IsEnabled = false;
            LtLoadingServerInfo.IsVisible = true;

            var locator = CrossGeolocator.Current;
            // The desired accuracy is set on the shared plugin instance, so it also applies to any
            // other code using CrossGeolocator.Current.
            locator.DesiredAccuracy = 50;

            // The server is contacted only if location is both available on the device and
            // enabled; otherwise the user is asked to enable GPS.
            if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
            {
                try
                {
                    var position = await locator.GetPositionAsync(10000);
                    // The client object and labels are updated only after the server accepts the
                    // coordinates; a false result keeps the old values and shows an error.
                    if (await _unit.Clients.GeoReference(_client.Id, position.Latitude, position.Longitude, _unit.User.GetToken()))
                    {
                        // These labels use default number formatting, not the five-decimal format
                        // used in the constructor.
                        LblLat.Text = "" + position.Latitude;
                        _client.Latitude = position.Latitude;
                        LblLong.Text = "" + position.Longitude;
                        _client.Longitude = position.Longitude;

                        await DisplayAlert(Language.Success, Language.GeoreferencedClient, Language.Ok);
                        // After a successful georeference the button pair flips, just as the
                        // constructor would choose for non-zero coordinates.
                        BtnGeoRef.IsVisible = false;
                        BtnMap.IsVisible = true;
                    }
                    else
                    {
                        await DisplayAlert(Language.Error, Language.ErrorGeoreferencingClient, Language.Ok);
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert(Language.Error, Language.ErrorRetrievingGPS, Language.Ok);
                }
            }
            else
            {
                await DisplayAlert(Language.Error, Language.PleaseEnableGPS, Language.Ok);
            }

            LtLoadingServerInfo.IsVisible = false;
            BtnGeoRef.IsEnabled = true;
        }

        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            BtnConfirm.IsEnabled = false;
            LtLoadingServerInfo.IsVisible = true;

            // A new picking is attached to the current planned route and client only when none
            // exists yet.
            if (_picking == null)
            {
                _picking = new PickingViewModel { PlannedRouteId = _data.PlannedRoute.Id, ClientId = _client.Id };
            }

            try
            {
                // Parsing uses the current culture; empty, null or badly formatted text throws and
                // is caught, which records 0 litres.
                _picking.QtdPickedLt = double.Parse(TxtQtdLt.Text);
            }
            catch (Exception)
            {
                _picking.QtdPickedLt = 0;
            }

            _picking.NrDocument = TxtNrDoc.Text;
            _picking.UserId = _unit.User.GetId();
            _picking.UserName = _unit.User.GetName();
            
            try
            {
                // The save also receives the client's waybill emission type. A ServiceException
                // shows its own message, and any other failure shows the generic save error.
                await _unit.Pickings.AddOrUpdateWithTransportDocumentAsync(_picking, _client.WaybillEmissionType, _unit.User.GetToken());
                // Runs only after the save call has completed without throwing.
                _picking.Id = -1;
                await DisplayAlert(Language.Success, Language.PickingSavedSuccessfully, Language.Ok);
                // The page is popped on success, but the lines after the try block still run and
                // reset the overlay and button.
                await Navigation.PopAsync();
            }
            catch (ServiceException s)
            {
                await DisplayAlert(Language.Error, s.Message, Language.Ok);
            }
            catch (Exception)
            {
                // There was an error send or saving the information
                await DisplayAlert(Language.Error, Language.ErrorSavePicking, Language.Ok);
            }

            LtLoadingServerInfo.IsVisible = false;
            BtnConfirm.IsEnabled = true;
        }

        private async void BtnNotify_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NotifyPage(_client));
        }

        /// <summary>
        /// Async void, so the page is shown before the plafon colour, delivery button and lists are
        /// filled in.
        /// </summary>
        protected override async void OnAppearing()
        {
            var limitPlafon = await _unit.Configs.GetLimitPlafon(_unit.User.GetToken());

            // The indicator turns red when the limit is -1 or when the client's plafon is below
            // the limit, and green otherwise; e.g. a plafon of 80 against a limit of 100 is red.
            if (-1 == limitPlafon || _client.Plafon < limitPlafon)
            {
                BvPlaffon.BackgroundColor = Color.Red;
            }
            else
            {
                BvPlaffon.BackgroundColor = Color.Green;
            }

            // Only an undelivered entry for this client counts; if the route holds several, the
            // first one is used.
            _deliver = _data.PlannedRoute.Delivers.FirstOrDefault(d => d.ClientId == _client.Id && d.IsDelivered == false);

            BtnDeliver.IsVisible = _deliver != null;

            // Both loads start without being awaited, so they run concurrently and fill their
            // sections independently.
            FillLastPickings(_client.Id);
            FillLastProcedures(_client.Id);

        }
    }
}
