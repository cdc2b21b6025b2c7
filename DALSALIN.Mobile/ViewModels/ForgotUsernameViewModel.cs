/*
 * Drives the forgot-username form. The email field gets a required rule and an email pattern rule
 * in the constructor, and again whenever Cancel or ResetPage replaces it. SubmitCommand passes
 * only a valid email to SendAccountDetailsToServer. That method checks connectivity, asks the
 * authentication service to recover the username, and navigates to ForgotUsernameSuccessPopup on
 * success or shows an alert otherwise. IsActivityInProgress is raised on submit and cleared in the
 * finally block whatever the outcome.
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
    public class ForgotUsernameViewModel : ExtendedViewModelBase, IForgotUsernameViewModel
    {
        private readonly IAuthenticationService authenticatedService;
        private ValidatableObject<string> email = new ValidatableObject<string>();

        public ValidatableObject<string> Email
        {
            get { return email; }
            set
            {
                Set(ref email, value);
            }
        }
        
        public ICommand SubmitCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ValidateEmailEditingCommand { get; set; }

        /// <summary>
        /// Becomes true only after a successful recovery call, right before navigating to the
        /// success popup.
        /// </summary>
        public bool IsSuccess { get; set; }
        
        public ForgotUsernameViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAuthenticationService authenticatedService) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.authenticatedService = authenticatedService;
            SubmitCommand = new Command(OnSubmitClicked);
            CancelCommand = new Command(OnCancelClicked); 
            ValidateEmailEditingCommand = new Command(OnEmailEditing);
            // The rules belong to the field object that exists now, so replacing Email means
            // adding them again, as OnCancelClicked and ResetPage do.
            AddValidationRulesToEmail();
        }

        /// <summary>
        /// Clears the entered email by swapping in a new field object, then adds the rules to it.
        /// </summary>
        public void OnCancelClicked()
        {
            Email = new ValidatableObject<string>();
            AddValidationRulesToEmail();
        }
        public void ResetPage()
        {
            Email = new ValidatableObject<string>();
            AddValidationRulesToEmail();            
        }
        /// <summary>
        /// Declared async void because Command takes a plain Action. The invalid path clears the
        /// busy flag itself, since it never reaches the finally block in
        /// SendAccountDetailsToServer.
        /// </summary>
        public async void OnSubmitClicked()
        {
            IsActivityInProgress = true;

            // An invalid email skips the server call, and Validate runs instead so the field's
            // error messages are refreshed.
            if (email.IsValid == true)
            {
                await SendAccountDetailsToServer();
            }
            else
            {
                IsActivityInProgress = false;
                email.Validate();
            }
        }

        async Task SendAccountDetailsToServer()
        {
            try
            {
                // Treated as offline whenever IsConnected is not true, because the ternary picks
                // one of two resource strings and compares the result with the not-connected one.
                // The connectivity alert is then shown without calling the server.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected == true ? AppResources.NetworkConnected : AppResources.NetworkNotConnected)
                == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                }
                else
                {
                    // Sends email.Value as entered. A false result shows a fixed alert asking the
                    // user to call Customer Service.
                    bool isRecovered = await authenticatedService.ForgetUsername(email.Value);
                    // Cleared before navigating or alerting, so the busy indicator is not left
                    // showing behind the popup or dialog.
                    IsActivityInProgress = false;
                    if (isRecovered)
                    {
                        IsSuccess = true;
                        await navigationService.NavigateToAsync("ForgotUsernameSuccessPopup");
                    }
                    else
                    {
                        await ShowAlertDialog("We were not able to recover your username. Please call Customer Service for assistance.");
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), nameof(SendAccountDetailsToServer));
                // Server errors carrying ForgotUserPasswordCode get an alert with a sign-in action
                // that returns to LandingPage, and other HTTP errors get a plain alert. Both show
                // the server's message, or a generic system-issues text when ErrorDetails or its
                // Message is null.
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
                IsActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), nameof(SendAccountDetailsToServer));
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                return;
            }
            finally
            {
                // Runs after every path above, including the early returns in the catch blocks, so
                // the busy flag always ends false.
                IsActivityInProgress = false;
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

        /// <summary>
        /// Runs the email field's rules on demand through ValidateEmailEditingCommand, without
        /// submitting anything.
        /// </summary>
        public void OnEmailEditing()
        {
            email.Validate();
        }
        #endregion
    }
}
