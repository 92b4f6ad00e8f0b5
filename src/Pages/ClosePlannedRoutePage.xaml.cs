/*
 * Closes a planned route from a confirmation page. The user types the real picked quantity in
 * kilograms, and the value is parsed and sent with the route id and the current user's token. On
 * success the page closes itself. The confirm button stays disabled while one attempt runs.
 */
using System;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.Repositories;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class ClosePlannedRoutePage : ContentPage
    {
        private readonly UnitOfWork _unit = new UnitOfWork();
        private readonly int _id;

        public ClosePlannedRoutePage(int id)
        {
            InitializeComponent();

            _id = id;

            BtnConfirm.Style = Application.Current.Resources["RoutesThemeWarningButtonStyle"] as Style;
            BtnConfirm.Clicked += BtnConfirm_Clicked;
        }

        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            // Disabled first so a second tap cannot start another close while the awaits below are
            // pending; every path re-enables it.
            BtnConfirm.IsEnabled = false;

            if (!string.IsNullOrWhiteSpace(TxtRealPickedKg.Text))
            {
                double realPickedKg;

                try
                {
                    // Parsing follows the device's current culture; any parse exception shows an
                    // alert and returns early.
                    realPickedKg = double.Parse(TxtRealPickedKg.Text);
                }
                catch (Exception)
                {
                    await DisplayAlert(Language.Error, Language.ValueEnteredInvalid, Language.Ok);
                    BtnConfirm.IsEnabled = true;
                    return;
                }

                LtLoadingServerInfo.IsVisible = true;
                
                // Close reports a server refusal and a caught network error alike as false, so
                // both show the same error alert.
                if (await _unit.PlannedRoutes.Close(_id, realPickedKg, _unit.User.GetToken()))
                {
                    await DisplayAlert(Language.Info, Language.RouteClosedSuccessfully, Language.Ok);
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(Language.Error, Language.ErrorClosingRoute, Language.Ok);
                }

                LtLoadingServerInfo.IsVisible = false;
            }
            else
            {
                await DisplayAlert(Language.Error, string.Format(Language.FieldXMandatory, Language.RealQuantityPicked_KG), Language.Ok);
            }

            BtnConfirm.IsEnabled = true;
        }
    }
}
