/*
 * Collects a phone number for an outage report, validates it, and sends the report either for a
 * signed-in account's usage point or for an address verified without signing in. The caller first
 * sets SelectedUsagePoint or VerifyAddressData; their setters format CompleteAddress and copy the
 * ids the requests need. TextChangeCommand runs OnPhoneNumberReportOutageClickedAsync, which picks
 * the path and lets one of the two send methods post the report and set the shared outageReported
 * flag. When the user opted in and the report counted as made, it then subscribes the phone number
 * to notifications. A success and a 204 error code both lead to ConfirmationOutagePage with
 * CompleteAddress, and ResetPage clears the selections and rebuilds the phone validation.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using System;
using System.Threading.Tasks;
using DALSALIN.Mobile.Validations.Helpers;
using Xamarin.Forms;
using DALSALIN.Mobile.Resx;
using IOutageService = DALSALIN.Mobile.Interfaces.IOutageService;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Provides the data for ReportOutagePhoneNumberViewModel.
    /// </summary>
    /// <seealso cref="DALSALIN.Mobile.Interfaces.ViewModels.IReportOutagePhoneNumberViewModel" />
    public class ReportOutagePhoneNumberViewModel : ExtendedViewModelBase, IReportOutagePhoneNumberViewModel
    {
        /// <summary>
        /// The noticficationOptIn variable
        /// </summary>
        private bool notificationOptIn;

        /// <summary>
        /// Complete Address string
        /// </summary>
        private string completeAddress = string.Empty;

        /// <summary>
        /// Address ID string
        /// </summary>
        private string addressID = string.Empty;

        /// <summary>
        /// Phone Number instance
        /// </summary>
        private ValidatableObject<string> phoneNumber = new ValidatableObject<string>();

        /// <summary>
        /// Usage point complete address
        /// </summary>
        private AccountNumberUsagePointMapper usageCompleteAddress;

        /// <summary>
        /// Verify Address data
        /// </summary>
        private LegacyVerifyAddressInfo verifyAddressData;

        /// <summary>
        /// The Notification TextMessage switch variable
        /// </summary>
        private bool isTextNotificationAccepted;

        /// <summary>
        /// Posts both kinds of report and the notification subscription.
        /// </summary>
        private IOutageService outageService;
        private IHelper helper;
        private IAccountService accountService;
        /// <summary>
        /// Filled by the SelectedUsagePoint setter and sent with the signed-in report.
        /// </summary>
        private string accountNumber;
        private string sessionId;
        /// <summary>
        /// Copied from VerifyAddressData by its setter and sent with the report made without
        /// signing in.
        /// </summary>
        private string transactionId;
        /// <summary>
        /// Cleared at the start of each attempt and set by the send methods on success or on a 204
        /// error code. It gates the notification subscription.
        /// </summary>
        private bool outageReported;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportOutagePhoneNumberViewModel" /> class
        /// </summary>
        /// <param name="navigationService">Represents the navigationService.</param>
        /// <param name="dialogService">Represents the dialogService.</param>
        /// <param name="accountService">Represents the accountService</param>
        /// <param name="outageService">Represents the outageService</param>
        /// <param name="helper">Represents the Helper.</param>
        public ReportOutagePhoneNumberViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountService accountService,
            IOutageService outageService,
            IHelper helper) : base(navigationService, dialogService)
        {
            // The helper must be stored before AddValidationRulesToPhoneNumber below, which calls
            // it.
            this.helper = helper;
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.outageService = outageService;
            // The command takes no parameter and runs the whole report flow.
            this.TextChangeCommand = new Command(async () => await this.OnPhoneNumberReportOutageClickedAsync());

            // The phoneNumber field is initialised at its declaration, so the rules attach to a
            // non-null object here.
            this.AddValidationRulesToPhoneNumber(this.PhoneNumber);
            this.ValidatePhoneNumberCommand = new Command(this.OnPhoneNumberEditing);
        }

        /// <summary>
        /// Called when the user clicks on the 'REPORT OUTAGE' button.
        /// </summary>
        public async Task OnPhoneNumberReportOutageClickedAsync()
        {
            if (this.phoneNumber.IsValid == true)
            {
                // Stays null on any path that sends no report, which blocks the subscription
                // below.
                string deviceId = null;
                // Send the phone number and the selected address
                string parsedPhoneNumber = RegexPatternChecker.GetDigitsFromString(this.phoneNumber.Value);
                this.IsActivityInProgress = true;
                this.outageReported = false;

                if (this.SelectedUsagePoint != null)
                {
                    // Meter types 1 and 2 are reported through the account. Type 0 gets the gas
                    // notice instead, whose callback opens the confirmation page without any
                    // report being sent, and other meter types take neither branch.
                    if (this.SelectedUsagePoint.UsagePointValue.MeterType == 1 || this.SelectedUsagePoint.UsagePointValue.MeterType == 2)
                    {
                        await this.SendOutageDetailsToServerAsync();
                        // Taken even if the send failed; outageReported decides whether it is
                        // used.
                        deviceId = this.SelectedUsagePoint.UsagePointValue.Id;
                    }
                    else if (this.SelectedUsagePoint.UsagePointValue.MeterType == 0)
                    {
                        await this.ShowAlertDialog(
                            AppResources.GasNotification.Replace("\\n", "\n"),
                            AppResources.GasTitle,
                            AppResources.ExistingUserSignInParameter,
                            async () => { await this.NavigateToSigninAsync(); });
                        // Cleared after the gas dialog returns; on the other paths the send
                        // methods clear it.
                        this.IsActivityInProgress = false;
                    }
                }
                else
                {
                    // Without a selected usage point, VerifyAddressData must be set, and its Id
                    // becomes the device id for the subscription.
                    await this.SendOutageVerifiedDetailsToServer();
                    deviceId = this.VerifyAddressData.Id;
                }

                // With opt-in on, the report counted as made and a device id present, the phone
                // digits are subscribed. If any of the three is missing, no subscription is
                // attempted.
                if (this.NotificationOptIn && this.outageReported && !string.IsNullOrEmpty(deviceId))
                {
                    try
                    {
                        // A subscription failure is only logged, because the outage has already
                        // been counted as reported.
                        await this.outageService.SubscribeToNotificationsWithDeviceLocationIDAsync(deviceId, null, parsedPhoneNumber);
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, this.GetType(), "OnPhoneNumberReportOutageClickedAsync");
                    }
                }
            }
            else
            {
                // Nothing is sent for an invalid number; Validate runs so its messages become
                // visible.
                this.phoneNumber.Validate();
                return;
            }
        }

        /// <summary>
        /// Called when the user clicks on the 'REPORT OUTAGE' button .
        /// </summary>
        private async Task SendOutageDetailsToServerAsync()
        {
            try
            {
                // When offline, the busy flag is cleared and an alert shown. outageReported stays
                // false, so no subscription follows.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    this.IsActivityInProgress = false;
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                string phoneNumerDigits = RegexPatternChecker.GetDigitsFromString(phoneNumber.Value);
                // Sends the account number set by SelectedUsagePoint, the whole usage point value
                // and the phone digits.
                var outageResponse = await this.outageService.ReportAuthenticatedOutageAsync(this.accountNumber, this.SelectedUsagePoint.UsagePointValue, phoneNumerDigits);
                this.IsActivityInProgress = false;

                // A false result shows the general error and leaves outageReported false.
                if (outageResponse == true)
                {
                    this.outageReported = true;
                    // Awaited before returning, so the caller's subscription step runs only after
                    // the confirmation page has been requested.
                    await this.navigationService.NavigateToAsync("ConfirmationOutagePage", this.CompleteAddress);
                }
                else
                {
                    await this.ShowAlertDialog(Constants.ErrorMessage);
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                this.IsActivityInProgress = false;
                App.Telemetry.Error(ex, this.GetType(), "SendOutageDetailsToServerAsync");
                // Error code 204 counts as a report already made: outageReported is set, the
                // server message is shown, and the dialog's OK callback opens the confirmation
                // page. Any other request error shows the phone number error.
                if (ex?.ErrorDetails?.Code == 204)
                {
                    this.outageReported = true;
                    await this.ShowAlertDialog(ex?.ErrorDetails?.Message ?? Constants.ErrorMessage, Constants.AlertTitle, AppResources.OKParameter, async () =>
                    {
                        await this.NavigateToSigninAsync();
                    });
                }
                else
                {
                    await this.ShowAlertDialog(AppResources.PhoneNumberError, Constants.AlertTitle, AppResources.OKParameter);
                }
            }
            catch (Exception ex)
            {
                this.IsActivityInProgress = false;
                await this.ShowAlertDialog(Constants.ErrorMessage);
                App.Telemetry.Error(ex, this.GetType(), "SendOutageDetailsToServerAsync");
            }
        }

        /// <summary>
        /// Follows the same flow as SendOutageDetailsToServerAsync, for an address verified without
        /// signing in. It differs in the request and the messages: UserAlert titles the 204 dialog,
        /// other request errors show the server message, and unexpected exceptions show the phone
        /// number error.
        /// </summary>
        private async Task SendOutageVerifiedDetailsToServer()
        {
            try
            {
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    this.IsActivityInProgress = false;
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                string phoneNumerDigits = RegexPatternChecker.GetDigitsFromString(phoneNumber.Value);
                // The session id is read straight from VerifyAddressData, while the transaction id
                // comes from the copy its setter stored.
                var outageResponse = await outageService.ReportUnAuthenticatedOutageAsync(VerifyAddressData.SessionId, this.VerifyAddressData.Id, phoneNumerDigits, this.transactionId);
                this.IsActivityInProgress = false;

                if (outageResponse == true)
                {
                    this.outageReported = true;
                    await this.navigationService.NavigateToAsync("ConfirmationOutagePage", this.CompleteAddress);
                }
                else
                {
                    await this.ShowAlertDialog(Constants.ErrorMessage);
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                this.IsActivityInProgress = false;
                App.Telemetry.Error(ex, this.GetType(), "SendOutageVerifiedDetailsToServer");
                if (ex?.ErrorDetails?.Code == 204)
                {
                    this.outageReported = true;
                    await this.ShowAlertDialog(ex?.ErrorDetails?.Message ?? Constants.ErrorMessage, Constants.UserAlert, AppResources.OKParameter, async () =>
                    {
                        await this.NavigateToSigninAsync();
                    });
                }
                else
                {
                    await this.ShowAlertDialog(ex?.ErrorDetails?.Message ?? Constants.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                this.IsActivityInProgress = false;
                await this.ShowAlertDialog(AppResources.PhoneNumberError);
                App.Telemetry.Error(ex, this.GetType(), "SendOutageVerifiedDetailsToServer");
            }
        }

        /// <summary>
        /// Skips validation while the field holds no value, so an untouched field shows no error.
        /// </summary>
        public void OnPhoneNumberEditing()
        {
            if (this.phoneNumber.Value == null)
            {
                return;
            }

            this.phoneNumber.Validate();
        }

        /// <summary>
        /// Navigates to the outage confirmation page
        /// </summary>
        /// <returns>Navigates to the outage confirmation page</returns>
        public async Task NavigateToSigninAsync()
        {
            // Opens the same confirmation page as a successful report. It serves as the dialog
            // callback for the gas notice and for the 204 case.
            await this.navigationService.NavigateToAsync("ConfirmationOutagePage", this.CompleteAddress);
        }

        /// <summary>
        /// Add IsNotNullOrEmpty check to the ValidatableObject instance.
        /// </summary>
        /// <param name="fieldToBeValidated">string validatableObject instance.</param>
        /// <param name="validationMessage">Validation message if validation fails</param>
        private void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            // Appends, so rules run in the order they were added.
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        /// <summary>
        /// This function will reset all validation object and recreates the validation object
        /// </summary>
        public void ResetPage()
        {
            // Setting these through their properties also clears CompleteAddress and
            // AccountNumber.
            this.SelectedUsagePoint = null;
            this.VerifyAddressData = null;
            this.PhoneNumber = new ValidatableObject<string>();

            // Runs after the replacement, so the rules land on the new object now held in the
            // field.
            this.AddValidationRulesToPhoneNumber(this.phoneNumber);
        }

        /// <summary>
        /// Adds the validation rules for the phone number
        /// </summary>
        public void AddValidationRulesToPhoneNumber(ValidatableObject<string> phoneNumber)
        {
            // Clearing first stops repeated calls, such as from ResetPage, from stacking duplicate
            // rules. The formatting rule is added before the not-empty rule.
            phoneNumber.Validations.Clear();
            this.helper.AddFormattedPhoneNumberValidationRule(phoneNumber, 10, Constants.PhoneNumberValidationErrorMessage);
            this.AddIsNullOrEmptyRule(phoneNumber, AppResources.PhoneNumberRequiredMessage);
        }

        /// <summary>
        /// Gets or sets the CompleteAddress
        /// </summary>
        public string CompleteAddress
        {
            get
            {
                return this.completeAddress;
            }

            set
            {
                this.Set(ref this.completeAddress, value);
            }
        }

        /// <summary>
        /// Gets or sets the NotificationOptIn
        /// </summary>
        public bool NotificationOptIn
        {
            get
            {
                return this.notificationOptIn;
            }

            set
            {
                this.Set(ref this.notificationOptIn, value);
            }
        }

        /// <summary>
        /// Gets or sets the address ID
        /// </summary>
        public string AddressID
        {
            get
            {
                return this.addressID;
            }

            set
            {
                this.Set(ref this.addressID, value);
            }
        }

        /// <summary>
        /// Gets or sets the SessionId
        /// </summary>
        public string SessionID
        {
            get
            {
                return this.sessionId;
            }

            set
            {
                this.Set(ref this.sessionId, value);
            }
        }

        /// <summary>
        /// Gets or sets the TransactionId
        /// </summary>
        public string TransactionID
        {
            get
            {
                return this.transactionId;
            }

            set
            {
                this.Set(ref this.transactionId, value);
            }
        }

        /// <summary>
        /// Gets or sets the AccountNumberUsagePointMapperInstance
        /// </summary>
        public AccountNumberUsagePointMapper SelectedUsagePoint
        {
            get
            {
                return this.usageCompleteAddress;
            }

            set
            {
                // Set runs before any formatting, and a null value clears the address text and the
                // account number.
                this.Set(ref this.usageCompleteAddress, value);
                if (this.usageCompleteAddress == null)
                {
                    this.CompleteAddress = string.Empty;
                    this.AccountNumber = string.Empty;
                    return;
                }

                // The address must contain a comma; without one, IndexOf returns -1 and Substring
                // throws ArgumentOutOfRangeException. For example, "12 Main St, Springfield 12345"
                // gives "12 Main St" and "Springfield 12345" on two lines.
                int firstCommaAfterAddress = value.UsagePointValue.CompleteAddress.IndexOf(',');
                string streetAddress = value.UsagePointValue.CompleteAddress.Substring(0, firstCommaAfterAddress).Trim();
                string cityAndZip = value.UsagePointValue.CompleteAddress.Substring(firstCommaAfterAddress + 1).Trim();
                this.CompleteAddress = streetAddress + Environment.NewLine + cityAndZip;
                this.AccountNumber = value.AccountNumber;
            }
        }

        /// <summary>
        /// Gets or sets the VerifyAddressData
        /// </summary>
        public LegacyVerifyAddressInfo VerifyAddressData
        {
            get
            {
                return this.verifyAddressData;
            }

            set
            {
                this.Set(ref this.verifyAddressData, value);
                // A null clears only CompleteAddress; AddressID, SessionID and TransactionID keep
                // their previous values.
                if (this.verifyAddressData == null)
                {
                    this.CompleteAddress = string.Empty;
                    return;
                }

                // Format the string for viewing
                string streetAddressView = this.verifyAddressData.Address.Line1?.Trim()
                    + " "
                    + this.verifyAddressData.Address.Line2?.Trim()
                    + ",";

                // Missing parts become empty through ?. and concatenation. With Line1 "5 Oak Rd",
                // no Line2, City "Town" and zip "11111", the text is "5 Oak Rd ," and then "Town,
                // 11111" on the next line.
                string cityAndZipView = this.verifyAddressData.Address.City?.Trim()
                    + ", "
                    + this.verifyAddressData.Address.ZipOrPostalCode?.Trim();

                this.CompleteAddress = streetAddressView + Environment.NewLine + cityAndZipView;
                this.AddressID = this.verifyAddressData.Id;
                this.SessionID = this.verifyAddressData.SessionId;
                // The transaction id copied here is what SendOutageVerifiedDetailsToServer sends.
                this.TransactionID = this.verifyAddressData.TransactionId;
            }
        }

        /// <summary>
        /// Gets or sets the PhoneNumber
        /// </summary>
        public ValidatableObject<string> PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            set
            {
                // The setter adds no rules; ResetPage adds them to the fresh object right after
                // setting it.
                this.Set(ref this.phoneNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the Text Notification Switch
        /// </summary>
        public bool IsTextNotificationAccepted
        {
            get { return this.isTextNotificationAccepted; }
            set { this.Set(ref this.isTextNotificationAccepted, value); }
        }

        /// <summary>
        /// Gets or set the AccountNumber
        /// </summary>
        public string AccountNumber
        {
            get { return this.accountNumber; }
            set { this.Set(ref this.accountNumber, value); }
        }

        /// <summary>
        /// Gets or sets the Text Change Command
        /// </summary>
        public System.Windows.Input.ICommand TextChangeCommand { get; set; }

        /// <summary>
        /// Gets or sets the Edit Phone Numbers Command
        /// </summary>
        public System.Windows.Input.ICommand EditPhoneNumbersCommand { get; set; }

        /// <summary>
        /// Gets or sets the Validate Phone Number Command
        /// </summary>
        public System.Windows.Input.ICommand ValidatePhoneNumberCommand { get; set; }
    }
}
