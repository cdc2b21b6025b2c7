namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;

    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Services.DTO.Request;
    using DALSALIN.Mobile.Services.DTO.Response;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations;

    /// <summary>
    ///     The make payment Non-registered view model.
    /// </summary>
    public class MakePaymentUnauthenticatedViewModel : ExtendedViewModelBase, IMakePaymentUnauthenticatedViewModel
    {
        private bool canEnableSubmitButton;
        private DateTime sessionDetailsUpdatedTime;
        private IAccountService accountService;
        private IHelper helper;
        private IAppManager appManager;
        private ValidatableObject<string> accountNumber = new ValidatableObject<string>();
        private ValidatableObject<string> zipCode = new ValidatableObject<string>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="MakePaymentUnauthenticatedViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">
        ///     The navigation service.
        /// </param>
        /// <param name="dialogService">
        ///     The dialog service.
        /// </param>
        /// <param name="accountService">
        ///     The account service.
        /// </param>
        /// <param name="helper">
        ///     The helper.
        /// </param>
        public MakePaymentUnauthenticatedViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountService accountService,
            IHelper helper,
            IAppManager appManager)
            : base(navigationService, dialogService)
        {
            this.helper = helper;
            this.accountService = accountService;
            this.appManager = appManager;
            this.MakePaymentCommand = new RelayCommand(async () => await this.OnMakePaymentClicked());
            this.ValidateAccountNumberCommand = new RelayCommand(this.OnAccountNumberChanging);
            this.ValidateZipCodeCommand = new RelayCommand(this.OnZipCodeEditing);
            this.sessionDetailsUpdatedTime = DateTime.UtcNow;
        }

        /// <summary>
        ///     Checks if session id is expired and updates if required.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task UpdateSessionId()
        {
            await this.appManager.UpdateSessionAndTransactionIDsAsync(false);
            this.sessionDetailsUpdatedTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Display an alert displaying the passed message
        /// </summary>
        /// <param name="message">Message to be displayed</param>
        private async void DisplayAlert(string message)
        {
            await this.ShowAlertDialog(message, "", "", null);
        }

        #region properties

        /// <summary>
        ///     Gets or sets the AccountNumber
        /// </summary>
        public ValidatableObject<string> AccountNumber
        {
            get => this.accountNumber;
            set
            {
                this.Set(ref this.accountNumber, value);
            }
        }

        /// <summary>
        ///     Gets or sets the ZipCode
        /// </summary>
        public ValidatableObject<string> ZipCode
        {
            get => this.zipCode;
            set
            {
                this.Set(ref this.zipCode, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether it is allowed
        ///     to enable the submit button.
        /// </summary>
        public bool CanEnableSubmitButton
        {
            get => this.canEnableSubmitButton;
            set
            {
                this.Set(ref this.canEnableSubmitButton, value);
            }
        }

        /// <summary>
        ///     Gets or sets the command that is executed when make payment button is clicked.
        /// </summary>
        public ICommand MakePaymentCommand { get; set; }

        /// <summary>
        ///     Gets or sets the command that is executed when the account number changes.
        /// </summary>
        public ICommand ValidateAccountNumberCommand { get; set; }

        /// <summary>
        ///     Gets or sets the command that is executed when the zip code changes.
        /// </summary>
        public ICommand ValidateZipCodeCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        ///     Executes the make payment command
        ///     ViewModel function to navigate to the paymentus
        /// </summary>
        public async Task OnMakePaymentClicked()
        {
            this.IsActivityInProgress = true;
            var networkConnection = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;

            if (networkConnection == AppResources.NetworkNotConnected)
            {
                this.IsActivityInProgress = false;
                await this.ShowAlertDialog($"{AppResources.InternetConnectivity}", AppResources.Alert, AppResources.OKParameter, null);
                return;
            }

            if (!string.IsNullOrEmpty(AppSession.SessionIDForUnauthenticated) && !string.IsNullOrEmpty(AppSession.TransactionID))
            {
                try
                {
                    var paymentTokenResponse = await this.accountService.GetGuestPaymentTokenAsync(
                                                   this.accountNumber.Value, 
                                                   this.zipCode.Value,
                                                   AppSession.SessionIDForUnauthenticated,
                                                   AppSession.TransactionID);
                    await this.NavigateToPaymentusAsync(paymentTokenResponse);
                    this.IsActivityInProgress = false;
                }
                catch (HttpRequestExceptionEx httpExcetion)
                {
                    this.IsActivityInProgress = false;
                    this.DisplayAlert(httpExcetion?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, this.GetType(), nameof(this.OnMakePaymentClicked));

                    this.IsActivityInProgress = false;
                    this.DisplayAlert("We’re experiencing system issues. Please try again later.");
                }
            }
            else
            {
                this.IsActivityInProgress = false;
                this.DisplayAlert(AppResources.UnableToGetSessionId);
            }
        }

        /// <summary>
        ///     Navigates to the paymentus web page
        /// </summary>
        /// <param name="paymentTokenResponse">
        ///     The payment token response
        /// </param>
        public async Task NavigateToPaymentusAsync(PaymentTokenResponse paymentTokenResponse)
        {
            var paymentusWebViewRequest = new PaymentusWebViewRequest()
            {
                SSOToken = paymentTokenResponse.SSOToken,
                Destination = App.Locator.PaymentusHelper.GenerateGuestRedirectURL(paymentTokenResponse.RedirectURL,
                                                                                   paymentTokenResponse.SSOToken)
            };
            await this.navigationService.NavigateToAsync("PaymentuRedirectPage", paymentusWebViewRequest);
        }

        /// <summary>
        ///     Checks all the fields are valid.
        /// </summary>
        /// <returns> true if all the fields are valid.</returns>
        public bool IsAllFieldsValid()
        {
            return this.accountNumber.IsValid.GetValueOrDefault() && this.zipCode.IsValid.GetValueOrDefault();
        }

        /// <summary>
        ///     Adds the UI validation rules to the account number field
        /// </summary>
        public void AddValidationsToAccountNumber()
        {
            // Required
            this.helper.AddIsNullOrEmptyRule(this.accountNumber, Constants.AccountNumberRequiredMessage);

            // Regex
            this.helper.AddRegexPatternMatchRule(this.accountNumber, Constants.AccountNumberValidationErrorMessage, "^[0-9]+$");

            // Char Limit
            this.helper.AddRangeValidationRule(this.accountNumber, Constants.AccountNumberLength, Constants.AccountNumberLength, Constants.AccountNumberValidationErrorMessage);
        }

        /// <summary>
        ///     Adds the UI validation rules to the zip code field
        /// </summary>
        public void AddValidationRulesToZipCode()
        {
            // Required
            this.helper.AddIsNullOrEmptyRule(this.zipCode, Constants.ZipCodeRequiredMessage);

            // Regex
            this.helper.AddRegexPatternMatchRule(this.zipCode, Constants.ZipCodeInvalidMessage, "^[0-9]*$");

            // Char Limit
            this.helper.AddRangeValidationRule(this.zipCode, 5, 5, Constants.ZipCodeLengthErrorMessage);
        }

        /// <summary>
        ///     Updates the make payment button status
        ///     if all the fields are valid.
        /// </summary>
        public void UpdateMakePaymentButtonStatus()
        {
            if (this.canEnableSubmitButton != this.IsAllFieldsValid())
            {
                this.CanEnableSubmitButton = !this.canEnableSubmitButton;
            }
        }

        /// <summary>
        ///     Validate the account number when text changing event triggered.
        /// </summary>
        public void OnAccountNumberChanging()
        {
            this.accountNumber.Validate();
            this.UpdateMakePaymentButtonStatus();
        }

        /// <summary>
        ///     Validate the zip code when unfocued.
        /// </summary>
        public void OnZipCodeEditing()
        {
            this.zipCode.Validate();
            this.UpdateMakePaymentButtonStatus();
        }

        /// <summary>
        ///     Reset all validation
        /// </summary>
        public void ResetPage()
        {
            this.AccountNumber = new ValidatableObject<string>();
            this.ZipCode = new ValidatableObject<string>();

            this.AddValidationsToAccountNumber();
            this.AddValidationRulesToZipCode();

            this.UpdateMakePaymentButtonStatus();
        }

        #endregion
    }
}
