/*
 * Sends a notification about one client. The picker offers reason display texts, and on confirm a
 * ProcedureViewModel is built from the client id, the observation text and the Reasons value
 * mapped from the chosen text. It is sent through the repository with the user's token. Success
 * shows an alert and pops back to the previous page; failure shows an error and stays so the user
 * can retry.
 */
using System;
using System.Collections.Generic;
using EvnoTor.Routes.Mobile.Repositories;
using EvnoTor.Routes.Mobile.Resources;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    public partial class NotifyPage : ContentPage
    {
        private readonly ClientViewModel _client;
        private readonly Dictionary<string, Reasons> _pikSubjectValues;

        private readonly UnitOfWork _unit = new UnitOfWork();

        public NotifyPage(ClientViewModel client)
        {
            InitializeComponent();

            BtnConfirm.Style = Application.Current.Resources["RoutesThemeDangerButtonStyle"] as Style;

            _client = client;
            _pikSubjectValues = EnumDisplayText.GetInstance().PickReasonsDisplayText;

            // The picker holds the dictionary keys, so the chosen text maps back to its Reasons
            // value on confirm. The first entry is preselected only when there is at least one.
            if (0 < _pikSubjectValues.Count)
            {
                foreach (var subject in _pikSubjectValues.Keys)
                {
                    PikSubject.Items.Add(subject);
                }

                // select first
                PikSubject.SelectedIndex = 0;
            }

            BtnConfirm.Clicked += BtnConfirm_Clicked;
        }

        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            // Disabling the button during the send prevents duplicate notifications. It is
            // re-enabled after either outcome.
            BtnConfirm.IsEnabled = false;
            LtLoading.IsVisible = true;

            var subject = PikSubject.Items[PikSubject.SelectedIndex];

            var addRes = await _unit.Procedures.AddOrUpdate(new ProcedureViewModel
            {
                ClientId = _client.Id,
                Obs = txtObs.Text,
                Reason = _pikSubjectValues[subject]
            }, _unit.User.GetToken());

            if (addRes)
            {
                await DisplayAlert(Language.Success, Language.NotificationSentSuccessfully, Language.Ok);

                // The page is popped only after the success alert is dismissed.
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Language.Error, Language.ErrorSendingNotification, Language.Ok);
            }

            LtLoading.IsVisible = false;
            BtnConfirm.IsEnabled = true;
        }
    }
}
