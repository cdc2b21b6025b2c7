/*
 * Sends a signed-in user to the Paymentus web page. ExecuteAutoPayments and
 * ExecuteAuthenticatePayment share one flow: check the network, guard on IsActivityInProgress, get
 * a payment token for the selected account, turn it into a PaymentusWebViewRequest with
 * GetPaymentusRequest, and navigate with NavigateAsync. They differ only in the action name put
 * into the redirect URL. Exceptions are logged to telemetry, and the busy flag is cleared in a
 * finally block.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Threading.Tasks;

    using GalaSoft.MvvmLight.Views;

    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Services.DTO.Request;
    using DALSALIN.Mobile.Services.DTO.Response;

    /// <summary>
    /// Make Payment View Model
    /// </summary>
    public class MakePaymentAuthenticationViewModel : ExtendedViewModelBase
    {
        #region Variables        

        /// <summary>
        /// Set once in the constructor and used for the token request.
        /// </summary>
        private IAccountService accountService;
        /// <summary>
        /// Read on each call, so the connection state is current when the user taps.
        /// </summary>
        private INetworkStateManager networkStateManager;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MakePaymentAuthenticationViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">
        /// The navigation service.
        /// </param>
        /// <param name="dialogService">
        /// The dialog Service.
        /// </param>
        /// <param name="accountService">
        ///     The Account Service
        /// </param>
        /// <param name="networkStateManager">
        ///     The networkStateManager Service
        /// </param>
        public MakePaymentAuthenticationViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountService accountService,
            INetworkStateManager networkStateManager,
            ICustomerService customerService)
            : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.networkStateManager = networkStateManager;
        }

        /// <summary>
        /// On SetupAutoPay Tapped
        /// </summary>        
        /// <returns>
        /// The <see cref="Task" />.
        /// </returns>
        public async Task ExecuteAutoPayments(bool isAutoPayScheduled, string selectedAccount)
        {
            var networkConnection = this.networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;

            // Offline exits before the try block, so the busy flag is neither checked nor changed.
            if (networkConnection == AppResources.NetworkNotConnected)
            {
                await this.ShowAlertDialog($"{AppResources.InternetConnectivity}", AppResources.Alert, AppResources.OKParameter, null);
                return;
            }

            try
            {
                // Drops a second tap that arrives while a token request or navigation is still
                // running.
                if (this.IsActivityInProgress)
                {
                    return;
                }

                this.IsActivityInProgress = true;

                // If this call throws, no navigation happens; the catch below logs the exception
                // and the user stays on the current page.
                PaymentTokenResponse paymentTokenResponse = await this.GetPaymentToken(selectedAccount);

                // False opens Paymentus on the set-up-autopay action; true opens it on the
                // scheduled-autopay action.
                if (!isAutoPayScheduled)
                {
                    await this.NavigateAsync(this.GetPaymentusRequest(paymentTokenResponse, AppResources.SetupAutoPayActionName));
                }
                else
                {
                    await this.NavigateAsync(this.GetPaymentusRequest(paymentTokenResponse, AppResources.ScheduledAutoPayActionName));
                }
            }           
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.ExecuteAutoPayments));
            }
            finally
            {
                // Runs after success, exception or the early return above, so the busy flag ends
                // up false in each case.
                this.IsActivityInProgress = false;
            }
        }

        /// <summary>
        ///     On Authenticated Payment Button Tapped
        /// </summary>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        public async Task ExecuteAuthenticatePayment(string selectedAccount)
        {
            var networkConnection = this.networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;

            if (networkConnection == AppResources.NetworkNotConnected)
            {
                await this.ShowAlertDialog($"{AppResources.InternetConnectivity}", AppResources.Alert, AppResources.OKParameter, null);
                return;
            }

            try
            {
                if (this.IsActivityInProgress)
                {
                    return;
                }

                this.IsActivityInProgress = true;

                // Same token flow as autopay, but always with the make-payment action.
                PaymentTokenResponse paymentTokenResponse = await this.GetPaymentToken(selectedAccount);

                await this.NavigateAsync(this.GetPaymentusRequest(paymentTokenResponse, AppResources.MakePaymentActionName));
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.ExecuteAuthenticatePayment));
            }
            finally
            {
                this.IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Gets the pay token.
        /// </summary>
       /// <returns>PaymentTokenResponse</returns>
        public async Task<PaymentTokenResponse> GetPaymentToken(string selectedAccount)
        {
            // Sends every contract account ID that PaymentusHelper returns, together with the
            // selected account.
            return await this.accountService.GetPaymentTokenAsync(App.Locator.PaymentusHelper.GetContractAccountIds(), selectedAccount);
        }

        /// <summary>
        /// Gets the request.
        /// </summary>
        /// <param name="paymentTokenResponse">The payment token response.</param>
        /// <returns>PaymentusWebViewRequest</returns>
        public PaymentusWebViewRequest GetPaymentusRequest(PaymentTokenResponse paymentTokenResponse, string actionName)
        {
            // The SSO token is stored on the request and also passed into the redirect URL, which
            // is built from the response's RedirectURL and the action name. A null response throws
            // here, and the calling method catches it.
            var paymentusWebViewRequest = new PaymentusWebViewRequest()
            {
                SSOToken = paymentTokenResponse.SSOToken,
                Destination = App.Locator.PaymentusHelper.GenerateAuthenticatedUserRedirectURL(paymentTokenResponse.RedirectURL, paymentTokenResponse.SSOToken,actionName)
            };

            return paymentusWebViewRequest;
        }

        /// <summary>
        /// Navigates the asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>awaitable task</returns>
        public async Task NavigateAsync(PaymentusWebViewRequest request)
        {
            // The request object is handed to the page as its navigation parameter.
            await this.navigationService.NavigateToAsync("PaymentuRedirectPage", request);
        }
    }
}
