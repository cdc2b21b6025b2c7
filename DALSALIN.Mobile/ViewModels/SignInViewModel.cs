/*
 * Drives the sign-in screen by binding validatable username and password fields, checking them,
 * and running the sign-in flow when the SignIn command fires. UserSignInAsync checks connectivity
 * and calls the authentication service, then asks CheckForMoreThanFiveContractAccounts which
 * branch to take. In the normal branch it saves the remember-me choice, navigates, runs
 * post-authentication setup, syncs push-notification enrollment and may prompt for biometric
 * authentication. InitializeAsync fills in biometric availability unless the page was reached by
 * redirection. Persistent preferences live in Settings, the push token in GlobalSetting.Instance
 * and loaded accounts in AppSession, so this view model reads and changes state that outlives it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.Utilities;
using DALSALIN.Mobile.Interfaces.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Authentication;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    ///   A view model for our sign in UI
    /// </summary>
    public class SignInViewModel : ExtendedViewModelBase, ISignInViewModel
    {
        private readonly IAccountService accountService;
        private readonly ICustomerService customerService;
        private readonly IAuthenticationService authenticateService;
        private readonly IPushNotificationDevice pushNotificationDevice;
        private readonly IOutagesNotificationTimerActivity outagesNotificationTimerActivity;
        private readonly IAppManager appManager;
        private readonly IHelper helper;
        private readonly ICredentialsService credentialsService;
        /// <summary>
        /// Assigned last in the constructor and used by SetupBiometricAuthenticationAsync,
        /// DoBiometricAuthenticationAsync and the biometric step of UserSignInAsync to check
        /// availability, read the device name and run the prompt.
        /// </summary>
        private readonly IBiometricAuthenticationService _biometricAuthentication;

        /// <summary>
        /// Read only in the LessThanOrEqualToFive branch of UserSignInAsync, where it is copied
        /// into Settings.IsOptedForRememberMe.
        /// </summary>
        private bool isRememberMeEnabled;

        #region Commands

        /// <summary>
        ///   Gets or sets the SignInCommand first command i.e. SignIn
        /// </summary>
        public RelayCommand SignIn { get; set; }

        /// <summary>
        ///   Gets or sets the ForgotUsernameCommand command
        /// </summary>
        public RelayCommand ForgotUsername { get; set; }

        /// <summary>
        ///   Gets or sets the ForgotPasswordCommand command
        /// </summary>
        public RelayCommand ForgotPassword { get; set; }

        /// <summary>
        ///   Gets or sets the RegisterCommand fourth command i.e. Create An Account
        /// </summary>
        public RelayCommand CreateAccount { get; set; }

        /// <summary>
        ///   Gets or sets the ValidateUserNameCommand command for Binding to the signIn view.
        /// </summary>
        public RelayCommand ValidateUserNameCommand { get; set; }

        /// <summary>
        ///   Gets or sets the ValidatePasswordCommand command for Binding to the signIn view.
        /// </summary>
        public RelayCommand ValidatePasswordCommand { get; set; }

        #endregion Commands

        #region Validations

        /// <summary>
        ///   user name is of type ValidatableObject string, binding with sign-in view
        /// </summary>
        private ValidatableObject<string> userName = new ValidatableObject<string>();

        /// <summary>
        ///   password is of type ValidatableObject string, binding with sign-in view
        /// </summary>
        private ValidatableObject<string> password = new ValidatableObject<string>();

        /// <summary>
        /// Where a successful sign-in leads; when it is null or has an empty DestinagePage, sign-in
        /// goes to "HomePage". Email verification overwrites whatever was set here.
        /// </summary>
        private NavigationInfo destinationPage;

        /// <summary>
        /// Seeded from Settings.IsBiometricAuthEnabled when biometrics are available and forced
        /// false otherwise; when true, a successful sign-in ends with a biometric prompt.
        /// </summary>
        private bool _useBiometricAuth;

        private bool _isBiometricAuthAvailable;

        /// <summary>
        /// Default label, replaced by "Use " plus the device's biometric name once
        /// SetupBiometricAuthenticationAsync finds biometrics available.
        /// </summary>
        string _biometricAuthTypeText = "Use Fingerprint ID";

        public ValidatableObject<string> UserName
        {
            get
            {
                return this.userName;
            }

            set
            {
                // MvvmLight's Set stores the value and raises PropertyChanged only when it
                // differs, so the bound view refreshes on replacement of the whole validatable
                // object.
                this.Set(ref this.userName, value);
            }
        }

        public ValidatableObject<string> Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.Set(ref this.password, value);
            }
        }

        public bool IsRememberMeEnabled
        {
            get
            {
                return this.isRememberMeEnabled;
            }

            set
            {
                this.Set(ref this.isRememberMeEnabled, value);
            }
        }

        public NavigationInfo DestinationNavInfo
        {
            get
            {
                return this.destinationPage;
            }

            set
            {
                this.Set(ref this.destinationPage, value);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; set to true only in the
        /// LessThanOrEqualToFive branch and never reset by this class.
        /// </summary>
        public bool IsSignInSuccess { get; set; }
        public bool UseBiometricAuth
        {
            get
            {
                return _useBiometricAuth;
            }

            set
            {
                Set(ref this._useBiometricAuth, value);
            }
        }

        public bool IsBiometricAuthAvailable
        {
            get
            {
                return _isBiometricAuthAvailable;
            }

            set
            {
                Set(ref this._isBiometricAuthAvailable, value);
            }
        }

        public string BiometricAuthTypeText
        {
            get { return _biometricAuthTypeText; }
            set { Set(ref this._biometricAuthTypeText, value); }
        }

        #endregion Validations

        /// <summary>
        ///   Initializes a new instance of the <see cref="SignInViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">
        ///   The navigation service for navigating to different pages.
        /// </param>
        /// <param name="dialogService">
        ///   The dialog service for showing alerts to user.
        /// </param>
        /// <param name="accountService">
        ///   The account service.
        /// </param>
        public SignInViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, IAuthenticationService authenticationService,
                                    IOutagesNotificationTimerActivity outagesNotificationTimerActivity, IAppManager appManager, IHelper helper, ICredentialsService credentialsService, ICustomerService customerService
                                    , IPushNotificationDevice pushNotificationDevice
, IBiometricAuthenticationService biometricAuthentication)
         : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.customerService = customerService;
            this.authenticateService = authenticationService;
            this.appManager = appManager;
            this.pushNotificationDevice = pushNotificationDevice;
            this.helper = helper;
            this.outagesNotificationTimerActivity = outagesNotificationTimerActivity;
            // The constructor only stores dependencies and builds commands; biometric setup waits
            // for InitializeAsync.
            this.credentialsService = credentialsService;

            // Each async command wraps its method in an async lambda, so the command returns as
            // soon as the first await yields rather than waiting for sign-in or navigation to
            // finish.
            this.SignIn = new RelayCommand(async () => await this.UserSignInAsync());
            this.CreateAccount = new RelayCommand(async () => await this.NavigateToCreateAccountAsync());
            this.ValidateUserNameCommand = new RelayCommand(() => this.ValidateUserName());
            this.ValidatePasswordCommand = new RelayCommand(() => this.ValidatePassword());
            this.ForgotUsername = new RelayCommand(async () => await this.NavigateForgotUsernameAsync());
            this.ForgotPassword = new RelayCommand(async () => await this.NavigateForgotPasswordAsync());
            // Rules must be attached before any Validate call; each call appends new rules, so
            // running this twice would add a duplicate check to each field.
            this.AddValidationRulesToUserNamePassword();
            _biometricAuthentication = biometricAuthentication;
        }

        public async override Task InitializeAsync(object navigationData)
        {
            await base.InitializeAsync(navigationData);
            // isRedirected is not set in this class; when it is true, biometric setup is skipped
            // entirely.
            if (isRedirected) //this is to prevent the second instance being executed in case of redirection from biometric authentication
            {
                return;
            }
            await SetupBiometricAuthenticationAsync();
        }

        private async Task SetupBiometricAuthenticationAsync()
        {
            // Only BiometricAvailability.Available counts; every other result is treated as
            // unavailable.
            var availability = await _biometricAuthentication.GetAvailabilityAsync(false);
            IsBiometricAuthAvailable = availability == BiometricAvailability.Available;
            if (IsBiometricAuthAvailable)
            {
                BiometricAuthTypeText = "Use " + await _biometricAuthentication.GetBiometricDeviceNameAsync();
                UseBiometricAuth = Settings.IsBiometricAuthEnabled;
            }
            else
            {
                // With no usable biometrics, the stored biometric and remember-me preferences are
                // both cleared, so a device that loses its sensor stops auto-enabling either.
                Settings.IsBiometricAuthEnabled = UseBiometricAuth = false;
                Settings.IsOptedForRememberMe = false;
            }
        }

        private async Task<bool> DoBiometricAuthenticationAsync(CancellationToken cancellationToken)
        {
            // Marked complete before the prompt runs, so the flag is true whether the user passes,
            // fails or cancels.
            Settings.BiometricAuthComplete = true;
            var biometricAuthSuccess = await _biometricAuthentication.AuthenticateAsync(cancellationToken);
            return biometricAuthSuccess.Authenticated;
        }

        public void ValidateUserName()
        {
            // IsOnAppearing suppresses validation while the page is appearing; only
            // ValidatePassword clears it, so username checks stay silent until password validation
            // has run once.
            if (!IsOnAppearing)
            {
                this.UserName.Validate();
            }
        }
        public void ValidatePassword()
        {
            if (!IsOnAppearing)
            {
                this.Password.Validate();
            }

            // Cleared after the check, so the first password validation after appearing is skipped
            // and every later one runs.
            IsOnAppearing = false;
        }

        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            // Appends a rule that fails on null or empty text with the given message; it does not
            // check for an existing rule.
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        public void AddValidationRulesToUserNamePassword()
        {
            AddIsNullOrEmptyRule(this.userName, Constants.UserNameRequiredMessage);
            AddIsNullOrEmptyRule(this.password, Constants.PasswordRequiredMessage);
        }

        public async Task UserSignInAsync()
        {
            // The || short-circuits: if the username fails, the password is not validated, so only
            // the username error shows until it is filled in.
            if (!this.UserName.Validate() || !this.Password.Validate())
            {
                return;
            }

            try
            {
                this.IsActivityInProgress = true;
                // Resolved from the locator on every sign-in; with no connection the user gets an
                // alert and the method returns before any network call.
                var networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();
                string networkStateMessage = networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (!networkStateManager.IsConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    this.IsActivityInProgress = false;
                    return;
                }
                // Any pending email-verification state is cleared before authenticating.
                Settings.PendingEmailVerification = null;

                // The username is trimmed at the end and lowercased, the password only
                // end-trimmed; for example "Jane.Doe  " becomes "jane.doe", while leading spaces
                // are kept in both.
                var validSignIn = await authenticateService.MainSignIn(this.UserName.Value.TrimEnd().ToLower(), this.Password.Value.TrimEnd());

                // Stays Unknown when sign-in fails, although the switch is only reached after a
                // valid sign-in.
                var moreThanFiveAccounts = MoreFiveAccountsStatus.Unknown;

                if (validSignIn)
                {
                    moreThanFiveAccounts = await CheckForMoreThanFiveContractAccounts();
                    switch (moreThanFiveAccounts)
                    {
                        case MoreFiveAccountsStatus.MoreThanFive:
                            this.IsActivityInProgress = false;
                            // Too many accounts: a dialog offers the website or cancel, and its
                            // callback logs out either way. Stored credentials are deleted once
                            // the dialog call returns.
                            await ShowAlertDialog(Constants.MoreThanFiveContractAccountsMessage, Constants.VisitDALSALINWebSiteButtonText, Constants.CancelButtonText, Constants.AlertTitle, async obj => await MoreThanFiveContractAccountsCallbackAsync(obj));
                            credentialsService.DeleteCredentials();
                            break;
                        case MoreFiveAccountsStatus.Unknown:
                            this.IsActivityInProgress = false;
                            // The account lookup failed, so the user sees a generic error and
                            // stored credentials are deleted, leaving them signed out of this
                            // flow.
                            await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty);
                            credentialsService.DeleteCredentials();
                            break;
                        case MoreFiveAccountsStatus.LessThanOrEqualToFive:
                            if (this.IsRememberMeEnabled)
                            {
                                Settings.IsOptedForRememberMe = true;
                            }
                            else
                            {
                                Settings.IsOptedForRememberMe = false;
                            }

                            this.IsSignInSuccess = true;
                            // When the feature is on and the account still needs email
                            // verification, the destination is forced to "EmailVerification",
                            // replacing any page the caller requested.
                            if (FeatureToggle.Features.EmailVerification.Enabled && credentialsService.RequiresEmailVerification)
                            {
                                if (DestinationNavInfo == null)
                                {
                                    DestinationNavInfo = new NavigationInfo();
                                }
                                DestinationNavInfo.DestinagePage = "EmailVerification";
                                DestinationNavInfo.SelectedBarIcon = NavigationBarIconType.Home;
                            }
                            this.IsActivityInProgress = false;
                            if (this.DestinationNavInfo != null && !string.IsNullOrEmpty(DestinationNavInfo.DestinagePage))
                            {
                                // A ContactUsFormPage destination returns to the previous page
                                // instead of pushing a new one.
                                if (DestinationNavInfo.DestinagePage == "ContactUsFormPage")
                                {
                                    await navigationService.GoBackAsync();
                                }
                                else
                                {
                                    await this.navigationService.NavigateToAsync(this.DestinationNavInfo.DestinagePage);
                                }
                            }
                            else
                            {
                                await this.navigationService.NavigateToAsync("HomePage");
                            }
                            // Post-authentication setup runs after navigation has been awaited,
                            // not before.
                            this.appManager.SetupAfterAuthentication();
                            // If the OS has notifications turned off but a push token exists, the
                            // device is unenrolled; only on success are the registration flag and
                            // token cleared, so the next block then finds no token and skips
                            // enrollment.
                            if (!Xamarin.Forms.DependencyService.Get<IDeviceNotifications>().AreNotificationsEnabled() && !string.IsNullOrWhiteSpace(GlobalSetting.Instance.DeviceTokenForPush))
                            {
                                var isUnregistered = await pushNotificationDevice.Unenroll(GlobalSetting.Instance.DeviceTokenForPush);
                                if (isUnregistered)
                                {
                                    Settings.IsDeviceRegisteredForPush = false;
                                    GlobalSetting.Instance.DeviceTokenForPush = null;
                                }

                            }
                            // Enrollment happens only with a token, no existing registration and
                            // no pending email verification; a successful enrollment shows a
                            // dialog whose "Settings" choice opens NotificationsPage.
                            if (!string.IsNullOrWhiteSpace(GlobalSetting.Instance.DeviceTokenForPush) && !Settings.IsDeviceRegisteredForPush && !credentialsService.RequiresEmailVerification)
                            {
                                var isEnrolled = await pushNotificationDevice.Enroll(GlobalSetting.Instance.DeviceTokenForPush);

                                if (isEnrolled)
                                {
                                    Settings.IsDeviceRegisteredForPush = isEnrolled;

                                    await ShowAlertDialog(AppResources.PushNotificaitonPopupMessage, "Settings", "Ok", AppResources.PushNotificationPopupTitle, async _ => await this.NotificationSettingsButtonCallbackAsync(_));
                                }
                            }
                            // The biometric prompt runs only after navigation and push handling.
                            // Success turns on both biometric sign-in and remember-me, and failure
                            // leaves both settings unchanged.
                            if (UseBiometricAuth)
                            {
                                var success = await DoBiometricAuthenticationAsync(CancellationToken.None);
                                if (success)
                                {
                                    Settings.IsBiometricAuthEnabled = true;
                                    Settings.IsOptedForRememberMe = true;
                                    var biometricDeviceName = await _biometricAuthentication.GetBiometricDeviceNameAsync();
                                    // The flag is set before the dialog is shown, so the notice
                                    // appears at most once per install even if the dialog is
                                    // dismissed.
                                    if (!Settings.BiometricAuthSettingsDisplayed)
                                    {
                                        Settings.BiometricAuthSettingsDisplayed = true;
                                        await ShowAlertDialog("This can be changed in the Customer Information Settings.", AppResources.SettingsTitleText, AppResources.OKParameter, biometricDeviceName + " has been enabled.", async (gotoSettings) =>
                                        {
                                            // A true result pushes MyAccountPage and then
                                            // AccountInformationPage, in that order.
                                            if (gotoSettings)
                                            {
                                                await navigationService.NavigateToAsync("MyAccountPage");
                                                await navigationService.NavigateToAsync("AccountInformationPage");
                                            }
                                        });
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Invalid credentials clear the busy flag before alerting; this path does not
                    // delete stored credentials.
                    this.IsActivityInProgress = false;
                    await this.ShowAlertDialog("Sorry, the username and/or password you entered does not match our records. Please try again.");
                }
            }
            catch (ServiceAuthenticationException ex)
            {
                // Authentication failures from the service are logged and shown with the same
                // message as a rejected password.
                App.Telemetry.Error(ex, this.GetType(), nameof(this.UserSignInAsync));
                await this.ShowAlertDialog("Sorry, the username and/or password you entered does not match our records. Please try again.");
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.UserSignInAsync));
                // A 400 response shows the exception's own message, a 401 the credentials-mismatch
                // text, and any other status the server's error-detail message or, when that is
                // null, the generic system-issue text.
                if (ex.HttpCode == HttpStatusCode.BadRequest)
                {
                    await this.ShowAlertDialog(ex.Message);
                }
                else if (ex.HttpCode == HttpStatusCode.Unauthorized)
                {
                    await this.ShowAlertDialog("Sorry, the username and/or password you entered does not match our records. Please try again.");
                }
                else
                {
                    await this.ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown as a generic system issue.
                App.Telemetry.Error(ex, this.GetType(), nameof(this.UserSignInAsync));
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }

            // Reached after every path, including the catch blocks, which do not clear the busy
            // flag themselves.
            this.IsActivityInProgress = false;
        }
        public async Task NavigateToCreateAccountAsync()
        {
            // Both create-account view models are cleared before navigation so entries from an
            // earlier attempt do not reappear.
            App.Locator.CreateAccountCredentialsViewModel.ResetContents();
            App.Locator.CreateAccountIdentityVM.ResetContents();

            await this.navigationService.NavigateToAsync("CreateAccountPage");
        }
        public async Task NavigateForgotUsernameAsync()
        {
            await this.navigationService.NavigateToAsync("ForgotUsernamePage");
        }
        public async Task NavigateForgotPasswordAsync()
        {
            await this.navigationService.NavigateToAsync("ForgotPasswordPage");
        }

        public async Task<MoreFiveAccountsStatus> CheckForMoreThanFiveContractAccounts()
        {
            try
            {
                // Loads the signed-in user's accounts with the stored auth token. A null response
                // leaves AppSession.Accounts as an empty list, whose count of 0 gives
                // LessThanOrEqualToFive.
                var accountRes = await accountService.GetAcountsAsync(credentialsService.AuthToken, false);
                Utilities.AppSession.Accounts = accountRes != null ? accountRes.Accounts : new List<AccountInfo>();
                Utilities.AppSession.ServiceNotification = accountRes?.Notification?.ToString();

                // Either the service's specific notification text or more than five accounts
                // counts as too many; six accounts give MoreThanFive, while five give
                // LessThanOrEqualToFive unless that text arrives.
                if (string.Equals(Utilities.AppSession.ServiceNotification, "Please note: this app is optimized for five accounts or fewer. Only your oldest five accounts will be displayed.") || AppSession.Accounts.Count > 5)
                {
                    return MoreFiveAccountsStatus.MoreThanFive;
                }
                else
                {
                    return MoreFiveAccountsStatus.LessThanOrEqualToFive;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the service call, maps to Unknown without
                // logging; UserSignInAsync turns that into a generic error and deletes
                // credentials.
                return MoreFiveAccountsStatus.Unknown;
            }
        }

        /// <summary>
        /// Checking wheteher user has updated his/her phone numbers in create account flow.
        /// If it's not updated then we are showing popup to user once okay clicked next screen we ar pusing to phone number page in profile.
        /// </summary>
        public async Task CheckPhoneNumberUpdationStatusAndProceed()
        {
            // Runs only when the signed-in username matches the create-account username
            // case-insensitively, no update is yet recorded, and both a saved phone number and
            // phone type exist. Any exception, including one from ToLower on a null setting, is
            // caught and logged.
            try
            {
                //Checking whether user changed his/her phone numbers if user changed we are setting IsPhoneNumberUpdatedInCreateAccount = true in settings
                if (string.Equals(Settings.UserName.ToLower(), Settings.CreateAccountUserName.ToLower()) && !Settings.IsPhoneNumberUpdatedInCreateAccount && !string.IsNullOrEmpty(Settings.CreateAccountPhoneNumber) && !string.IsNullOrEmpty(Settings.CreateAccountPhoneType))
                {
                    // The profile is fetched only to see whether it already holds phone numbers; a
                    // null profile or an empty list takes the else branch.
                    var profileInfo = await customerService.GetProfileInfoAsync(credentialsService.AuthToken);
                    if (profileInfo?.PhoneNumbers != null && profileInfo?.PhoneNumbers?.Count > 0)
                    {
                        var updateResult = await helper.UpdateCreateAccountPhoneNumber(Settings.CreateAccountPhoneNumber, Settings.CreateAccountPhoneType, credentialsService.AuthToken);
                        // The helper's result is converted to a string and parsed as a bool; if it
                        // does not parse, the stored flag stays as it was.
                        if (bool.TryParse(Convert.ToString(updateResult), out bool result))
                        {
                            Settings.IsPhoneNumberUpdatedInCreateAccount = result;
                        }

                        if (Settings.IsPhoneNumberUpdatedInCreateAccount)
                        {
                            // Clearing the create-account username stops this check from matching
                            // on later calls. Subscribers then receive the saved number and type
                            // through the "CreateAccountPhoneNumbersUpdated" message.
                            Settings.CreateAccountUserName = string.Empty;
                            var legacyPhoneNumberInfo = new LegacyPhoneNumberInfo { Number = Settings.CreateAccountPhoneNumber, LocationCode = Settings.CreateAccountPhoneType };
                            MessagingCenter.Send(this, "CreateAccountPhoneNumbersUpdated", legacyPhoneNumberInfo);
                        }
                    }
                    else
                    {
                        /* if there are no phone numbers in the profileservice , could be the account has carried out peakrewards flow
                         * in such case we need to update the createaccount settings to ask the user to update phoneno ,since phone no
                         * is mandatory in account page.
                         */

                        this.Settings.IsPhoneNumberUpdatedInCreateAccount = true;
                        // Clearing the username here too means this check will not run again for
                        // this account.
                        Settings.CreateAccountUserName = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.CheckPhoneNumberUpdationStatusAndProceed));

            }
        }

        /// <summary>
        /// Receives the push-notification dialog's result; only a true value opens
        /// NotificationsPage.
        /// </summary>
        public async Task NotificationSettingsButtonCallbackAsync(bool hasChosenToVisit)
        {
            if (hasChosenToVisit)
            {
                await navigationService.NavigateToAsync("NotificationsPage");
            }
        }

        public async Task MoreThanFiveContractAccountsCallbackAsync(bool isChooseToVisit)
        {
            // The user is logged out whichever button was chosen. Choosing to visit opens the
            // website URL first, then both paths go to the landing page.
            this.authenticateService.LogOut();
            if (isChooseToVisit)
            {
                await helper.OpenUrlAsync(GlobalSetting.Instance.DALSALINWebSiteUrl);
                // NavigateToLandingPage is reached through a cast to the concrete
                // NavigationService, so an injected service of another type would make this cast
                // throw.
                await ((NavigationService)this.navigationService).NavigateToLandingPage();
            }
            else
            {
                await ((NavigationService)this.navigationService).NavigateToLandingPage();
            }
        }
    }
}
