/*
 * Cancels a pending start of service for one contract. ConfirmCommand passes the contract id from
 * the view to NavigateCancelConfirmationScreenAsync, which turns on the activity flag and hands
 * off to CancelStartService. CancelStartService checks connectivity, sends the stored auth token
 * and the contract id to the customer service, and on success navigates to the cancellation
 * confirmation page; every other outcome ends in an alert. IsActivityInProgress is cleared on each
 * of these paths. Address and AccountNumber are bindable values that the cancel path does not
 * read.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Response;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class CancelStartServiceViewModal : ExtendedViewModelBase
    {
        private ICustomerService customerService;
        private string address;
        private string accountNumber;

        /// <summary>
        /// Keeps the navigation service in the inherited field. It also binds ConfirmCommand so
        /// that the command parameter supplied by the view becomes the contract id.
        /// </summary>
        public CancelStartServiceViewModal(IDalsalinNavigationService navigationService, IDialogService dialogService, ICustomerService customerService)
            :base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.customerService = customerService;
            this.ConfirmCommand = new Command<string>(NavigateCancelConfirmationScreenAsync);
        }

        public System.Windows.Input.ICommand ConfirmCommand { get; set; }

        public string Address
        {
            get => this.address;
            set => Set(ref this.address, value);
        }
        public string AccountNumber
        {
            get => this.accountNumber;
            set => Set(ref this.accountNumber, value);
        }

        /// <summary>
        /// Declared async void so it can serve as the Command&lt;string&gt; action. A null contract
        /// id skips the service call and shows the generic system-issue alert instead.
        /// </summary>
        public async void NavigateCancelConfirmationScreenAsync(string contractId)
        {
            IsActivityInProgress = true;
            if (contractId != null)
            {
                await CancelStartService(contractId);
            }
            else
            {
                ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty);
                IsActivityInProgress = false;
            }
        }

        private async Task CancelStartService(string contractId)
        {
            try
            {
                // The connection state is mapped to a resource string and compared against
                // NetworkNotConnected. When the network state manager reports no connection, the
                // method stops before any service call.
                if (((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected))
                {
                    this.IsActivityInProgress = false;
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                try
                {
                    // The auth token is read from the credentials service at the moment of the
                    // call, so the token that is current when the user confirms is the one sent.
                    CancelMoveInResponse resp = await this.customerService.CancelMoveInAsync(App.Locator.CredentialsService.AuthToken, contractId);
                    this.IsActivityInProgress = false;
                    // A null response and a response with success false both take the else branch.
                    // That branch shows the server's statusMessage, or the generic text when the
                    // response is null.
                    if (resp != null && resp.success)
                    {
                        await navigationService.NavigateToAsync("CanelStartServiceConfirmationPage");
                    }
                    else
                    {
                        await this.ShowAlertDialog(resp?.statusMessage ?? "We’re experiencing system issues. Please try again later.");
                    }
                }
                catch (HttpRequestExceptionEx ex)
                {
                    this.IsActivityInProgress = false;
                    var errorMessage = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                    this.ShowAlertDialog(errorMessage);
                }

            }
            catch (HttpRequestExceptionEx httpEx)
            {
                this.IsActivityInProgress = false;
                var errorMessage = httpEx?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await ShowAlertDialog(errorMessage);
            }
            catch (Exception ex)
            {
                // Any other exception gets the generic alert and is then logged to telemetry with
                // this type and the method name.
                this.IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(ex, this.GetType(), nameof(CancelStartService));
            }
        }

    }
}
