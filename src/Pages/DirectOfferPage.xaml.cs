/*
 * A Xamarin.Forms page for registering a direct-offer delivery to the client passed in. Each time
 * the page appears, it fetches the offers with the user's token, sorts them by name and binds
 * them. The confirm handler checks the form fields, sends a DeliverDirectOfferViewModel built from
 * the client, the selected offer and the entered values, and closes the page on success. The page
 * is its own binding context, so the XAML binds straight to Offers and SelectedOffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;

namespace EvnoTor.Routes.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectOfferPage : ContentPage
    {
        #region Properties
        /// <summary>
        /// Bindable so the XAML list updates when the whole list is replaced; LoadOffers always
        /// assigns a new sorted list rather than changing the old one.
        /// </summary>
        public static readonly BindableProperty OffersProperty =
           BindableProperty.Create("Offers", typeof(List<OfferViewModel>), typeof(DirectOfferPage), null, BindingMode.OneWay);

        public List<OfferViewModel> Offers
        {
            get { return (List<OfferViewModel>)GetValue(OffersProperty); }
            set { SetValue(OffersProperty, value); }
        }

        /// <summary>
        /// Read by the confirm handler, where a null value stops submission with an alert.
        /// </summary>
        public static readonly BindableProperty SelectedOfferProperty =
           BindableProperty.Create("SelectedOffer", typeof(OfferViewModel), typeof(DirectOfferPage), null, BindingMode.OneWay);

        public OfferViewModel SelectedOffer
        {
            get { return (OfferViewModel)GetValue(SelectedOfferProperty); }
            set { SetValue(SelectedOfferProperty, value); }
        }
        #endregion

        #region Atributos
        ClientViewModel _client;
        private readonly UnitOfWork _unit = new UnitOfWork();
        #endregion

        #region Construtor
        public DirectOfferPage(ClientViewModel client)
        {
            _client = client;

            InitializeComponent();

            this.BindingContext = this;

            SetStyles();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Runs on every appearance, so coming back to this page fetches the offers again and
        /// replaces the bound list.
        /// </summary>
        protected override void OnAppearing()
        {
            LoadOffers();
        }
        #endregion

        #region Métodos auxiliares
        private void SetStyles()
        {
            BtnConfirm.Style = Application.Current.Resources["RoutesThemeWarningButtonStyle"] as Style;
        }

        /// <summary>
        /// IsBusy is set around the fetch; ToList makes a new list, so the setter stores a fresh
        /// value for the bindings.
        /// </summary>
        private async void LoadOffers()
        {
            this.IsBusy = true;

            var offersList = await _unit.Offers.GetDirectOffers(_unit.User.GetToken());

            this.Offers = offersList.OrderBy(x => x.Name).ToList();

            this.IsBusy = false;
        }
        #endregion

        #region Events
        /// <summary>
        /// Checks run in order: offer chosen, quantity present, quantity an integer, receiver
        /// present. The first failure shows an alert and returns before IsBusy is set; for example,
        /// "12a" passes the blank check but fails TryParse.
        /// </summary>
        async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            if (this.SelectedOffer == null)
            {
                await DisplayAlert(Language.Offer, string.Format(Language.FieldXMandatory, Language.Offer), Language.Ok);
                return;
            }
            if (string.IsNullOrWhiteSpace(PART_Quntity.Text))
            {
                await DisplayAlert(Language.Quantity, string.Format(Language.FieldXMandatory, Language.Quantity), Language.Ok);
                return;
            }

            int quantity;
            // TryParse also accepts signed values, so "-3" gives a quantity of -3.
            if (!Int32.TryParse(PART_Quntity.Text, out quantity))
            {
                await DisplayAlert(Language.Quantity, string.Format(Language.FieldXInvalid, Language.Quantity), Language.Ok);
                return;
            }

            if (string.IsNullOrWhiteSpace(PART_WhoReceived.Text))
            {
                await DisplayAlert(Language.WhoReceived, string.Format(Language.FieldXMandatory, Language.WhoReceived), Language.Ok);
                return;
            }

            this.IsBusy = true;

            var model = new DeliverDirectOfferViewModel
            {
                ClientId = _client.Id,
                OfferId = this.SelectedOffer.Id,
                Quantity = quantity,
                WhoReceived = PART_WhoReceived.Text
            };

            // The repository returns only a success flag; on false the page stays open with the
            // entered values.
            bool resp = await _unit.Delivers.AddDeliverDirectOffer(model, _unit.User.GetToken());

            if (resp)
            {
                await DisplayAlert(Language.Success, Language.OfferRegisteredSuccessfully, Language.Ok);
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Language.Error, Language.ErrorRegisteringOffer, Language.Ok);
            }

            // On success this runs after PopAsync has removed the page.
            this.IsBusy = false;
        }
        #endregion
    }
}
