/*
 * Drives the forgot-password form. The username field gets a required rule and a pattern rule in
 * the constructor. NextCommand calls SendAccountDetailsToServer only when that field is valid.
 * SendAccountDetailsToServer checks connectivity, asks the authentication service to recover the
 * password, and then either navigates to ForgotPasswordSuccessPopup or shows an alert. The Email
 * field has no rules unless AddValidationRulesToEmail is called. IsActivityInProgress is raised
 * when Next is pressed and set back to false once the call returns.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using static DALSALIN.Mobile.Utilities.Constants;

namespace DALSALIN.Mobile.ViewModels
{
    public class ForgotPasswordViewModel : ExtendedViewModelBase, IForgotPasswordViewModel
    {
        private readonly IAuthenticationService authenticatedService;
        private ValidatableObject<string> email = new ValidatableObject<string>();
        private ValidatableObject<string> username = new ValidatableObject<string>();

        public ValidatableObject<string> Email
        {
            get { return email; }
            set
            {
                Set(ref email, value);
            }
        }
        public ValidatableObject<string> UserName
        {
            get { return username; }
            set
            {
                Set(ref username, value);
            }
        }
        public CreateAccountInfo AccountInfo { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ValidateEmailEditingCommand { get; set; }
        public ICommand ValidateUserNameCommand { get; set; }

        /// <summary>
        /// Becomes true only after the service reports success, just before navigating. Neither
        /// ResetPage nor OnCancelClicked resets it.
        /// </summary>
        public bool IsSuccess { get; set; }

        public ForgotPasswordViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAuthenticationService authenticatedService) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.authenticatedService = authenticatedService;
            NextCommand = new Command(OnNextClicked);
            CancelCommand = new Command(OnCancelClicked); 
            ValidateUserNameCommand = new Command(ValidateUserName);
            ValidateEmailEditingCommand = new Command(OnEmailEditing);
            // Only the username rules are added here.
            AddValidationRulesToUsername();
        }

        /// <summary>
        /// Replaces the username object with a new, empty one, dropping the typed value and any
        /// validation state the old object held.
        /// </summary>
        public void OnCancelClicked()
        {
            UserName = new ValidatableObject<string>();
        }
        /// <summary>
        /// The fresh object gets the required and pattern rules added again.
        /// </summary>
        public void ResetPage()
        {
            UserName = new ValidatableObject<string>();
            AddValidationRulesToUsername();
        }
        /// <summary>
        /// Declared async void because Command takes a plain Action. SendAccountDetailsToServer
        /// handles HttpRequestExceptionEx and any other Exception itself.
        /// </summary>
        public async void OnNextClicked()
        {
            IsActivityInProgress = true;

            // When the field is not valid, the server is not called and Validate runs instead, so
            // the field's error messages are produced for the view.
            if (username.IsValid == true)
            {
                await SendAccountDetailsToServer();
            }
            else
            {
                IsActivityInProgress = false;
                username.Validate();
            }
            IsActivityInProgress = false;
        }



        /// <summary>
        /// Ends without rethrowing on every path shown, and reports each outcome through navigation
        /// or an alert dialog.
        /// </summary>
        async Task SendAccountDetailsToServer()
        {
            try
            {
                // The ternary maps IsConnected to one of two resource strings and compares the
                // result with the not-connected one. The offline branch therefore runs whenever
                // IsConnected is not true, and it shows the connectivity alert without calling the
                // server.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected == true ? AppResources.NetworkConnected : AppResources.NetworkNotConnected)
                == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                }
                else
                {
                    // Sends username.Value as entered. A true result leads to the success popup,
                    // and a false one leads to a fixed alert asking the user to call Customer
                    // Service.
                    bool isRecovered = await authenticatedService.ForgetPassword_Micro(username.Value);
                    // Cleared before navigating or alerting, so the busy indicator is not left
                    // showing behind the popup or dialog.
                    IsActivityInProgress = false;
                    if (isRecovered)
                    {
                        IsSuccess = true;
                        await navigationService.NavigateToAsync("ForgotPasswordSuccessPopup");
                        return;
                    }
                    else
                    {
                        await ShowAlertDialog("We were not able to recover your password. Please call Customer Service for assistance.");
                        return;
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), nameof(SendAccountDetailsToServer));
                // A server error whose code equals ForgotUserPasswordCode gets an alert with a
                // sign-in action that goes to LandingPage, and any other HTTP error gets a plain
                // alert. Both show the server's message, or a generic system-issues text when
                // ErrorDetails or its Message is null.
                if (ex != null && ex.ErrorDetails?.Code == ForgotUserPasswordCode)
                {
                    await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", UserAlert, AppResources.ExistingUserSignInParameter, async () => await NavigateToSigninAsync());
                    return;
                }
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                return;
            }
            catch (Exception ex)
            {
                // Any other exception gets the generic system-issues alert and is logged to
                // telemetry.
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(ex, GetType(), nameof(SendAccountDetailsToServer));
                return;
            }
        }

        public async Task NavigateToSigninAsync()
        {
            await navigationService.NavigateToAsync("LandingPage");
        }

        #region Validations     
        public void AddValidationRulesToEmail()
        {
            AddIsNullOrEmptyRule(email, EmailRequiredMessage);
            AddRegexPatternMatchRule(email, EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }
        private void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        private void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string> { ValidationMessage = validationMessage, RegexPatternTobeMatched = regexPatternToBeMatched });
        }

        public void OnEmailEditing()
        {
            email.Validate();
        }

        /// <summary>
        /// Goes through the UserName property, which reads the same backing field that
        /// OnNextClicked checks.
        /// </summary>
        public void ValidateUserName()
        {
            UserName.Validate();
        }

        /// <summary>
        /// The lookahead limits the whole value to 6 to 50 characters, and the body allows only
        /// letters, digits and the symbols # % $ ^ &amp; @ ! _ . -. So "john.doe" passes, "jo_1"
        /// fails on length, and "john doe" fails on the space.
        /// </summary>
        public void AddValidationRulesToUsername()
        {
            AddIsNullOrEmptyRule(username, UserNameRequiredMessage);
            AddRegexPatternMatchRule(username, UserNameValidationErrorMessage, "^(?=.{6,50}$)([A-Za-z0-9#%$^&@!_.-]+)$");
        }
        #endregion
    }
}
