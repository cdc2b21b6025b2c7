/*
 * Shows the confirmation screen for cancelling a payment arrangement, wiring a shared view model
 * from App.Locator to the given ArrangementModel. The constructor fills that view model and a new
 * balance view model from the arrangement's statement details, then binds each child control and
 * the page to them. Page lifecycle events are forwarded to the view model. Back navigation is
 * blocked, so the user can only leave through the page's own actions.
 */
using System;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PACancellationConfirmationPage : BaseContentPage
    {
        /// <summary>
        /// Set in the constructor and used by both lifecycle overrides.
        /// </summary>
        PACancellationConfirmationViewModel PACancellationConfirmationViewModel;

        public PACancellationConfirmationPage(ArrangementModel ArrangementModel)
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = Enums.NavigationBarIconType.MyBill;
                PACancellationConfirmationViewModel = App.Locator.PACancellationConfirmationViewModel;
                PACancellationConfirmationViewModel.ArrangementModel = ArrangementModel;
                // The account info control's own balance content is hidden; the balance view model
                // built next supplies the due amount, due date and a make-payment button.
                PACancellationConfirmationViewModel.AccountInfoControlViewModel.IsMakePaymentBalanceControlContentVisible = false;
                PACancellationConfirmationViewModel.PAAccountBalanceViewModel = new PAAccountBalanceViewModel(App.Locator.Navigation)
                {
                    CanMakePaymentButtonVisible = true,
                    DueAmount = ArrangementModel.StatementDetails.statementAmount,
                    DueDate = Convert.ToString(ArrangementModel.StatementDetails.statementDueDate),
                    MissedBillAlert = Resx.AppResources.DueAmountPaymentMissingWarning
                };
                // Each child control binds to its own sub view model, while the page binds to the
                // main one.
                pickerControl.BindingContext = PACancellationConfirmationViewModel.AccountInfoControlViewModel;
                PAAccountBalanceView.BindingContext = PACancellationConfirmationViewModel.PAAccountBalanceViewModel;
                BindingContext = PACancellationConfirmationViewModel;
                NavigationPage.SetHasBackButton(this, false);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the page is still created.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }

        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await PACancellationConfirmationViewModel.OnAppearingAsync();
        }
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                // Caught here because callers cannot await an async void override.
                await PACancellationConfirmationViewModel.OnDisappearingAsync();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnDisappearing");
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, matching the hidden back button.
            return true;
        }
    }
}
