/*
 * Drives a page where a signed-in customer confirms or changes the email address to verify. On
 * appearing, it resets the email rules, checks connectivity and loads the profile, then fills the
 * email field with the profile address. Editing the email re-validates it and shows a confirmation
 * field only when the text differs from the profile address; edits to that field are checked
 * against the email. Submitting sends the trimmed, lower-cased address to the authentication
 * service and, on success, signs the user out toward a greeting page; cancelling signs out toward
 * the landing page. Leaving the page clears both fields and the flags.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.UserPreference;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class EmailVerificationViewModel : ExtendedViewModelBase
    {
        #region Class Prop

        /// <summary>
        /// Copy of the profile's email address taken in LoadData, the same value written into
        /// Email.
        /// </summary>
        private string emailCustomer;
        private bool canEnableSubmitButton = true;
        private MobContactPageItem _ContactModel = new MobContactPageItem();
        /// <summary>
        /// True when the entered email differs from the profile address; it makes the confirmation
        /// field shown and required at submit.
        /// </summary>
        private bool isEnableConfirmEmail;
        /// <summary>
        /// Both validatable fields are created up front, so the edit handlers and submit can read
        /// Value and Validations before any binding replaces them.
        /// </summary>
        private ValidatableObject<string> verifyEmail = new ValidatableObject<string>();
        private ValidatableObject<string> email = new ValidatableObject<string>();
        private INotificationService _notificationService;
        private IAuthenticationService _authenticationService;

        private ICustomerService customerService;
        private IAppManager appManager;
        private IAccountService accountService;
        private ICredentialsService credentialsService;
        private IHelper helper;
        public RelayCommand ValidateVerifyEmailCommand { get; set; }

        public RelayCommand ValidateEmailCommand { get; set; }

        public RelayCommand EVSubmitCommand { get; set; }

        public RelayCommand EVCancelCommand { get; set; }

        /// <summary>
        /// Filled by GetProfile; UpdateStatusOfSubmitButton compares the entered email against its
        /// EmailAddress, and a null profile means every non-blank entry counts as a change.
        /// </summary>
        public ProfileInfo CurrentProfile { get; set; }

        #endregion

        public EmailVerificationViewModel(
           IDalsalinNavigationService navigationService,
          IDialogService dialogService,
           INotificationService notificationService,
           IAuthenticationService authenticationService,
           ICustomerService customerService,
           IAccountService accountService,
            IAppManager appManager,
           ICredentialsService credentialsService,
           IHelper helper)
: base(navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            this.customerService = customerService;
            this.accountService = accountService;
            this.appManager = appManager;
            this.credentialsService = credentialsService;
            this.helper = helper;
            this._notificationService = notificationService;
            this.navigationService = navigationService;
            // RelayCommand takes a plain Action, so the async lambdas below run fire-and-forget:
            // the command returns before the awaited submit or cancel work finishes.
            ValidateVerifyEmailCommand = new RelayCommand(() => { OnVerifyEmailEdited(); });

            ValidateEmailCommand = new RelayCommand(() => { OnEmailEdited(); });

            EVSubmitCommand = new RelayCommand(async () => { await OnSubmitButtonPressed(); });

            EVCancelCommand = new RelayCommand(async () => { await OnCancelButtonPressed(); });

            // Starts with the confirmation field hidden; it only appears after an email edit that
            // differs from the profile address.
            IsEnableConfirmEmail = false;
            CanEnableSubmitButton = true;
        }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // Rules are rebuilt before loading on every appearance, because
            // AddValidationRulesToEmail clears any earlier rules first.
            AddValidationRulesToEmail();
            
            await this.OnLoadInitializer(true);
        }

        public override async Task OnDisappearingAsync()
        {
            // Clears the entered values and restores the initial flags, so the next appearance
            // starts from the profile address again; the rule lists are left as they are.
            verifyEmail.Value = null;
            email.Value = null;
            IsEnableConfirmEmail = false;
            CanEnableSubmitButton = true;
            // Awaiting a completed task only keeps the async override's signature.
            await Task.FromResult(0);
        }

        #region Prop

        public ValidatableObject<string> Email
        {
            get { return email; }
            set { this.Set(ref email, value); }
        }

        public ValidatableObject<string> VerifyEmail
        {
            get { return verifyEmail; }
            set { this.Set(ref verifyEmail, value); }
        }

        public bool CanEnableSubmitButton
        {
            get { return canEnableSubmitButton; }

            set { this.Set(ref canEnableSubmitButton, value); }
        }

        public bool IsEnableConfirmEmail
        {
            get { return isEnableConfirmEmail; }

            set { this.Set(ref isEnableConfirmEmail, value); }
        }

        #endregion

        #region Methods

        private async Task OnCancelButtonPressed()
        {
            // The string is the destination page key passed to the helper's sign-out.
            await LogOut("LandingPage");
        }

        private async Task OnSubmitButtonPressed()
        {
            // Submit goes ahead only if the email passes its rules. If the confirmation field is
            // shown, it must also be non-blank, pass its own rules and equal the email ignoring
            // case; any other case falls through to the confirm-email error at the end.
            if (Email.Validate())
            {
                if ((!IsEnableConfirmEmail) ||
                    (IsEnableConfirmEmail && !string.IsNullOrWhiteSpace(verifyEmail.Value) &&
                     verifyEmail.Validate() && Email.Value.Equals(VerifyEmail.Value, StringComparison.CurrentCultureIgnoreCase)))
                {
                    var returnValue = false;
                    try
                    {
                        returnValue = await this._authenticationService.StartEmailVerification(Email.Value.Trim().ToLower());
                        if (returnValue)
                        {
                            // A true result signs the user out and navigates to the greeting page;
                            // a false result only shows the negative alert and keeps the user
                            // here.
                            await LogOut("EmailVerificationGreeting");
                        }
                        if (!returnValue)
                        {
                            await ShowAlertDialog(AppResources.EmailVerificationValidationNegative,
                            AppResources.EmailVerificationHeading);
                        }
                    }
                    catch (HttpRequestExceptionEx ex)
                    {
                        // A bad request gets the exceed-requests alert only when its message
                        // contains the resource text for that case. Any other bad request drops
                        // through to the generic message below.
                        if (ex.HttpCode == HttpStatusCode.BadRequest)
                        {
                            if (ex.Message?.IndexOf(AppResources.EmailVerificationExceedRequestsCheck) >= 0)
                            {
                                await ShowAlertDialog(AppResources.EmailVerificationExceedRequests);
                                return;
                            }
                        }

                        if (ex.HttpCode == HttpStatusCode.Unauthorized)
                        {
                            await ShowAlertDialog(
                                "Sorry, the username and/or password you entered does not match our records. Please try again.");
                            return;
                        }

                        // Prefers the server's error detail message and falls back to a fixed
                        // system-issue text.
                        await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                    }
                    catch (ServiceAuthenticationException authError)
                    {
                        await ShowAlertDialog(
                            "Sorry, the username and/or password you entered does not match our records. Please try again.");
                        App.Telemetry.Error(authError, GetType());
                    }
                    catch (Exception ex)
                    {
                        // The negative alert is shown only if the service had not already returned
                        // true; either way the exception goes to telemetry.
                        if (!returnValue)
                        {
                            await ShowAlertDialog(AppResources.EmailVerificationValidationNegative, AppResources.EmailVerificationHeading);
                        }
                        App.Telemetry.Error(ex, GetType());
                    }

                    // Returns here on every path through the try block, so the confirm-email error
                    // below is reached only when the checks above fail.
                    return;
                }
            }

            await ShowAlertDialog(AppResources.EmailVerificationConfirmEmailError, AppResources.EmailVerificationHeading);
        }

        private void OnEmailEdited()
        {
            // A missing or blank email is ignored: it is not trimmed or validated, and the
            // confirmation state is not updated.
            if (Email == null || (Email != null && string.IsNullOrWhiteSpace(Email.Value)))
            {
                return;
            }
            // Writes the trimmed text back into the field, so the validation rules and the profile
            // comparison see no surrounding spaces.
            Email.Value = email.Value.Trim();
            // Rules are added lazily in case the field's rule list is empty, for example when an
            // edit fires before OnAppearingAsync has run.
            if (!string.IsNullOrEmpty(Email.Value) && Email.Validations.Count == 0)
            {
                AddValidationRulesToEmail();
            }

            // UpdateStatusOfSubmitButton clears the confirmation field's rules. Calling
            // OnVerifyEmailEdited next rebuilds them with the email's new text, so the match rule
            // never compares against an old address.
            UpdateStatusOfSubmitButton(Email);
            this.OnVerifyEmailEdited();
        }

        private void OnVerifyEmailEdited()
        {
            // Blank confirmation input is skipped, so required-field errors for it show up only
            // through Validate at submit.
            if (verifyEmail == null || (verifyEmail != null && string.IsNullOrWhiteSpace(verifyEmail.Value)))
            {
                return;
            }

            VerifyEmail.Value = verifyEmail.Value.Trim();
            if (!string.IsNullOrEmpty(VerifyEmail.Value))
            {
                if (VerifyEmail.Validations.Count == 0)
                {
                    // The match rule takes Email.Value as a string at the moment it is added. It
                    // is re-added whenever the rules are cleared, which happens on each email
                    // edit.
                    this.AddValidationRulesToVerifyEmail();
                }

                VerifyEmail.Validate();
            }
        }

        /// <summary>
        /// Assign validation rule to control.
        /// </summary>
        private void AddValidationRulesToEmail()
        {
            Email.Validations.Clear();

            this.helper.AddIsNullOrEmptyRule(Email, Constants.EmailRequiredMessage);
            this.helper.AddRegexPatternMatchRule(Email, Constants.EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        private void AddValidationRulesToVerifyEmail()
        {
            VerifyEmail.Validations.Clear();
            this.helper.AddIsNullOrEmptyRule(VerifyEmail, Constants.EmailRequiredMessage);
            // The expected text is the email value at this call, not a live link to the Email
            // field.
            this.helper.AddTextMatchRule(VerifyEmail, Constants.EmailValidationMatchingErrorMessage, Email.Value);
        }

        private void UpdateStatusOfSubmitButton(ValidatableObject<string> sourceEmailControl)
        {
            try
            {
                // Value is trimmed without a null check, so a null Value throws here and the catch
                // below only logs it.
                if (sourceEmailControl != null &&
                    !string.IsNullOrWhiteSpace(sourceEmailControl.Value.Trim()))
                {
                    sourceEmailControl.Validate();
                    // Errors and rules on the confirmation field are wiped on each email edit.
                    // This stops a mismatch shown against the previous email from sticking to the
                    // new one.
                    VerifyEmail.Errors.Clear();
                    VerifyEmail.Validations.Clear();
                    if (sourceEmailControl.Value.Equals(CurrentProfile?.EmailAddress,
                        StringComparison.CurrentCultureIgnoreCase))
                    {
                        IsEnableConfirmEmail = false;
                        VerifyEmail.Value = null;                        
                        VerifyEmail.IsValid = true;
                    }
                    else
                    {
                        IsEnableConfirmEmail = true;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        private async Task GetProfile(bool useCache = true)
        {
            try
            {
                // The resource-string comparison is true exactly when the network state manager
                // reports no connection.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    // When offline, CurrentProfile keeps its previous value and no exception is
                    // raised.
                    return;
                }
                CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, GetType());
                // Both catch blocks log and then rethrow, so the caller decides what alert the
                // user sees.
                throw;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
                throw;
            }
        }

        private async Task LogOut(string destinationPageKey, bool showModelWindow = false)
        {
            // The busy flag covers the whole sign-out; "EmailVerification" is passed as the source
            // page name next to the destination key.
            IsActivityInProgress = true;
            
            await this.helper.PerformSignoutAsync("EmailVerification", destinationPageKey);
            IsActivityInProgress = false;
        }

        private async Task LoadData()
        {
            // Loads with the cached profile allowed, the default of GetProfile.
            await GetProfile();

            if (CurrentProfile != null)
            {
                emailCustomer = CurrentProfile?.EmailAddress;
                // Filling the field in code does not run OnEmailEdited, so the confirmation field
                // stays hidden until the user edits the email.
                Email.Value = emailCustomer;
                
            }
        }

        /// <summary>
        /// This is asynchronous method invokes on page load. With this method
        /// Need to get requested data for appropriate page view, without freezing UI
        /// need show error message, if error occured.        
        /// </summary>
        private async Task OnLoadInitializer(bool useCache = true)
        {
            try
            {
                            
                // The inner try turns load failures into alerts: HTTP errors show the server's
                // detail message, and other errors show a fixed text and go to telemetry. Nothing
                // escapes to the page lifecycle.
                try
                {
                    // Repeats the connectivity check that GetProfile also makes, so an offline
                    // device gets one alert here and no profile request is made.
                    if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                    {
                        await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                        return;
                    }
                                
                    await LoadData();
                }
                catch (HttpRequestExceptionEx ex)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
                    return;
                }
                catch (Exception error)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
                    App.Telemetry.Error(error, GetType());
                    return;
                }
            }
            finally
            {
                // Resets the busy flag on every exit, including the offline return and the error
                // paths.
                IsActivityInProgress = false;
            }
        }
        #endregion
    }
}
