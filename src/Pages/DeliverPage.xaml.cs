/*
 * Lets the user confirm one delivery. The page shows the delivery's content and requires the
 * receiver's name. It then sends the delivery to the server with the user's token. On success it
 * copies the change onto the matching delivery in the shared planned route and returns to the
 * previous page.
 */
using System;
using System.Linq;
using EvnoTor.Routes.Mobile.ViewModels.App;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.ViewModels;
using EvnoTor.Routes.Mobile.Resources;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class DeliverPage : ContentPage
    {
        readonly UnitOfWork _unit = new UnitOfWork();
        private readonly DeliverViewModel _deliver;

        public DeliverPage(DeliverViewModel deliver)
        {
            InitializeComponent();
            _deliver = deliver;
            LblContent.Text = _deliver.Content;

            BtnConfirm.Style = Application.Current.Resources["RoutesThemeWarningButtonStyle"] as Style;
            BtnConfirm.Clicked += BtnConfirm_Clicked;
        }

        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled while the request runs, so repeated taps cannot send the
            // same confirmation twice. It is re-enabled at the end on both the success path and
            // the error paths.
            BtnConfirm.IsEnabled = false;
            if (!string.IsNullOrWhiteSpace(TxtWhoReceived.Text))
            {
                LtLoadingServerInfo.IsVisible = true;
                _deliver.WhoReceived = TxtWhoReceived.Text;

                // The bool result decides the branch: true means the server accepted the update,
                // and false shows the generic error and leaves the page open.
                if (await _unit.Delivers.AddOrUpdate(_deliver, _unit.User.GetToken()))
                {
                    // This updates the in-memory route so the shared data reflects the
                    // confirmation without a reload. If no delivery has the same Id, only the
                    // server copy changes.
                    var deliver = Data.GetInstance().PlannedRoute.Delivers.FirstOrDefault(d => d.Id == _deliver.Id);
                    if (deliver != null)
                    {
                        deliver.WhoReceived = _deliver.WhoReceived;
                        deliver.IsDelivered = true;
                    }
                    await DisplayAlert(Language.Info, Language.DeliveryConfirmedSuccessfully, Language.Ok);
                    await Navigation.PopAsync();
                }
                else
                    await DisplayAlert(Language.Error, Language.ErrorConfirmDelivery, Language.Ok);
                
                LtLoadingServerInfo.IsVisible = false;
            }
            else
                await DisplayAlert(Language.Error, string.Format(Language.FieldXMandatory, Language.WhoReceived), Language.Ok);

            BtnConfirm.IsEnabled = true;
        }
    }
}
