/*
 * Code-behind for the account security screen, which covers changing the username, changing the
 * password and editing four security-question answers. Each time the page appears it attaches any
 * missing entry behaviors, resets the password fields and their validation state, clears the
 * selected account and then awaits the view model's appearing logic. On disappearing it clears the
 * selection, awaits the view model and only then removes all behaviors. The
 * AccountSecurityViewModel comes from App.Locator and is the BindingContext, and every reset is
 * done through its properties rather than on the entries.
 */
namespace DALSALIN.Mobile.Views
{
    using System;
    using System.Collections.Generic;
    using DALSALIN.Mobile.Enums;
    using DALSALIN.Mobile.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Account Security Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountSecurityPage : BaseContentPage
    {
        /// <summary>
        /// Assigned in the constructor and read by every lifecycle and reset method below.
        /// </summary>
        private AccountSecurityViewModel accountSecurityViewModel;

        // <summary>
        // Initialize AccountSecurity Page
        // </summary>
        public AccountSecurityPage()
        {
            // A failure while loading the XAML or looking up the view model is logged under
            // ".ctor" and not rethrown, so the page object is still created.
            try
            {
                this.InitializeComponent();

                this.CurrentNavIcon = NavigationBarIconType.MyAccount;

                this.accountSecurityViewModel = App.Locator.AccountSecurityViewModel;
                this.BindingContext = this.accountSecurityViewModel;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), ".ctor");
            }
        }

        // <summary>
        // Attaches the entry behaviors, resets the input fields and lets the view model prepare itself.
        // </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The count on currentPasswordEntry decides for the whole credential group: when it is
            // empty, behaviors go onto the new-username, current-password, new-password and
            // confirm entries together.
            if (this.currentPasswordEntry.Behaviors.Count == 0)
            {
                this.newUserNameEntry.Behaviors.Add(this.usernameChangeBehaviour);
                this.currentPasswordcurrentUserNameEntry.Behaviors.Add(this.currentPasswordTextBehavior);
                this.currentPasswordEntry.Behaviors.Add(this.currentPasswordTextChangedBehavior);
                this.newpasswordEntry.Behaviors.Add(this.newPasswordTextChangedBehavior);
                this.newpasswordEntry.Behaviors.Add(this.newPasswordUnFocusedBehaviour);
                this.confirmPasswordEntry.Behaviors.Add(this.confirmPasswordTextChangedBehavior);
            }

            // Each answer entry is checked on its own, so one that already has its behavior does
            // not block the others.
            if (this.editedAnswerOneEntry.Behaviors.Count == 0)
            {
                this.editedAnswerOneEntry.Behaviors.Add(this.questionOneAnswerTextChangedBehavior);
            }

            if (this.editedAnswerTwoEntry.Behaviors.Count == 0)
            {
                this.editedAnswerTwoEntry.Behaviors.Add(this.questionTwoAnswerTextChangedBehavior);
            }

            if (this.editedAnswerThreeEntry.Behaviors.Count == 0)
            {
                this.editedAnswerThreeEntry.Behaviors.Add(this.questionThreeAnswerTextChangedBehavior);
            }

            if (this.editedAnswerFourEntry.Behaviors.Count == 0)
            {
                this.editedAnswerFourEntry.Behaviors.Add(this.questionFourAnswerTextChangedBehavior);
            }

            // Both reset methods act on CurrentPassword; the second one also empties its
            // Validations and resets the username edit view flag.
            this.ClearPasswordFields();
            // Cleared before OnAppearingAsync runs, so the view model starts its appearing logic
            // with no account chosen.
            this.accountSecurityViewModel.SelectedAccount = null;
            this.ClearPasswordForUserEditView();

            await this.accountSecurityViewModel.OnAppearingAsync();
        }

        // <summary>
        // Invokes extra code so as to process when Content Page is disappearing from the screen stack.
        // </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            this.accountSecurityViewModel.SelectedAccount = null;

            await this.accountSecurityViewModel.OnDisappearingAsync();

            // Runs only after the awaited OnDisappearingAsync completes, so the behaviors stay
            // attached while the view model finishes.
            this.RemoveBehaviors();
        }

        /// <summary>
        /// Clear password fields
        /// </summary>
        private void ClearPasswordFields()
        {
            // IsValid is set to null on all three fields; the chained assignment below gives all
            // three fields the same single empty List instance for Errors.
            this.accountSecurityViewModel.CurrentPassword.IsValid = this.accountSecurityViewModel.NewPassword.IsValid =
                                                                    this.accountSecurityViewModel.ConfirmPassword.IsValid = null;
            this.accountSecurityViewModel.CurrentPassword.CanShowHiddenErrorMessage = false;
            this.accountSecurityViewModel.NewPassword.CanShowHiddenErrorMessage = false;
            this.accountSecurityViewModel.CurrentPassword.Errors = this.accountSecurityViewModel.NewPassword.Errors =
                                                                  this.accountSecurityViewModel.ConfirmPassword.Errors = new List<string>();

            this.accountSecurityViewModel.CanOpenEditableCredentialsView = false;

            // Values are changed only if at least one field holds text; in that case
            // CanStopValidatingPasswordfields is set before the three values are blanked.
            if (!string.IsNullOrEmpty(this.accountSecurityViewModel.CurrentPassword.Value) ||
                !string.IsNullOrEmpty(this.accountSecurityViewModel.NewPassword.Value) ||
                !string.IsNullOrEmpty(this.accountSecurityViewModel.ConfirmPassword.Value))
            {
               this.accountSecurityViewModel.CanStopValidatingPasswordfields = true;
               this.accountSecurityViewModel.ConfirmPassword.Value = this.accountSecurityViewModel.NewPassword.Value = this.accountSecurityViewModel.CurrentPassword.Value = string.Empty;
            }
        }

        /// <summary>
        /// Clear password fields for Username Edit View
        /// </summary>
        private void ClearPasswordForUserEditView()
        {
            // Unlike ClearPasswordFields, this also empties CurrentPassword's Validations
            // collection.
            this.accountSecurityViewModel.CurrentPassword.IsValid = null;
            this.accountSecurityViewModel.CurrentPassword.Validations.Clear();
            this.accountSecurityViewModel.CurrentPassword.CanShowHiddenErrorMessage = false;

            this.accountSecurityViewModel.CanOpenUserNameEditView = false;

            if (!string.IsNullOrEmpty(this.accountSecurityViewModel.CurrentPassword.Value))
            {
                // Same order as above: the stop flag is set first, then the value is blanked and
                // IsValid is set to null again after the change.
                this.accountSecurityViewModel.CanStopValidatingUsernamefields = true;
                this.accountSecurityViewModel.CurrentPassword.Value = string.Empty;
                this.accountSecurityViewModel.CurrentPassword.IsValid = null;
            }
        }

        /// <summary>
        /// Empties every entry's collection so the Count checks in OnAppearing attach the behaviors
        /// again next time.
        /// </summary>
        private void RemoveBehaviors()
        {
            this.newUserNameEntry.Behaviors.Clear();
            this.currentPasswordEntry.Behaviors.Clear();
            this.newpasswordEntry.Behaviors.Clear();
            this.confirmPasswordEntry.Behaviors.Clear();
            this.currentPasswordcurrentUserNameEntry.Behaviors.Clear();
            this.editedAnswerOneEntry.Behaviors.Clear();
            this.editedAnswerTwoEntry.Behaviors.Clear();
            this.editedAnswerThreeEntry.Behaviors.Clear();
            this.editedAnswerFourEntry.Behaviors.Clear();
        }
    }
}
