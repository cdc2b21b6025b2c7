/*
 * Code-behind for the credentials step of account creation. The constructor takes the
 * CreateAccountInfo gathered in earlier steps and hands it, together with its
 * DestinationNavigationPage, to the view model from App.Locator, which becomes the BindingContext.
 * Validation behaviors are attached each time the page appears and removed when it disappears, and
 * the password fields are reset on every appearance.
 */
using System;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// to display the Credential screen of the 
    /// Create a new account
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountCredentialsPage : BaseContentPage
    {
        /// <summary>
        /// Set in the constructor; OnAppearing calls it to reset the password fields.
        /// </summary>
        CreateAccountCredentialsViewModel createAccountCredentialsVM;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALSALIN.Mobile.Views.CreateAccountCredentialsPage"/> class.
        /// </summary>
        public CreateAccountCredentialsPage(CreateAccountInfo accountInfo)
        {
            // Any failure, including a null accountInfo when its DestinationNavigationPage is
            // read, is rethrown as an ExceptionBase whose message contains the original
            // exception's text.
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.CreateAccount;
                createAccountCredentialsVM = App.Locator.CreateAccountCredentialsViewModel;
                this.BindingContext = createAccountCredentialsVM;
                createAccountCredentialsVM.AccountInfo = accountInfo;
                createAccountCredentialsVM.DestinationPage = accountInfo.DestinationNavigationPage;
            }
            catch (Exception ex)
            {
                throw new ExceptionBase(String.Format("Exception while loading Initiliazing {0} and exception details are: {1}", nameof(CreateAccountCredentialsPage), ex));
            }
        }

        protected override void OnAppearing()
        {
            // Behaviors are attached and the password fields reset before base.OnAppearing runs.
            AddBehavioursBasedOnNeed();
            createAccountCredentialsVM.ResetPasswordFields();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveBehaviors();
        }

		/// <summary>
		/// Clears all eight controls, including phoneTypePicker and CAThirdTerms, so
		/// AddBehavioursBasedOnNeed can attach them again on the next appearance.
		/// </summary>
		private void RemoveBehaviors()
        {
            userNameEntry.Behaviors.Clear();
            passwordEntry.Behaviors.Clear();
            confirmPasswordEntry.Behaviors.Clear();
            emailEntry.Behaviors.Clear();
            confirmEmailEntry.Behaviors.Clear();
            phoneNumberEntry.Behaviors.Clear();
            phoneTypePicker.Behaviors.Clear();
            CAThirdTerms.Behaviors.Clear();
        }

        private void AddBehavioursBasedOnNeed()
        {
            // userNameEntry's count stands for the whole form: when it is empty, every control
            // gets its behaviors in one pass.
            if (userNameEntry.Behaviors.Count == 0)
            {
                userNameEntry.Behaviors.Add(usernameTextChangedBehavior);
                userNameEntry.Behaviors.Add(usernameUnfocusedBehavior);

                passwordEntry.Behaviors.Add(passwordTextChangedBehavior);
                passwordEntry.Behaviors.Add(passwordUnfocusedBehavior);

                confirmPasswordEntry.Behaviors.Add(confirmPasswordTextChangedBehavior);

                emailEntry.Behaviors.Add(emailTextChangedBehavior);
                emailEntry.Behaviors.Add(emailUnfocusedBehavior);

                confirmEmailEntry.Behaviors.Add(confirmEmailTextChangedBehavior);

                phoneNumberEntry.Behaviors.Add(phonenumberTextChangedBehavior);
                phoneNumberEntry.Behaviors.Add(PhoneNumberFormatBehavior);

                phoneTypePicker.Behaviors.Add(phoneTypeUnfocusedBehavior);

                CAThirdTerms.Behaviors.Add(termsAndConditionsToggledBehavior);
            }
        }
    }
}
