/*
 * Drives the account-credentials form. Each editing event in the view runs a command that
 * validates one field and then recomputes whether the submit button can be enabled. Submitting
 * copies the values into AccountInfo and creates the profile through the customer service. The
 * constructor attaches no validation rules: ResetContents, or the individual Add methods, must run
 * first, replacing each field object and attaching its rules. Some rules are added lazily while
 * the user types, and the confirm-field rules keep their own copy of the value they compare
 * against, refreshed when the original field finishes editing. After a profile is created, the
 * phone number is sent using a fresh sign-in, with Settings holding a pending copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.Validations.CreateAccount;
using DALSALIN.Mobile.Validations.Helpers;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class CreateAccountCredentialsViewModel : ExtendedViewModelBase, ICreateAccountCredentialsViewModel
    {
        private IHelper helper;
        private INetworkStateManager networkStateManager;
        private bool canEnableSubmitButton;
        private IAccountService accountService;
        private ICustomerService customerService;
        private List<string> phoneTypesList;
        private string destinationPage;
        /// <summary>
        /// The list passed to the hint-field constructor is the hint text for the field.
        /// ResetContents rebuilds both hint fields with the same lists.
        /// </summary>
        private ValidatableObjectForHintFields<string> userName = new ValidatableObjectForHintFields<string>(new List<string>() { "At least 6 characters are required" });
        private ValidatableObjectForHintFields<string> password = new ValidatableObjectForHintFields<string>(new List<string>() { Constants.PasswordRangeValidationErrorMessage });
        private ValidatableObject<string> confirmPassword = new ValidatableObject<string>();
        private ValidatableObject<string> email = new ValidatableObject<string>();
        private ValidatableObject<string> confirmEmail = new ValidatableObject<string>();
        private ValidatableObject<string> phoneNumber = new ValidatableObject<string>();
        private ValidatableObject<string> selectedPhoneType = new ValidatableObject<string>();
        /// <summary>
        /// Starts unchecked, so the IsTrue rule added later fails until the user toggles the
        /// switch.
        /// </summary>
        private ValidatableObject<bool> _isTermsAndConditionsAccepted = new ValidatableObject<bool>() { Value = false };

        public CreateAccountCredentialsViewModel(IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountService accountService,
            IAuthenticationService authenticationService,
            IHelper helper,
            INetworkStateManager networkStateManager,
            ICustomerService customerService)
            : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.customerService = customerService;
            this.authenticationService = authenticationService;
            this.helper = helper;
            this.networkStateManager = networkStateManager;
            // The order of this list matters: GetPhoneType maps the selected entry's index to a
            // PhoneType.
            PhoneTypesList = StaticContentLoader.LoadPhoneNumberTypes();
            initilizeCommands();
        }

        private void initilizeCommands()
        {
            SubmitCommand = new Command(this.OnSubmit);
            TapTermsAndConditionText = new Command(async () => { await OnTapTermsAndConditionTextAsync(); });
            ValidateUserNameEditingCommand = new Command(OnUserNameEditing);
            ValidateUserNameEditingCompletedCommand = new Command(OnUserNameEditCompleted);
            ValidatePasswordEditingCommand = new Command(OnPasswordEditing);
            ValidatePasswordEditingCompletedCommand = new Command(OnPasswordEditCompleted);
            ValidateConfirmPasswordCommand = new Command(OnConfirmPasswordEditing);
            ValidateEmailEditingCommand = new Command(OnEmailEditing);
            ValidateEmailEditingCompletedCommand = new Command(OnEmailEditCompleted);
            ValidateConfirmEmailCommand = new Command(OnConfirmEmailEditing);
            ValidatePhoneNumberCommand = new Command(OnPhoneNumberEditing);
            ValidatePhoneTypeCommand = new Command(OnPhoneTypeSelected);
            TermsAcceptedToggledCommand = new Command(OnTermsAcceptedToggled);
        }

        #region Contract Implementation
        public void AddValidationRulesToUserName()
        {
            AddIsNullOrEmptyRule(userName, Constants.UserNameRequiredMessage);
            // Accepts 6 to 50 characters drawn from ASCII letters, digits and the listed symbols.
            // For example "john.doe_1" matches, while "john doe" fails on the space and "abc"
            // fails on length.
            AddRegexPatternMatchRule(userName, Constants.UserNameValidationErrorMessage, "^(?=.{6,50}$)([A-Za-z0-9#%$^&@!_.-]+)$");
        }

        /// <summary>
        /// Detects the lazily added length rule by exact type, so it is attached at most once per
        /// field object.
        /// </summary>
        public bool IsUserNameLengthValidationRuleAdded()
        {
            return this.userName.Validations.ToList().Find(q => q.GetType() == typeof(MinimumLengthValidationRule<string>)) != null;
        }

        public void AddUserNameLengthValidationRule()
        {
            userName.Validations.Add(new MinimumLengthValidationRule<string>() { MinimumLength = Constants.UserNameMinimumLength, ValidationMessage = Constants.UserNameMinimumLengthValidationErrorMessage });
        }

        public void AddValidationRulesToPassword()
        {
            AddIsNullOrEmptyRule(password, Constants.PasswordRequiredMessage);
            AddRangeValidationRule(password, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        public bool IsPasswordRangeValidationRuleAdded()
        {
            return this.password.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>)) != null;
        }
        public void AddPasswordRangeValidationRule()
        {
            AddRangeValidationRule(password, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        /// <summary>
        /// ReferenceFieldValue is copied from password.Value at the moment the rule is added, which
        /// right after a reset is the new field's initial value. OnPasswordEditCompleted refreshes
        /// it later.
        /// </summary>
        public void AddValidationRuleToConfirmPassword()
        {
            AddIsNullOrEmptyRule(confirmPassword, Constants.ConfirmPasswordRequiredMessage);
            confirmPassword.Validations.Add(new ConfirmFieldValidationRule<string>() { ValidationMessage = Constants.ConfirmPasswordValidationErrorMessage, ReferenceFieldValue = password.Value });
        }

        public void AddValidationRulesToEmail()
        {
            AddIsNullOrEmptyRule(email, Constants.EmailRequiredMessage);
            AddRegexPatternMatchRule(email, Constants.EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        public void AddValidationRuleToConfirmEmail()
        {
            AddIsNullOrEmptyRule(confirmEmail, Constants.EmailRequiredMessage);
            // Like the confirm-password rule, this takes a snapshot of email.Value;
            // OnEmailEditCompleted updates it once the email is valid.
            confirmEmail.Validations.Add(new ConfirmEmailValidationRule<string>() { ValidationMessage = Constants.ConfirmEmailValidationErrorMessage, ReferenceFieldValue = email.Value });
        }

        public void AddValidationRulesToPhoneNumber()
        {
            AddIsNullOrEmptyRule(phoneNumber, Constants.PhoneNumberRequiredMessage);
            phoneNumber.Validations.Add(new PhoneNumberValidatonRule<string>() { PhoneNumberLength = Constants.PhoneNumberLength, ValidationMessage = Constants.PhoneNumberValidationErrorMessage });
        }

        public void AddValidationRulesToPhoneType()
        {
            AddIsNullOrEmptyRule(selectedPhoneType, Constants.PhoneTypeRequiredMessage);
        }

        public void AddValidationRulesToTermsAndConditionsAccepted()
        {
            AddIsTrueRule(IsTermsAndConditionsAccepted, "You must accept the Terms and Conditions to proceed.");
        }

        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = validationMessage });
        }

        public void AddIsTrueRule(ValidatableObject<bool> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsTrueRule<bool>() { ValidationMessage = validationMessage });
        }


        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string>() { ValidationMessage = validationMessage, RegexPatternTobeMatched = regexPatternToBeMatched });
        }

        /// <summary>
        /// Generic so it can serve any ValidatableObject; here it is used only for the password.
        /// </summary>
        public void AddRangeValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage)
        {
            fieldTobeValidated.Validations.Add(new RangeValidationRule<T>() { MinimumLength = minimumLength, MaxLength = maximumLength, ValidationMessage = validationMessage });
        }

        public void OnUserNameEditing()
        {
            // The minimum-length rule is added only once the text reaches exactly the minimum
            // length. This keeps the length message from appearing while the first characters are
            // typed, and after that the rule stays for this field object.
            if (userName.Value?.Length == Constants.UserNameMinimumLength && !IsUserNameLengthValidationRuleAdded())
            {
                 AddUserNameLengthValidationRule();
            }
            userName.Validate();
            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// When editing ends, the length rule is attached whatever the current length, so a short
        /// name is reported even if the minimum was never reached.
        /// </summary>
        public void OnUserNameEditCompleted()
        {
            if (!IsUserNameLengthValidationRuleAdded())
            {
                AddUserNameLengthValidationRule();
            }

            userName.Validate();
            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// A null value returns early, without validating or updating the button.
        /// </summary>
        public void OnPasswordEditing()
        {
            if (password.Value == null)
            {
                return;
            }
            // Same lazy pattern as the user name: the range rule is added once the password first
            // reaches the minimum length. AddValidationRulesToPassword has already attached one
            // range rule, so on a field built by ResetPasswordFields the check finds it.
            if (password.Value.Length == Constants.PasswordMinimumLength && !IsPasswordRangeValidationRuleAdded())
            {
                AddPasswordRangeValidationRule();
            }

            password.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnPasswordEditCompleted()
        {
            if (!IsPasswordRangeValidationRuleAdded())
            {
                AddPasswordRangeValidationRule();
            }

            password.Validate();
            // Only a valid password is pushed into the confirm rule. The cast on the next line
            // needs the confirm-password rule to exist, which AddValidationRuleToConfirmPassword
            // provides. The confirm field is then revalidated so a previously matching entry is
            // rechecked against the new password.
            if (password.IsValid ?? false)
            {
                ((ConfirmFieldValidationRule<string>)confirmPassword.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmFieldValidationRule<string>))).ReferenceFieldValue = Password.Value;
                confirmPassword.Validate();
            }
            UpdateStatusOfSubmitButton();
        }

        public void OnConfirmPasswordEditing()
        {
            if (confirmPassword.Value == null)
            {
                return;
            }
            confirmPassword.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnEmailEditing()
        {
            if (email.Value == null)
            {
                return;

            }
            // Trims the value in place before validating, so surrounding spaces never fail the
            // email pattern and the stored value is the trimmed one.
            email.Value = email.Value.Trim();
            email.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnEmailEditCompleted()
        {
            // Relies on IsValid set by earlier OnEmailEditing calls. A null IsValid (never
            // validated) is treated as invalid, and the confirm rule keeps its old reference.
            if (email.IsValid ?? false)
            {
                ((ConfirmEmailValidationRule<string>)confirmEmail.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmEmailValidationRule<string>))).ReferenceFieldValue = email.Value;
                confirmEmail.Validate();
            }
            UpdateStatusOfSubmitButton();
        }

        public void OnConfirmEmailEditing()
        {
            if (confirmEmail.Value == null)
            {
                return;
            }
            confirmEmail.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnPhoneNumberEditing()
        {
            if (phoneNumber.Value == null)
            {
                return;
            }
            phoneNumber.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnPhoneTypeSelected()
        {
            // This tests the field object itself rather than its Value.
            if (selectedPhoneType == null)
            {
                return;
            }
            selectedPhoneType.Validate();
            UpdateStatusOfSubmitButton();
        }
        
        public void OnTermsAcceptedToggled()
        {
            // No null guard is needed, because the value is a bool.
            IsTermsAndConditionsAccepted.Validate();
            UpdateStatusOfSubmitButton();
        }
        
        /// <summary>
        /// Errors from opening the terms page are logged and not shown to the user.
        /// </summary>
        public async Task OnTapTermsAndConditionTextAsync()
        {
            try
            {
                await helper.OpenUrlAsync("https://company.example/Pages/privacy.aspx");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnTapTermsAndConditionTextAsync");
            }
        }
        
        public async void OnSubmit()
        {
            // IsAllFieldsValid already requires the terms field to be valid, so the check that
            // follows runs only on values that passed that combined test.
            if (IsAllFieldsValid())
            {
                if (!IsTermsAndConditionsAccepted.Value)
                {
                    await ShowAlertDialog("You must accept the Terms and Conditions to proceed.", "", "", null);
                    return;
                }
                // The user name is lowercased and only trailing whitespace is removed. For example
                // "JohnDoe " becomes "johndoe".
                AccountInfo.UserName = userName.Value.TrimEnd().ToLower();
                AccountInfo.Password = password.Value.TrimEnd();
                AccountInfo.EmailID = email.Value.TrimEnd();
                // Keeps only the digits, so a formatted entry such as "(555) 123-4567" is stored
                // as "5551234567".
                AccountInfo.PhoneNumber = RegexPatternChecker.GetDigitsFromString(phoneNumber.Value.TrimEnd());
                AccountInfo.PhoneType = GetPhoneType();
                // Set before the server call; SendAccountDetailsToServer clears it on every path,
                // because both catch blocks handle the exception instead of rethrowing it.
                this.IsActivityInProgress = true;
                await SendAccountDetailsToServer();
                return;
            }
            // When the form is not valid, every field except the terms switch is revalidated so
            // all of their messages appear at once.
            userName.Validate();
            password.Validate();
            confirmPassword.Validate();
            email.Validate();
            confirmEmail.Validate();
            phoneNumber.Validate();
            selectedPhoneType.Validate();
        }

        public async Task SendAccountDetailsToServer()
        {
            try
            {
                // The connection state is turned into a resource string and then compared, so only
                // the AppResources values decide which branch runs.
                var status = networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (status == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);                    
                }
                else
                {
                    // A false result and a thrown exception are handled separately: false shows a
                    // generic failure message, while exceptions fall through to the catch blocks
                    // below.
                    if (await customerService.CreateProfileAsync(AccountInfo))
                    {
                        // The phone update runs before navigation and swallows its own errors, so
                        // a failed phone update still reaches the confirmation page.
                        await UpdatePhoneNumbers();
                        await NavigateToNextScreenAsync();
                    }
                    else
                    {
                        await ShowAlertDialog("Account creation failed. Please verify your data and try again", "", "");
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "SendAccountDetailsToServer");
                // The server error code picks the message. "Account already exists" offers a
                // button that goes to sign-in, "user name already exists" only informs, and any
                // other code shows the server's message or a generic one.
                if(ex?.ErrorDetails?.Code == Constants.AccountAlreadyExistsCode)
                {
                    await ShowAlertDialog(Constants.AccountAlreadyExistsContent, Constants.UserAlert, AppResources.ExistingUserSignInParameter, async () => { await NavigateToSigninAsync(); } );
                }
                else if (ex?.ErrorDetails?.Code == Constants.UserNameAlreadyExistsCode)
                {
                    await ShowAlertDialog(Constants.UserNameAlreadyExistsContent, "", "");
                }
                else
                {
                    //This must be an unhandled error
                    await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "", "");
                }
            }
            catch (Exception ex)
            {
                // Non-HTTP failures show the generic message before they are logged.
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                App.Telemetry.Error(ex, this.GetType(), "SendAccountDetailsToServer");
            }
            IsActivityInProgress = false;
        }

        /// <summary>
        /// With a destination, the whole AccountInfo, carrying that destination, is the navigation
        /// parameter. Without one, only NameAsPerBill is passed.
        /// </summary>
        public async Task NavigateToNextScreenAsync()
        {
            if (DestinationPage != null)
            {
                AccountInfo.DestinationNavigationPage = DestinationPage;
                await navigationService.NavigateToAsync("CreateAccountConfirmationPage", AccountInfo);
            }
            else
            {
                await navigationService.NavigateToAsync("CreateAccountConfirmationPage", AccountInfo.NameAsPerBill);
            }
        }

        public async Task NavigateToSigninAsync()
        {
            if (DestinationPage != null)
            {
                // The destination page receives true as its navigation parameter.
                await navigationService.NavigateToAsync(DestinationPage, true);
            }
            else
            {
                await navigationService.NavigateToAsync("SignInPage");
            }
        }

        public async Task UpdatePhoneNumbers()
        {
            //Backup for failure update phone number scenario. if number updated failed in create account
            try
            {
                // The pending user name, number and type are written to Settings with the flag
                // false before any remote call. If sign-in or the update fails, these values stay
                // stored with the flag unset.
                Settings.IsPhoneNumberUpdatedInCreateAccount = false;
                Settings.CreateAccountUserName = AccountInfo.UserName;
                Settings.CreateAccountPhoneNumber = AccountInfo.PhoneNumber;
                Settings.CreateAccountPhoneType = AccountInfo.PhoneType.ToString();
                // The update needs an access token, so the new account signs in with the
                // credentials just submitted. A null or empty token skips the update and leaves
                // the pending values in place.
                var accessToken = await authenticationService.SimpleSignIn(AccountInfo.UserName, AccountInfo.Password);
                if (!string.IsNullOrEmpty(accessToken))
                {
                    // The result is turned into a string and parsed. Anything that is not "true"
                    // or "false" leaves the flag false, and only a parsed true clears the stored
                    // user name.
                    var updatePhoneNumberResult = Convert.ToString(await helper.UpdateCreateAccountPhoneNumber(AccountInfo.PhoneNumber, AccountInfo.PhoneType.ToString(), accessToken));
                    if (bool.TryParse(updatePhoneNumberResult, out bool isUpdated))
                    {
                        Settings.IsPhoneNumberUpdatedInCreateAccount = isUpdated;
                        if (Settings.IsPhoneNumberUpdatedInCreateAccount)
                        {
                            Settings.CreateAccountUserName = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "UpdatePhoneNumbers");
            }
        }

        private PhoneType GetPhoneType()
        {
            var phoneType = PhoneType.NONE;
            try
            {
                // Maps by position in PhoneTypesList: index 0 is HOME, 1 is CELL and 2 is WORK. A
                // value not in the list gives IndexOf -1, so it stays NONE. For example, choosing
                // the second entry yields CELL.
                switch (PhoneTypesList.IndexOf(selectedPhoneType.Value))
                {
                    case 0:
                        phoneType = PhoneType.HOME;
                        break;
                    case 1:
                        phoneType = PhoneType.CELL;
                        break;
                    case 2:
                        phoneType = PhoneType.WORK;
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "GetPhoneType");
            }
            return phoneType;
        }

        public bool IsAllFieldsValid()
        {
            // Each IsValid is nullable, and null counts as invalid, so a field that has never been
            // validated keeps the form invalid.
            return (IsTermsAndConditionsAccepted.IsValid ?? false) && (userName.IsValid ?? false) && (password.IsValid ?? false) && (confirmPassword.IsValid ?? false) && (email.IsValid ?? false) && (confirmEmail.IsValid ?? false) && (phoneNumber.IsValid ?? false) && (selectedPhoneType.IsValid ?? false);
        }

        public void UpdateStatusOfSubmitButton()
        {
            // Assigns only when the stored state differs from the recomputed one, so change
            // notifications fire only on real transitions. For example, with the button disabled
            // and every field now valid, it is enabled once, and later calls leave it as is.
            if (canEnableSubmitButton != IsAllFieldsValid())
            {
                CanEnableSubmitButton = !canEnableSubmitButton;
            }
        }
        #endregion

        public ValidatableObjectForHintFields<string> UserName
        {
            get => userName;

            set => Set(ref userName, value);

        }
        public ValidatableObjectForHintFields<string> Password
        {
            get => password;
            set => Set(ref password, value);
        }

        public ValidatableObject<string> ConfirmPassword
        {

            get => confirmPassword;
            set => Set(ref confirmPassword, value);
        }
        public ValidatableObject<string> Email
        {
            get => email;

            set => Set(ref email, value);
        }
        public ValidatableObject<string> ConfirmEmail
        {
            get => confirmEmail;

            set => Set(ref confirmEmail, value);
        }

        public ValidatableObject<string> PhoneNumber
        {
            get=> phoneNumber;

            set => Set(ref phoneNumber, value);

        }
        public List<string> PhoneTypesList
        {
            get => phoneTypesList;
            set => Set(ref phoneTypesList, value);
        }
        public ValidatableObject<string> SelectedPhoneType
        {
            get=> selectedPhoneType ;

            set=> Set(ref selectedPhoneType,value  );

        }
        public ValidatableObject<bool> IsTermsAndConditionsAccepted
        {
            get => _isTermsAndConditionsAccepted;
            set => Set(ref _isTermsAndConditionsAccepted, value);
        }
        public bool CanEnableSubmitButton
        {
            get => canEnableSubmitButton;
            set => Set(ref canEnableSubmitButton, value);

        }
        
        public string DestinationPage
        {
            get => destinationPage;
            set => Set(ref destinationPage, value);
        }
        /// <summary>
        /// AccountInfo is not created here; it must be assigned before OnSubmit fills it in.
        /// </summary>
        public CreateAccountInfo AccountInfo { get; set; } 

        public ICommand SubmitCommand { get; set; }
        public ICommand TapTermsAndConditionText { get; set; }
        public ICommand ValidateUserNameEditingCommand { get; set; }
        public ICommand ValidateUserNameEditingCompletedCommand { get; set; }
        public ICommand ValidatePasswordEditingCommand { get; set; }
        public ICommand ValidatePasswordEditingCompletedCommand { get; set; }
        public ICommand ValidateConfirmPasswordCommand { get; set; }
        public ICommand ValidateEmailEditingCommand { get; set; }
        public ICommand ValidateEmailEditingCompletedCommand { get; set; }
        public ICommand ValidateConfirmEmailCommand { get; set; }
        public ICommand ValidatePhoneNumberCommand { get; set; }
        public ICommand ValidatePhoneTypeCommand { get; set; }
        public ICommand TermsAcceptedToggledCommand { get; set; }

        /// <summary>
        /// Each field is replaced through its property setter, so bound views get the new objects,
        /// and its rules are attached again. This is the step that makes the form usable.
        /// </summary>
        public void ResetContents()
        {
            UserName = new ValidatableObjectForHintFields<string>(new List<string>() { "At least 6 characters are required" });
            AddValidationRulesToUserName();
            ResetPasswordFields();
          
            Email = new ValidatableObject<string>();
            AddValidationRulesToEmail();
            ConfirmEmail = new ValidatableObject<string>();
            AddValidationRuleToConfirmEmail();

            PhoneNumber = new ValidatableObject<string>();
            AddValidationRulesToPhoneNumber();
            SelectedPhoneType = new ValidatableObject<string>();
            AddValidationRulesToPhoneType();
            // The new terms field takes the default bool value false, matching the initial
            // unchecked state.
            IsTermsAndConditionsAccepted = new ValidatableObject<bool>();
            AddValidationRulesToTermsAndConditionsAccepted();
        }

        /// <summary>
        /// Also used on its own to clear only the password pair. The new confirm rule takes its
        /// reference from the new password field, and the button state is recomputed against the
        /// replaced fields.
        /// </summary>
        public void ResetPasswordFields()
        {
            Password = new ValidatableObjectForHintFields<string>(new List<string>() { Constants.PasswordRangeValidationErrorMessage });
            AddValidationRulesToPassword();
            ConfirmPassword = new ValidatableObject<string>();
            AddValidationRuleToConfirmPassword();
            UpdateStatusOfSubmitButton();
        }


    }
}
