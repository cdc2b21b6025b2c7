/*
 * View model for an account information page: it shows the signed-in customer's contract accounts
 * and profile, and lets the user change username, password, email, phone numbers, mailing address
 * and the biometric sign-in setting. OnAppearingAsync (or OnRefreshed) runs
 * OnLoadInitializerAsync, which starts the account, profile and country/state loads together.
 * Those loads fill CurrentProfile, Accounts, the selected account and the ValidatableObject fields
 * the view binds to. Commands built in InitializeCommands send each keystroke to an editing
 * handler that validates one field and recomputes an Update button flag. Each update handler then
 * calls a service, records an interaction, updates local state and shows an alert.
 * IsActivityInProgress is shared by every flow as the busy flag; it starts true in the constructor
 * and is cleared in OnAppearingAsync's finally block. Until then, writes to IsBiometricAuthEnabled
 * are ignored.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.FeatureToggle;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Authentication;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.Validations.CreateAccount;
using DALSALIN.Mobile.Validations.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class AccountInformationViewModel : ExtendedViewModelBase, IAccountInformationVIewModel
    {
        private readonly IHelper helper;
        private readonly ICache _cache;
        private readonly IAccountService accountService;
        private readonly ICustomerService customerService;
        private readonly IAuthenticationService authenticateService;
        private readonly IAppManager appManager;
        private readonly ICredentialsService credentialsService;
        private readonly IInteractionRecord interactionRecord;
        private readonly IBiometricAuthenticationService biometricAuthentication;
        /// <summary>
        /// Set to empty in the constructor; the properties shown here read Settings.UserName rather
        /// than this field.
        /// </summary>
        private string username;
        private bool isEnableConfirmEmail;
        private bool canEnableSubmitButton;
        private bool showPendingVerificationMessage;
        private ObservableCollection<AccountInfo> accounts;
        private string accountName;
        private string accountNumber;
        private string address;
        private string unitNumber;
        private AccountInfo selectedAccount;
        private double? paymentBalance;
        private bool isAccountsPickerIconVisible;
        private string _biometricDeviceName;
        private bool _isBiometricAuthAvailable;
        /// <summary>
        /// True while DoBiometricAuthenticationAsync is waiting on the platform prompt; the
        /// IsBiometricAuthEnabled setter ignores writes while it is set.
        /// </summary>
        private bool isWaitingForBiometricAuthentication;
        private ValidatableObject<string> verifyEmail;
        private ValidatableObject<string> email;
        private bool canEnableUpdateEmailButton;
        private bool canEnableUpdatePhoneButton;
        private bool canOpenEditableEmailView;
        private bool canOpenEditablePhoneNumbersView;
        private bool canOpenUserNameEditView;
        private bool canOpenDefaultView;
        private bool canOpenEditableCredentialsView;
        private bool canEnableUpdateUsernameButton;
        private bool canEnableUpdatePasswordButton;
        /// <summary>
        /// The three hint-field objects carry a hint text list given in the constructor;
        /// CanShowHiddenErrorMessage controls whether that hint is shown as an error.
        /// </summary>
        private ValidatableObjectForHintFields<string> currentuserName;
        private ValidatableObjectForHintFields<string> currentPassword;
        private ValidatableObjectForHintFields<string> newPassword;
        private ValidatableObject<string> confirmPassword;
        private ValidatableObject<string> landLinePhoneNumber;
        private ValidatableObject<string> cellPhoneNumber;
        private ValidatableObject<string> workPhoneNumber;
        /// <summary>
        /// Received through MessagingCenter from SignInViewModel; BindPhoneNumbers seeds
        /// CurrentProfile.PhoneNumbers with it when the profile arrives with no phone list.
        /// </summary>
        private LegacyPhoneNumberInfo createAccountPhoneNumber;
        /// <summary>
        /// Public backing field of IsUpdateButtonVisibleForFirstTime;
        /// OnUpdatePhoneNumbersClickedAsync sets it through the property when the user submits with
        /// all three numbers blank.
        /// </summary>
        public bool isUpdateButtonVisibleForFirstTime = false;

        #region Standard Mailing Address
        private ValidatableObject<string> address1;
        private ValidatableObject<string> address2;
        private ValidatableObject<string> city;
        private ValidatableObject<string> zipcode;
        /// <summary>
        /// The state and country collections are cleared and refilled in place by
        /// PopulateCountryandState and exposed through States and Country.
        /// </summary>
        private ObservableCollection<string> state = new ObservableCollection<string>();
        private ObservableCollection<string> country = new ObservableCollection<string>();
        private ValidatableObject<string> stateSelectedItem = new ValidatableObject<string>();
        /// <summary>
        /// Display order matters: GetDeliveryType maps an item's index in this list (0 to 5) to a
        /// DeliveryRegionType.
        /// </summary>
        private List<string> deliveryRegion = new List<string>();
        private ValidatableObject<string> careOf = new ValidatableObject<string>();
        private string deliverySelectedItem;
        private string stateArraySelectedItem;
        private ValidatableObject<string> countrySelectedItem = new ValidatableObject<string>();
        /// <summary>
        /// Paired with isOtherMailingAddressEnabled; the two setters flip each other so at most one
        /// mode is on after a setter finishes.
        /// </summary>
        private bool isStandardMailingAddressEnabled = true;
        private Color isbackground = Color.Transparent;
        private bool isOtherMailingAddressEnabled;
        private IAddressService addressService;
        private bool isCountryVisible;
        private string standardAddressLine1;
        private string standardAddressLine2;
        private bool canEnableUpdateMailingAddress;
        /// <summary>
        /// The suggestion the user picks from Mailingaddressitems or MailingEnteredaddressitems;
        /// OnUpdateMailingAddressClickedAsync sends its MailingAddressInfo.
        /// </summary>
        private FormattedMailingAddress selectedAddress;
        /// <summary>
        /// Filled by SendValidatableDetailsToServerAsync with the server's corrected address; its
        /// sibling below holds the address as the user typed it.
        /// </summary>
        private ObservableCollection<FormattedMailingAddress> mailingaddressitems = new ObservableCollection<FormattedMailingAddress>();
        private ObservableCollection<FormattedMailingAddress> mailingEnteredaddressitems = new ObservableCollection<FormattedMailingAddress>();
        private int listViewHeight;
        private bool isValidatedMailingAddressVisible;

        #endregion


        public AccountInformationViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService,
            IAccountService accountService, IAuthenticationService authenticateService, IHelper helper, IAppManager appManager, ICredentialsService credentialsService,
            ICustomerService customerService, IAddressService addressService, IInteractionRecord interactionRecord, IBiometricAuthenticationService biometricAuth) : base(navigationService, dialogService)
        {
            // The cache is resolved from the SimpleIoc container instead of being a constructor
            // parameter.
            _cache = SimpleIoc.Default.GetInstance<ICache>();
            username = string.Empty;
            canEnableSubmitButton = true;
            accounts = new ObservableCollection<AccountInfo>();
            verifyEmail = new ValidatableObject<string>();
            email = new ValidatableObject<string>();
            // The hint fields get their hint text here; the password length hints match the range
            // rule added later in AddValidationRulesToNewPassword and
            // AddCurrentPasswordRangeValidationRule.
            currentuserName = new ValidatableObjectForHintFields<string>(new List<string>() { "At least 6 characters are required" });
            currentPassword = new ValidatableObjectForHintFields<string>(new List<string>() { "Password must be at least 8 characters long." });
            newPassword = new ValidatableObjectForHintFields<string>(new List<string>() { "Password must be at least 8 characters long." });
            confirmPassword = new ValidatableObject<string>();
            landLinePhoneNumber = new ValidatableObject<string>();
            cellPhoneNumber = new ValidatableObject<string>();
            workPhoneNumber = new ValidatableObject<string>();
            address1 = new ValidatableObject<string>();
            address2 = new ValidatableObject<string>();
            city = new ValidatableObject<string>();
            zipcode = new ValidatableObject<string>();
            // Starts busy so that bindings writing IsBiometricAuthEnabled during page setup are
            // dropped; OnAppearingAsync clears the flag in its finally block.
            IsActivityInProgress = true;
            try
            {
                this.helper = helper;
                this.accountService = accountService;
                this.customerService = customerService;
                this.authenticateService = authenticateService;
                this.addressService = addressService;
                this.appManager = appManager;
                this.credentialsService = credentialsService;
                this.interactionRecord = interactionRecord;
                this.biometricAuthentication = biometricAuth;
                // Commands are built inside the try, so a failure here is logged and the view
                // model is left without some commands instead of throwing out of the constructor.
                this.InitializeCommands();
                // When the sign-in flow publishes a phone number, it is kept until
                // BindPhoneNumbers finds a profile without a phone list.
                MessagingCenter.Subscribe<SignInViewModel, LegacyPhoneNumberInfo>(this, "CreateAccountPhoneNumbersUpdated", (sender, arg) =>
                {
                    createAccountPhoneNumber = arg;
                });

                // Assigning through the property runs ContractAccountSelectionChanged when the
                // account differs from the current one, so another page can switch the account
                // shown here.
                MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", (account) =>
                {
                    SelectedAccount = account;
                });
            }

            catch (Exception error)
            {
                // Constructor failures are only logged; callers still get an instance.
                App.Telemetry.Error(error, GetType(), ".ctor");
            }
        }

        public ValidatableObjectForHintFields<string> CurrentUserName
        {
            get
            {
                return currentuserName;
            }

            set
            {
                Set(ref currentuserName, value, nameof(CurrentUserName));
            }
        }

        public ValidatableObjectForHintFields<string> CurrentPassword
        {
            get
            {
                return currentPassword;
            }

            set
            {
                Set(ref currentPassword, value, nameof(CurrentPassword));
            }
        }

        public ValidatableObjectForHintFields<string> NewPassword
        {
            get
            {
                return newPassword;
            }

            set
            {
                Set(ref newPassword, value, nameof(NewPassword));
            }
        }

        public ValidatableObject<string> ConfirmPassword
        {
            get
            {
                return confirmPassword;
            }

            set
            {
                Set(ref confirmPassword, value, nameof(ConfirmPassword));
            }
        }

        public ValidatableObject<string> VerifyEmail
        {
            get
            {
                return verifyEmail;
            }

            set
            {
                Set(ref verifyEmail, value, nameof(VerifyEmail));
            }
        }

        /// <summary>
        /// Backed by Settings, not a field, so the value outlives this view model. The getter has a
        /// side effect: it turns the pending message on when an address is stored, but never turns
        /// it off; only the setter clears it.
        /// </summary>
        public string PendingEmailVerification
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Settings.PendingEmailVerification))
                {
                    ShowPendingVerificationMessage = true;
                }

                return Settings.PendingEmailVerification;
            }

            // A non-blank value shows the pending-verification message and a blank or null value
            // hides it, before the value is stored.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ShowPendingVerificationMessage = true;
                }
                else
                {
                    ShowPendingVerificationMessage = false;
                }

                Settings.PendingEmailVerification = value;
            }
        }

        public bool CanEnableSubmitButton
        {
            get
            {
                return canEnableSubmitButton;
            }

            set
            {
                Set(ref canEnableSubmitButton, value, nameof(CanEnableSubmitButton));
            }
        }

        public bool ShowPendingVerificationMessage
        {
            get
            {
                return showPendingVerificationMessage;
            }

            set
            {
                Set(ref showPendingVerificationMessage, value, nameof(ShowPendingVerificationMessage));
            }
        }

        public bool IsEnableConfirmEmail
        {
            get
            {
                return isEnableConfirmEmail;
            }

            set
            {
                Set(ref isEnableConfirmEmail, value, nameof(IsEnableConfirmEmail));
            }
        }

        public string BiometricDeviceName
        {
            get => _biometricDeviceName;
            set => Set(ref _biometricDeviceName, value, nameof(BiometricDeviceName));
        }

        /// <summary>
        /// Only a real change to false also turns off the stored biometric setting, so the device
        /// losing biometrics disables the feature.
        /// </summary>
        public bool IsBiometricAuthAvailable
        {
            get => _isBiometricAuthAvailable;
            set
            {
                // MvvmLight's Set returns true only when the value changed, so repeating the same
                // value skips the check below.
                if (Set(ref _isBiometricAuthAvailable, value, nameof(IsBiometricAuthAvailable)))
                {
                    if (!_isBiometricAuthAvailable)
                    {
                        Settings.IsBiometricAuthEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The getter reads Settings directly. The setter raises no change notification of its own
        /// and writes two settings together.
        /// </summary>
        public bool IsBiometricAuthEnabled
        {
            get => Settings.IsBiometricAuthEnabled;
            set
            {
                // Ignored while the page is busy, which covers the constructor-to-OnAppearing
                // window when bindings push their initial values.
                if (IsActivityInProgress)
                {
                    return;
                }

                if (IsBiometricAuthEnabled == value)
                {
                    return;
                }

                // Ignored while a biometric prompt is pending, so the toggle cannot be changed
                // under DoBiometricAuthenticationAsync.
                if (isWaitingForBiometricAuthentication)
                {
                    return;
                }

                // Enabling biometrics also opts into remember-me, and disabling turns both off.
                Settings.IsBiometricAuthEnabled = value;
                Settings.IsOptedForRememberMe = value;
            }
        }

        /// <summary>
        /// Prompts the platform biometric check when the setting is already on, and rolls the
        /// setting back if the user fails it. The waiting flag must be cleared before the rollback
        /// assignment, or the IsBiometricAuthEnabled setter would ignore it.
        /// </summary>
        public async Task DoBiometricAuthenticationAsync()
        {
            try
            {
                if (Settings.IsBiometricAuthEnabled)
                {
                    isWaitingForBiometricAuthentication = true;
                    // Marked complete before the prompt, so the flag is set even when
                    // authentication then fails.
                    Settings.BiometricAuthComplete = true;
                    // No cancellation is wired; the call waits until the platform prompt returns.
                    var response = await biometricAuthentication.AuthenticateAsync(System.Threading.CancellationToken.None);
                    if (!response.Authenticated)
                    {
                        App.Telemetry.Error($"Biometrics Error {response.Status}", new Exception(response.ErrorMessage), this.GetType(), nameof(DoBiometricAuthenticationAsync));
                        await ShowAlertDialog("Cannot enable biometric authentication", "Error").ConfigureAwait(false);
                        // Cleared first so the assignment on the next line passes the waiting-flag
                        // guard in the setter; the setter's busy guard can still drop it if
                        // IsActivityInProgress is true.
                        isWaitingForBiometricAuthentication = false;
                        IsBiometricAuthEnabled = false;
                    }


                    // Reached on both success and failure; on failure the flag was already cleared
                    // above.
                    isWaitingForBiometricAuthentication = false;
                }
                else
                {
                    isWaitingForBiometricAuthentication = false;
                }
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, this.GetType(), nameof(DoBiometricAuthenticationAsync));
            }
        }

        /// <summary>
        /// Wires every bound command to its handler and prepares mailing address validation. The
        /// constructor calls it once.
        /// </summary>
        private void InitializeCommands()
        {
            // Opening the username editor hides the default view, resets both username-view fields
            // and adds the username rules. Those rules are appended, not cleared first.
            this.UserNameEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultView = false;
                CanOpenUserNameEditView = true;
                // Reset values and validation errors
                ClearUsernameFields();
                AddCurrentUserNameRangeValidationRule();
            });

            // Toggles rather than sets, so the same command opens and closes the password editor;
            // EditingCredentialsSetup then clears the fields and rebuilds their rules.
            this.PasswordEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultView = !CanOpenDefaultView;
                CanOpenEditableCredentialsView = !CanOpenEditableCredentialsView;

                this.EditingCredentialsSetup();
            });

            // Also a toggle. The confirm field starts disabled until
            // UpdateStatusOfUpdateEmailButton sees an address different from the profile's.
            this.EditEmailCommand = new RelayCommand(() =>
            {
                this.CanOpenEditableEmailView = !this.CanOpenEditableEmailView;
                IsEnableConfirmEmail = false;

                this.AddValidationRulesToEmail();
            });

            this.EditPhoneNumbersCommand = new RelayCommand(() =>
            {
                this.CanOpenEditablePhoneNumbersView = !this.CanOpenEditablePhoneNumbersView;
                this.EditingPhoneNumbersSetup();
            });

            // Async handlers are wrapped in lambdas because RelayCommand takes an Action;
            // exceptions are handled inside each handler.
            this.UpdateEmailButtonCommand = new RelayCommand(async () => await this.OnUpdateEmailClickedAsync());
            this.EmailUpdateCancelButtonCommand = new RelayCommand(this.OnEmailUpdateCancelButtonClicked);
            this.ValidateEmailEditingCommand = new RelayCommand(this.OnEmailEditing);
            this.ValidateVerifyEmailCommand = new RelayCommand(this.OnVerifyEmailEditing);
            this.UpdatePhoneNumbersButtonCommand = new RelayCommand(async () => await this.OnUpdatePhoneNumbersClickedAsync());
            this.PhoneNumbersUpdateCancelButtonCommand = new RelayCommand(this.OnPhoneNumbersUpdateCancelButtonClicked);
            this.ValidateLandLinePhoneNumberCommand = new RelayCommand(this.OnLandLinePhoneNumberEditing);
            this.ValidateCellPhoneNumberCommand = new RelayCommand(this.OnCellPhoneNumberEditing);
            this.ValidateWorkPhoneNumberCommand = new RelayCommand(this.OnWorkPhoneNumberEditing);
            this.TapAccountsDropDownIcon = new RelayCommand<object>((obj) => this.ExecuteTapAccountsDropDownIcon(obj));
            this.UserNameCancelButtonCommand = new RelayCommand(this.OnUserNameCancelUpdateClicked);
            this.UpdateUserNameButtonCommand = new RelayCommand(async () => await this.OnUserNameUpdateClickedAsync());
            this.PasswordUpdateCancelButtonCommand = new RelayCommand(this.OnPasswordUpdateCancelClicked);
            this.UpdatePasswordButtonCommand = new RelayCommand(async () => await this.OnUpdateCredentialsClickedAsync());
            this.ValidateCurrentUserNameEditingCommand = new RelayCommand(this.OnCurrentUserNameEditing);
            this.ValidateCurrentPasswordEditingCommand = new RelayCommand(this.OnCurrentPasswordEditing);
            this.ValidateCurrentPasswordUserNameEditingCommand = new RelayCommand(this.ValidateCurrentPassword);
            this.ValidateNewPasswordEditingCommand = new RelayCommand(this.OnNewPasswordEditing);
            this.ValidateNewPasswordEditingCompletedCommand = new RelayCommand(this.OnNewPasswordEditCompleted);
            this.ValidateConfirmPasswordCommand = new RelayCommand(this.OnConfirmPasswordEditing);
            this.ValidateNewUserNameEditingCompletedCommand = new RelayCommand(this.OnNewUserNameEditingCompleted);

            #region Standard Mailing Address Commands
            // The mailing address commands use Xamarin.Forms Command, while the rest use MvvmLight
            // RelayCommand; both implement ICommand for binding.
            this.UpdateMailingCommand = new Command(async () => await this.OnUpdateMailingAddressClickedAsync());

            this.OnMailingUpdateCancelCommand = new Command(this.OnMailingUpdateCancelClicked);

            this.ValidateStreetEditingCommand = new Command(this.OnAddress1Editing);
            this.ValidateAptEditingCommand = new Command(this.OnAddress2Editing);
            this.ValidateCityEditingCommand = new Command(this.CityEditing);
            this.ValidateZipCodeEditingCommand = new Command(this.ZipCodeEditing);

            this.ValidateStateSelectedItem = new Command(this.OnSelectingStateEditing);
            this.ValidateCountrySelectedItem = new Command(this.OnSelectingCountryEditing);

            this.ValidateCommand = new Command(async () => await this.OnValidateClickedAsync());

            // Rules are added up front so the address fields validate before a delivery region is
            // chosen. The DeliverySelectedItem setter later appends rules again or replaces the
            // zip rules.
            this.AddValidationRulesToStreet();
            this.AddValidationRulesToApt();
            this.AddValidationRulesToCity();
            this.AddValidationRulesToZipCode();

            // Must be loaded before any DeliverySelectedItem assignment, because GetDeliveryType
            // looks the item up by index in this list.
            DeliveryRegions = DeliveryRegionLoad.LoadDeliveryRegionTypes();

            #endregion

        }

        private void UpdateStatusOfConfirmEmail(ValidatableObject<string> sourceEmailControl)
        {
            try
            {
                var isValid = sourceEmailControl.Validate();
                VerifyEmail.Errors.Clear();
                VerifyEmail.Validations.Clear();
                // The profile email is read with ?. but Value is not, so a null source value
                // throws here and is logged below.
                if (sourceEmailControl.Value.Equals(this.CurrentProfile?.EmailAddress, StringComparison.CurrentCultureIgnoreCase) && isValid != false)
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
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdateStatusOfConfirmEmail));
            }
        }

        private void UpdateStatusOfSubmitButton(ValidatableObject<string> sourceEmailControl)
        {
            try
            {
                sourceEmailControl.Validate();
                VerifyEmail.Errors.Clear();
                VerifyEmail.Validations.Clear();
                if (sourceEmailControl.Value.Equals(this.CurrentProfile?.EmailAddress))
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
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdateStatusOfSubmitButton));
            }
        }

        /// <summary>
        /// Returns the username editor to a fresh state: hints hidden, current password rules
        /// removed, both fields set to unknown validity (null) with no errors. The username field
        /// keeps its rules and is refilled from Settings.UserName, not emptied.
        /// </summary>
        public void ClearUsernameFields()
        {
            currentuserName.CanShowHiddenErrorMessage = false;
            currentPassword.CanShowHiddenErrorMessage = false;

            currentPassword.Validations.Clear();
            currentPassword.IsValid = null;
            currentPassword.Errors = new List<string>();

            currentuserName.IsValid = null;
            currentuserName.Errors = new List<string>();

            // Values are only rewritten when something was typed. The stop flag brackets the
            // writes so the editing handlers that check it skip validation while the fields are
            // reset.
            if (!String.IsNullOrEmpty(currentuserName.Value) || !String.IsNullOrEmpty(currentPassword.Value))
            {
                CanStopValidatingUsernamefields = true;
                currentPassword.Value = string.Empty;
                currentuserName.Value = Settings.UserName;
                CanStopValidatingUsernamefields = false;
            }
        }

        /// <summary>
        /// Password-editor counterpart of ClearUsernameFields: all three fields go back to unknown
        /// validity with no errors, and their values are emptied under
        /// CanStopValidatingPasswordfields.
        /// </summary>
        public void ClearPasswordFields()
        {
            currentPassword.IsValid = newPassword.IsValid = confirmPassword.IsValid = null;
            currentPassword.CanShowHiddenErrorMessage = newPassword.CanShowHiddenErrorMessage = false;
            confirmPassword.Errors = newPassword.Errors = currentPassword.Errors = new List<string>();
            if (!String.IsNullOrEmpty(confirmPassword.Value) || !String.IsNullOrEmpty(newPassword.Value) || !String.IsNullOrEmpty(currentPassword.Value))
            {
                CanStopValidatingPasswordfields = true;
                confirmPassword.Value = newPassword.Value = currentPassword.Value = string.Empty;
                CanStopValidatingPasswordfields = false;
            }
        }

        /// <summary>
        /// Leaving the page resets the email editor and the selection. Setting SelectedAccount to
        /// null runs ContractAccountSelectionChanged, which does nothing for null.
        /// </summary>
        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            verifyEmail.Value = null;
            email.Value = null;
            IsEnableConfirmEmail = false;
            CanEnableSubmitButton = true;
            ShowPendingVerificationMessage = false;
            SelectedAccount = null;
        }

        /// <summary>
        /// Order matters: the fields are cleared before the rules are rebuilt. The confirm rule
        /// copies newPassword.Value when it is created, so it is built last and holds the cleared
        /// value until OnNewPasswordEditCompleted refreshes it.
        /// </summary>
        public void EditingCredentialsSetup()
        {
            ClearPasswordFields();
            AddValidationRulesToCurrentPassword();
            AddValidationRulesToNewPassword();
            AddValidationRuleToConfirmPassword();
        }

        private void AddValidationRulesToCurrentPassword()
        {
            this.currentPassword.Validations.Clear();
            this.helper.AddIsNullOrEmptyRule(this.CurrentPassword, Constants.PasswordRequiredMessage);
        }

        private void AddValidationRulesToNewPassword()
        {
            this.newPassword.Validations.Clear();
            this.helper.AddIsNullOrEmptyRule(this.NewPassword, Constants.PasswordRequiredMessage);
            // The range rule is added at setup here; OnNewPasswordEditing adds another only if
            // none of that type is present.
            this.helper.AddRangeValidationRule(this.NewPassword, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        private void AddValidationRuleToConfirmPassword()
        {
            this.confirmPassword.Validations.Clear();
            this.helper.AddIsNullOrEmptyRule(this.ConfirmPassword, Constants.ConfirmPasswordRequiredMessage);
            // ReferenceFieldValue is a copy of the new password taken now; later edits to
            // NewPassword do not reach it until OnNewPasswordEditCompleted writes the new value
            // in.
            this.confirmPassword.Validations.Add(new ConfirmFieldValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmPasswordValidationErrorMessage,
                ReferenceFieldValue = this.newPassword.Value
            });
        }

        /// <summary>
        /// Adds a required rule and a pattern rule, appended to whatever rules are already there.
        /// The pattern accepts 6 to 50 characters (checked by the lookahead), each a letter, digit
        /// or one of # % $ ^ &amp; @ ! _ . -. For example "john.doe" passes, while "jo" (too short)
        /// and "john doe" (space) fail.
        /// </summary>
        public void AddValidationRulesToUserName()
        {
            this.AddIsNullOrEmptyRule(this.currentuserName, Constants.UserNameRequiredMessage);
            this.AddRegexPatternMatchRule(this.currentuserName, Constants.UserNameValidationErrorMessage, "^(?=.{6,50}$)([A-Za-z0-9#%$^&@!_.-]+)$");

        }

        /// <summary>
        /// Local variant of the helper's regex rule builder, used for the username; email rules go
        /// through helper.AddRegexPatternMatchRule instead.
        /// </summary>
        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string>()
            {
                ValidationMessage = validationMessage,
                RegexPatternTobeMatched = regexPatternToBeMatched
            });
        }

        /// <summary>
        /// One call adds the range, required and pattern rules, which is the set
        /// IsUserNameLengthValidationRuleAdded looks for. It appends and never clears.
        /// </summary>
        public void AddCurrentUserNameRangeValidationRule()
        {
            currentuserName.Validations.Add(new RangeValidationRule<string>()
            {
                MinimumLength = Constants.UserNameMinimumLength,
                MaxLength = Constants.UserNameMaxLength,
                ValidationMessage = Constants.UserNameRangeValidationErrorMessage
            });
            this.AddValidationRulesToUserName();
        }

        /// <summary>
        /// The base handler runs first; if it marks the view model as redirected, loading is
        /// skipped and the finally block still clears the busy flag. Biometric availability is
        /// queried before loading so the toggle can react to it.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            try
            {
                await base.OnAppearingAsync();
                if (this.isRedirected)
                {
                    return;
                }
                BiometricDeviceName = await biometricAuthentication.GetBiometricDeviceNameAsync();
                // A change to false through this property also switches the stored biometric
                // setting off.
                IsBiometricAuthAvailable = await biometricAuthentication.IsAvailableAsync(false);

                this.CanOpenEditableEmailView = false;
                this.CanOpenEditablePhoneNumbersView = false;
                this.IsOnAppearing = true;
                // Loads with cache allowed; OnRefreshed passes false instead.
                await this.OnLoadInitializerAsync(true);
                // Email rules are rebuilt after the profile has filled Email.Value, because
                // ResetPhoneAndEmailOnLoad replaced the Email object during loading.
                AddValidationRulesToEmail();

            }
            finally
            {
                // Clearing the busy flag here is what lets IsBiometricAuthEnabled accept writes
                // from the view.
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Builds the list of phone numbers to send, and calls the service only when at least one
        /// number differs from CurrentProfile. The full list is sent: existing entries go in with
        /// IsModified set per type, and new ones go in only when valid and changed. Service errors
        /// propagate to OnUpdatePhoneNumbersClickedAsync. When nothing changed, the editor closes
        /// without a call.
        /// </summary>
        private async Task UpdatePhoneNumbersAsync()
        {
            // All three blank means nothing to send: the fields are restored from the profile and
            // the editor closes.
            if (String.IsNullOrEmpty(this.LandLinePhoneNumber.Value) && String.IsNullOrEmpty(this.WorkPhoneNumber.Value) && String.IsNullOrEmpty(this.CellPhoneNumber.Value))
            {
                this.BindPhoneNumbers();
                this.CanOpenEditablePhoneNumbersView = false;
                return;
            }

            List<LegacyPhoneNumberInfo> updatedPhoneNumbers = new List<LegacyPhoneNumberInfo>();
            // Existing numbers are found by LocationCode equal to the enum name, such as "HOME". A
            // missing type gives null, which the comparisons below treat as different from the
            // field's digits.
            var oldLandLinePhoneNumber = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.HOME.ToString())?.Number;
            var oldMobilePhoneNumber = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.CELL.ToString())?.Number;
            var oldWorkPhoneNumber = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.WORK.ToString())?.Number;

            // Comparison uses RegexPatternChecker.GetDigitsFromString of the field, so the entered
            // text is reduced by that helper before it is compared with the stored number.
            bool isLandLineNumberChanged = oldLandLinePhoneNumber != RegexPatternChecker.GetDigitsFromString(this.landLinePhoneNumber.Value);
            bool isMobileNumberChanged = oldMobilePhoneNumber != RegexPatternChecker.GetDigitsFromString(this.cellPhoneNumber.Value);

            bool isWorkNumberChanged = oldWorkPhoneNumber != RegexPatternChecker.GetDigitsFromString(this.workPhoneNumber.Value);

            var landLinePhonenumberExistingDetails = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.HOME.ToString());

            // An existing home entry is always sent, keeping its extension, with IsModified saying
            // whether it changed.
            if (landLinePhonenumberExistingDetails != null)
            {
                updatedPhoneNumbers.Add(new LegacyPhoneNumberInfo()
                {
                    Number = RegexPatternChecker.GetDigitsFromString(this.landLinePhoneNumber.Value),
                    LocationCode = landLinePhonenumberExistingDetails.LocationCode,
                    Extension = landLinePhonenumberExistingDetails.Extension,
                    IsModified = isLandLineNumberChanged,
                    PreviousNumber = oldLandLinePhoneNumber
                });
            }
            else if (this.LandLinePhoneNumber.IsValid == true && isLandLineNumberChanged)
            {
                updatedPhoneNumbers.Add(new LegacyPhoneNumberInfo()
                {
                    Number = RegexPatternChecker.GetDigitsFromString(this.landLinePhoneNumber.Value),
                    LocationCode = PhoneType.HOME.ToString(),
                    IsModified = isLandLineNumberChanged,
                    PreviousNumber = string.Empty
                });
            }


            var cellPhonenumberExistingDetails = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.CELL.ToString());
            // The cell branch differs from home and work: an existing cell entry is sent as-is
            // only when unchanged. When changed, it is sent only if the field is valid, with the
            // old extension and previous number carried over when an entry existed.
            if (cellPhonenumberExistingDetails != null && !isMobileNumberChanged)
            {
                updatedPhoneNumbers.Add(new LegacyPhoneNumberInfo()
                {
                    Number = RegexPatternChecker.GetDigitsFromString(this.cellPhoneNumber.Value),
                    LocationCode = cellPhonenumberExistingDetails.LocationCode,
                    Extension = cellPhonenumberExistingDetails.Extension,
                    IsModified = isMobileNumberChanged,
                    PreviousNumber = oldMobilePhoneNumber
                });
            }
            else if (isMobileNumberChanged)
            {
                if (this.cellPhoneNumber.IsValid == true)
                {
                    updatedPhoneNumbers.Add(new LegacyPhoneNumberInfo()
                    {
                        Number = RegexPatternChecker.GetDigitsFromString(this.cellPhoneNumber.Value),
                        LocationCode = PhoneType.CELL.ToString(),
                        Extension = cellPhonenumberExistingDetails?.Extension,
                        IsModified = isMobileNumberChanged,
                        PreviousNumber = oldMobilePhoneNumber ?? string.Empty
                    });
                }

            }

            var workPhonenumberExistingDetails = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.WORK.ToString());

            // Work follows the same rules as home: an existing entry is always sent, and a new one
            // only when valid and changed.
            if (workPhonenumberExistingDetails != null)
            {
                updatedPhoneNumbers.Add(new LegacyPhoneNumberInfo()
                {
                    Number = RegexPatternChecker.GetDigitsFromString(this.workPhoneNumber.Value),
                    LocationCode = workPhonenumberExistingDetails.LocationCode,
                    Extension = workPhonenumberExistingDetails.Extension,
                    IsModified = isWorkNumberChanged,
                    PreviousNumber = oldWorkPhoneNumber
                });
            }
            else if (this.workPhoneNumber.IsValid == true && isWorkNumberChanged)
            {
                updatedPhoneNumbers.Add(new LegacyPhoneNumberInfo()
                {
                    Number = RegexPatternChecker.GetDigitsFromString(this.workPhoneNumber.Value),
                    LocationCode = PhoneType.WORK.ToString(),
                    IsModified = isWorkNumberChanged,
                    PreviousNumber = string.Empty
                });
            }

            // The repeated terms reduce to: any of the three numbers changed.
            if (isLandLineNumberChanged || isWorkNumberChanged || isLandLineNumberChanged || isWorkNumberChanged || isLandLineNumberChanged || isWorkNumberChanged || isMobileNumberChanged)
            {
                // The service returns a bool for success. Interaction records are written only
                // after it succeeds, one per changed type, with the old and new numbers as tokens.
                if (await this.customerService.UpdatePhoneNumbersAsync(updatedPhoneNumbers, App.Locator.CredentialsService.AuthToken))
                {
                    if (isLandLineNumberChanged)
                    {
                        await interactionRecord.CreateAsync(new AccountInteractionRecord
                        {
                            InteractionType = Constants.InteractionRecord.InteractionType.UpdateLandLinePhoneNumber,
                            Tokens = new Dictionary<string, string> {
                                { "OldLandLineNumber", landLinePhonenumberExistingDetails?.Number},
                                { "NewLandLineNumber", RegexPatternChecker.GetDigitsFromString(this.landLinePhoneNumber.Value)}
                            }
                        });
                    }

                    if (isWorkNumberChanged)
                    {
                        await interactionRecord.CreateAsync(new AccountInteractionRecord
                        {
                            InteractionType = Constants.InteractionRecord.InteractionType.UpdateWorkPhoneNumber,
                            Tokens = new Dictionary<string, string>
                            {
                                {"OldWorkNumber" , workPhonenumberExistingDetails?.Number},
                                { "NewWorkNumber", RegexPatternChecker.GetDigitsFromString(this.workPhoneNumber.Value)}
                            }
                        });
                    }

                    if (isMobileNumberChanged)
                    {
                        await interactionRecord.CreateAsync(new AccountInteractionRecord
                        {
                            InteractionType = Constants.InteractionRecord.InteractionType.UpdateMobilePhoneNumber,
                            Tokens = new Dictionary<string, string> {
                                {"OldCellNumber" , cellPhonenumberExistingDetails?.Number},
                                {"NewCellNumber" , RegexPatternChecker.GetDigitsFromString(this.cellPhoneNumber.Value)}
                            }
                        });
                    }

                    // The sent list replaces the profile's list, so later change checks and
                    // BindPhoneNumbers compare against what was just saved.
                    CurrentProfile.PhoneNumbers = updatedPhoneNumbers;
                    this.CanOpenEditablePhoneNumbersView = false;
                    this.IsActivityInProgress = false;
                    this.BindPhoneNumbers();

                    await ShowAlertDialog("Your phone number has been updated", "Success!");
                }
                else
                {
                    // On failure the editor stays open with the typed values, so the user can
                    // retry.
                    IsActivityInProgress = false;

                    await ShowAlertDialog("Your phone number update failed. Please try again.", "We're sorry.");
                }
            }
            else
            {
                this.CanOpenEditablePhoneNumbersView = false;
                this.IsActivityInProgress = false;
                this.BindPhoneNumbers();
            }
        }

        /// <summary>
        /// Clears before adding, so repeated setup does not stack rules; 10 is passed through to
        /// the helper's formatted phone rule.
        /// </summary>
        private void AddValidationRulesToPhoneNumber(ValidatableObject<string> phoneNumber)
        {
            phoneNumber.Validations.Clear();
            this.helper.AddFormattedPhoneNumberValidationRule(phoneNumber, 10, Constants.PhoneNumberValidationErrorMessage);
        }

        /// <summary>
        /// Re-entry guard for ContractAccountSelectionChanged, set for the duration of one
        /// selection change.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; }

        /// <summary>
        /// Filled by GetProfileAsync; email and phone logic compare user input against it, and
        /// several of those paths read it without a null check.
        /// </summary>
        public ProfileInfo CurrentProfile { get; set; }

        /// <summary>
        /// Read straight from the feature toggle on each access; it raises no change notification.
        /// </summary>
        public bool IsEmailVerificationEnabled => Features.EmailVerification.Enabled;

        public bool IsMakePaymentBalanceControlContentVisible { get; set; }

        public ObservableCollection<AccountInfo> Accounts
        {
            get
            {
                return this.accounts;
            }

            set
            {
                Set(ref accounts, value, nameof(Accounts));
            }
        }

        public string AccountName
        {
            get
            {
                return this.accountName;
            }

            set
            {
                Set(ref accountName, value, nameof(AccountName));
            }
        }

        public string AccountNumber
        {
            get
            {
                return this.accountNumber;
            }

            set
            {
                Set(ref accountNumber, value, nameof(AccountNumber));
            }
        }

        public string Address
        {
            get
            {
                return this.address;
            }

            set
            {
                Set(ref address, value, nameof(Address));
            }
        }

        public string UnitNumber
        {
            get
            {
                return this.unitNumber;
            }

            set
            {
                Set(ref unitNumber, value, nameof(UnitNumber));
            }
        }

        /// <summary>
        /// Set returns true only on a real change, so choosing the current account again does not
        /// reload the account details.
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get
            {
                return this.selectedAccount;
            }

            set
            {
                if (Set(ref selectedAccount, value, nameof(SelectedAccount)))
                {
                    ContractAccountSelectionChanged(value);
                }
            }
        }

        public double? PaymentBalance
        {
            get
            {
                return this.paymentBalance;
            }

            set
            {
                Set(ref paymentBalance, value, nameof(PaymentBalance));
            }
        }

        public bool IsAccountsPickerIconVisible
        {
            get
            {
                return this.isAccountsPickerIconVisible;
            }

            set
            {
                Set(ref isAccountsPickerIconVisible, value, nameof(IsAccountsPickerIconVisible));
            }
        }

        public bool CanOpenUserNameEditView
        {
            get
            {
                return this.canOpenUserNameEditView;
            }

            set
            {
                Set(ref canOpenUserNameEditView, value, nameof(CanOpenUserNameEditView));
            }
        }

        public bool CanOpenDefaultView
        {
            get
            {
                return this.canOpenDefaultView;
            }

            set
            {
                Set(ref canOpenDefaultView, value, nameof(CanOpenDefaultView));
            }
        }

        public bool CanOpenEditableCredentialsView
        {
            get
            {
                return this.canOpenEditableCredentialsView;
            }

            set
            {
                Set(ref canOpenEditableCredentialsView, value, nameof(CanOpenEditableCredentialsView));
            }
        }

        public bool CanEnableUpdateEmailButton
        {
            get { return this.canEnableUpdateEmailButton; }
            set { Set(ref canEnableUpdateEmailButton, value, nameof(CanEnableUpdateEmailButton)); }
        }

        public bool CanEnableUpdatePhoneButton
        {
            get { return this.canEnableUpdatePhoneButton; }
            set { Set(ref canEnableUpdatePhoneButton, value, nameof(CanEnableUpdatePhoneButton)); }
        }

        public bool CanEnableUpdatePasswordButton
        {
            get
            {
                return this.canEnableUpdatePasswordButton;
            }

            set
            {
                Set(ref canEnableUpdatePasswordButton, value, nameof(CanEnableUpdatePasswordButton));
            }
        }

        public bool CanEnableUpdateUsernameButton
        {
            get
            {
                return this.canEnableUpdateUsernameButton;
            }

            set
            {
                Set(ref canEnableUpdateUsernameButton, value, nameof(CanEnableUpdateUsernameButton));
            }
        }

        /// <summary>
        /// While true, the password editing handlers skip Validate; ClearPasswordFields raises it
        /// around its value resets.
        /// </summary>
        public bool CanStopValidatingPasswordfields { get; set; }

        /// <summary>
        /// Username counterpart of the flag above, raised by ClearUsernameFields and read by
        /// OnCurrentUserNameEditing and ValidateCurrentPassword.
        /// </summary>
        public bool CanStopValidatingUsernamefields { get; set; }

        public ICommand UserNameEditCommand { get; set; }

        public ICommand UserNameCancelButtonCommand { get; set; }

        public ICommand UpdateUserNameButtonCommand { get; set; }

        public ICommand PasswordEditCommand { get; set; }

        public ICommand PasswordUpdateCancelButtonCommand { get; set; }

        public ICommand UpdatePasswordButtonCommand { get; set; }

        public ICommand ValidateCurrentPasswordEditingCommand { get; set; }

        public ICommand ValidateCurrentPasswordUserNameEditingCommand { get; set; }

        public ICommand ValidateCurrentUserNameEditingCommand { get; set; }

        public ICommand ValidateNewUserNameEditingCompletedCommand { get; set; }

        public ICommand ValidateNewPasswordEditingCommand { get; set; }

        public ICommand ValidateNewPasswordEditingCompletedCommand { get; set; }

        public ICommand ValidateConfirmPasswordCommand { get; set; }

        public ValidatableObject<string> Email
        {
            get { return this.email; }
            set { Set(ref email, value, nameof(Email)); }
        }

        /// <summary>
        /// Rebuilds the confirm field's rules: required, plus a text match against Email.Value as
        /// it is now. Because UpdateStatusOfUpdateEmailButton clears these rules, the next confirm
        /// edit rebuilds them with the latest email.
        /// </summary>
        private void AddValidationRulesToVerifyEmail()
        {
            this.VerifyEmail.Validations.Clear();
            this.helper.AddIsNullOrEmptyRule(this.VerifyEmail, Constants.EmailRequiredMessage);
            this.helper.AddTextMatchRule(this.VerifyEmail, Constants.EmailValidationMatchingErrorMessage, this.Email.Value);
        }

        public bool CanOpenEditableEmailView
        {
            get { return this.canOpenEditableEmailView; }
            set { Set(ref canOpenEditableEmailView, value, nameof(CanOpenEditableEmailView)); }
        }

        public ICommand EditEmailCommand { get; set; }

        public ICommand UpdateEmailButtonCommand { get; set; }

        public ICommand EmailUpdateCancelButtonCommand { get; set; }

        public ICommand ValidateEmailEditingCommand { get; set; }

        public ICommand ValidateVerifyEmailCommand { get; set; }

        public ValidatableObject<string> LandLinePhoneNumber
        {
            get { return this.landLinePhoneNumber; }
            set { Set(ref landLinePhoneNumber, value, nameof(LandLinePhoneNumber)); }
        }

        public ValidatableObject<string> CellPhoneNumber
        {
            get { return this.cellPhoneNumber; }
            set { Set(ref cellPhoneNumber, value, nameof(CellPhoneNumber)); }
        }

        public ValidatableObject<string> WorkPhoneNumber
        {
            get { return this.workPhoneNumber; }
            set { Set(ref workPhoneNumber, value, nameof(WorkPhoneNumber)); }
        }

        public bool CanOpenEditablePhoneNumbersView
        {
            get { return this.canOpenEditablePhoneNumbersView; }
            set { Set(ref canOpenEditablePhoneNumbersView, value, nameof(CanOpenEditablePhoneNumbersView)); }
        }

        public bool IsUpdateButtonVisibleForFirstTime
        {
            get { return this.isUpdateButtonVisibleForFirstTime; }
            set { Set(ref this.isUpdateButtonVisibleForFirstTime, value, nameof(this.IsUpdateButtonVisibleForFirstTime)); }
        }

        public ICommand ValidateLandLinePhoneNumberCommand { get; set; }

        public ICommand ValidateCellPhoneNumberCommand { get; set; }

        public ICommand ValidateWorkPhoneNumberCommand { get; set; }

        public ICommand EditPhoneNumbersCommand { get; set; }

        public ICommand UpdatePhoneNumbersButtonCommand { get; set; }

        public ICommand PhoneNumbersUpdateCancelButtonCommand { get; set; }

        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }

        /// <summary>
        /// The view passes the Picker as the command parameter; focusing it opens the account list.
        /// Any other object, or null, throws inside the try and is only logged.
        /// </summary>
        public void ExecuteTapAccountsDropDownIcon(Object obj)
        {
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapAccountsDropDownIcon));
            }
        }

        /// <summary>
        /// Loads the profile and copies the name, username, email and phone numbers into the bound
        /// fields. When offline, it alerts and returns with CurrentProfile unchanged. Service
        /// errors are logged without an alert, unlike the account load.
        /// </summary>
        public async Task GetProfileAsync(bool useCache = true)
        {
            try
            {
                // The connectivity flag is turned into one of two resource strings and compared
                // back, so the test depends on those two resources being different.
                var message = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;

                if (message == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(Resx.AppResources.InternetConnectivity, Resx.AppResources.Alert, Resx.AppResources.OKParameter);
                    return;
                }

                CurrentProfile = await this.customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                // A full name saved in Settings takes precedence over the name formatted from the
                // profile.
                if (string.IsNullOrEmpty(Settings.UserFullName))
                {
                    AccountName = this.helper.GetFormattedFullName(CurrentProfile?.CustomerName);
                }
                else
                {
                    AccountName = Settings.UserFullName;
                }

                CurrentUserName.Value = Settings.UserName;
                // An address awaiting verification is shown in preference to the profile's current
                // email, matching what OnUpdateEmailClickedAsync stored.
                Email.Value = !string.IsNullOrWhiteSpace(this.PendingEmailVerification) ? this.PendingEmailVerification : CurrentProfile?.EmailAddress;

                BindPhoneNumbers();
            }
            catch (HttpRequestExceptionEx error)
            {
                App.Telemetry.Error(error, GetType(), nameof(GetProfileAsync));
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), nameof(GetProfileAsync));
            }
        }

        /// <summary>
        /// Reloads the account list and selects the last viewed account, falling back to the first.
        /// Nothing changes when the result is null or has no accounts. Service errors are logged
        /// and shown, using the server's message when the exception carries one.
        /// </summary>
        public async Task GetAccountsAndPayAmountForFirstAccountAsync(bool useCache = true)
        {
            try
            {
                var accountResult = await this.accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);

                if (accountResult?.Accounts?.Count > 0)
                {
                    // The picker icon appears only with two or more accounts; with one there is
                    // nothing to choose.
                    var multipleAccounts = accountResult.Accounts.Count > 1 ? true : false;

                    if (multipleAccounts)
                    {
                        IsAccountsPickerIconVisible = true;
                    }
                    else
                    {
                        IsAccountsPickerIconVisible = false;
                    }

                    // The existing collection is cleared and refilled, not replaced, so bindings
                    // keep the same instance.
                    Accounts.Clear();

                    foreach (var account in accountResult.Accounts)
                    {
                        Accounts.Add(account);
                    }

                    var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();

                    // Check the Last viewed account in present in the returned set of accounts
                    var checkForLastViewedAccount = false;
                    // The stored account counts only if an account with the same number, after
                    // trimming both sides, is in the new list. For example, " 123" stored matches
                    // "123 " returned.
                    if (lastViewedAccount != null && accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                    {
                        checkForLastViewedAccount = true;
                    }

                    // When nothing valid is stored, the first account becomes the last viewed one
                    // and is saved, so the next visit finds it.
                    if (lastViewedAccount == null || !checkForLastViewedAccount)
                    {
                        lastViewedAccount = Accounts.FirstOrDefault();
                        appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                    }

                    // Runs ContractAccountSelectionChanged through the setter when this differs
                    // from the current selection.
                    SelectedAccount = lastViewedAccount;
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                }
            }

            catch (HttpRequestExceptionEx error)
            {
                App.Telemetry.Error(error, this.GetType(), nameof(GetAccountsAndPayAmountForFirstAccountAsync));
                await ShowAlertDialog(
                        error?.ErrorDetails?.Message
                        ?? "We’re experiencing system issues. Please try again later.",
                        AppResources.Error);
            }

            catch (Exception error)
            {
                App.Telemetry.Error(error, this.GetType(), nameof(GetAccountsAndPayAmountForFirstAccountAsync));
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.",
                       AppResources.Error);
            }
        }

        /// <summary>
        /// Copies the chosen account's number, service address, unit and mailing address into the
        /// display properties and records it as last viewed. A null account changes nothing. The
        /// guard flag stops a nested call while one is running.
        /// </summary>
        public void ContractAccountSelectionChanged(AccountInfo value)
        {
            if (IsContractAccountChangedInProgress)
            {
                return;
            }
            try
            {
                this.IsContractAccountChangedInProgress = true;

                if (value != null)
                {
                    IsActivityInProgress = true;

                    // Clears only the per-account fields, because the type string is
                    // "AccountsSelectionChange".
                    this.ResetPage("AccountsSelectionChange");
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = value?.AccountNumber?.Trim();
                    Address = value?.unFormattedAddress?.line_1?.Trim();
                    UnitNumber = value.UnitNumberDescription;
                    StandardAddressLine1 = value?.MailingAddressUnFormatted?.line_1?.Trim() + ", " + value?.MailingAddressUnFormatted?.line_2?.Trim();
                    if (value?.MailingAddressUnFormatted?.city?.Trim() == string.Empty && value?.MailingAddressUnFormatted?.state?.Trim() == string.Empty
                        && value?.MailingAddressUnFormatted?.postal_code?.Trim() == string.Empty && value?.MailingAddressUnFormatted?.country?.Trim() == string.Empty)
                    {
                        StandardAddressLine2 = string.Empty;
                    }
                    else
                        StandardAddressLine2 = value?.MailingAddressUnFormatted?.city?.Trim() + ", " + value?.MailingAddressUnFormatted?.state?.Trim() + ", "
                        + value?.MailingAddressUnFormatted?.postal_code?.Trim() + ", " + value?.MailingAddressUnFormatted?.country?.Trim();
                }
            }
            catch (HttpRequestExceptionEx) // For 404 ,500 service calls
            {
                IsActivityInProgress = false;
                // The alert is not awaited because this method is synchronous; it is started and
                // left to finish on its own.
                ShowAlertDialog("We’re experiencing system issues. Please try again later.",
                       AppResources.Error);
            }
            catch (Exception) //For other exceptions 
            {
                IsActivityInProgress = false;
                ShowAlertDialog("We’re experiencing system issues. Please try again later.",
                       AppResources.Error);
            }
            finally
            {
                // The guard is always released; the busy flag is cleared only when a non-null
                // account set it.
                this.IsContractAccountChangedInProgress = false;
                if (value != null)
                {
                    IsActivityInProgress = false;
                }
            }
        }

        /// <summary>
        /// Clears the bound fields. "AccountsSelectionChange" clears only the per-account display
        /// and balance; any other value also empties the account list, name, email and phone fields
        /// and recomputes both Update button states. The type is trimmed before the comparison, and
        /// a null type throws and is logged.
        /// </summary>
        public void ResetPage(string type)
        {
            try
            {
                if (string.Equals(type.Trim(), "AccountsSelectionChange"))
                {
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    UnitNumber = string.Empty;
                    PaymentBalance = null;
                }
                else
                {
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    UnitNumber = string.Empty;
                    Accounts.Clear();
                    PaymentBalance = null;
                    IsAccountsPickerIconVisible = false;
                    AccountName = string.Empty;
                    Email.Value = null;
                    LandLinePhoneNumber.Value = null;
                    CellPhoneNumber.Value = null;
                    WorkPhoneNumber.Value = null;
                    UpdateStatusOfUpdatePhoneButton();
                    UpdateStatusOfUpdateEmailButton();
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ResetPage));
            }
        }

        /// <summary>
        /// Replaces the phone and email objects with new ones, which drops their old values, errors
        /// and rules, then adds fresh rules. Setting the properties raises change notifications so
        /// the view rebinds to the new objects.
        /// </summary>
        public void ResetPhoneAndEmailOnLoad()
        {
            try
            {
                LandLinePhoneNumber = new ValidatableObject<string>();
                CellPhoneNumber = new ValidatableObject<string>();
                WorkPhoneNumber = new ValidatableObject<string>();
                this.EditingPhoneNumbersSetup();
                Email = new ValidatableObject<string>();
                this.AddValidationRulesToEmail();
                UpdateStatusOfUpdatePhoneButton();
                UpdateStatusOfUpdateEmailButton();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ResetPhoneAndEmailOnLoad));
            }
        }

        /// <summary>
        /// Cancelling the username editor also closes the credentials editor and resets the
        /// username fields.
        /// </summary>
        public void OnUserNameCancelUpdateClicked()
        {
            this.CanOpenDefaultView = true;
            this.CanOpenUserNameEditView = false;
            CanOpenEditableCredentialsView = false;
            this.ClearUsernameFields();
        }

        /// <summary>
        /// Returns to the default view and empties all three password fields.
        /// </summary>
        public void OnPasswordUpdateCancelClicked()
        {
            this.CanOpenDefaultView = true;
            this.CanOpenEditableCredentialsView = false;
            this.ClearPasswordFields();
        }

        /// <summary>
        /// Changes the username after checking the current password. It does nothing, with no
        /// alert, unless both fields have IsValid == true; null counts as not validated. On success
        /// the new name is stored in Settings and all editors close.
        /// </summary>
        public async Task OnUserNameUpdateClickedAsync()
        {
            try
            {
                if (this.IsCurrentUsernameFieldsValid())
                {
                    this.IsActivityInProgress = true;

                    // The current password is sent with the new username; a 401 from this call is
                    // reported below as a password mismatch.
                    var response = await authenticateService.UpdateUsername_Micro(this.CurrentUserName.Value, this.CurrentPassword.Value);

                    if (response.success)
                    {
                        Settings.UserName = this.CurrentUserName.Value;
                        CanOpenEditableCredentialsView = false;
                        CanOpenDefaultView = true;
                        CanOpenUserNameEditView = false;
                        IsActivityInProgress = false;
                        Settings.IsUserNameUpdated = true;
                        await ShowAlertDialog("Your username has been updated", "Success!");
                        return;
                    }
                    else
                    {
                        // A failed update clears the stored updated flag and keeps the editor
                        // open.
                        Settings.IsUserNameUpdated = false;
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your username update failed. Please try again.", "We're sorry.");
                    }
                }
            }
            catch (ServiceAuthenticationException serachex)
            {
                await ShowAlertDialog(serachex?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.", "");
            }
            catch (HttpRequestExceptionEx error)
            {

                if (error.HttpCode == HttpStatusCode.Unauthorized)
                {
                    await this.ShowAlertDialog("Sorry, the password you entered does not match our records. Please try again.", "");
                }
                else
                    await this.ShowAlertDialog(error?.ErrorDetails?.Message
                        ?? "We’re experiencing system issues. Please try again later.",
                        "");
            }
            catch (Exception)
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
            }
            finally
            {
                // Runs on every path, including the early return after success.
                IsActivityInProgress = false;
            }


        }

        /// <summary>
        /// Changes the password. When the fields are not all valid, it only runs their validators
        /// so the errors appear. On success the alert is given a callback that signs in again with
        /// the new password.
        /// </summary>
        public async Task OnUpdateCredentialsClickedAsync()
        {
            try
            {
                if (this.IsPasswordFieldsValid())
                {
                    this.IsActivityInProgress = true;

                    var response = await this.authenticateService.ResetPassword(this.currentPassword.Value, this.newPassword.Value, App.Locator.CredentialsService.AuthToken);
                    if (response)
                    {
                        this.IsActivityInProgress = false;
                        // The callback is an async lambda used as an Action, so any exception it
                        // throws is not seen here; GetNewAuthtokenAfterPasswordUpdateAsync handles
                        // its own errors.
                        await ShowAlertDialog("Your password has been updated", "Success!", "", new Action(async () =>
                        {
                            await GetNewAuthtokenAfterPasswordUpdateAsync();
                        }));

                        return;
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await this.ShowAlertDialog("Your password update failed. Please try again.", "We're sorry.");
                    }
                }
                else
                {
                    this.currentPassword.Validate();
                    this.newPassword.Validate();
                    this.confirmPassword.Validate();
                }
            }
            catch (ServiceAuthenticationException serachex)
            {
                await ShowAlertDialog(serachex?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.", "");
            }
            catch (HttpRequestExceptionEx error)
            {
                await this.ShowAlertDialog(error?.ErrorDetails?.Message
                    ?? "We’re experiencing system issues. Please try again later.",
                    "");
            }
            catch (Exception error)
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                App.Telemetry.Error(error, GetType(), nameof(OnUpdateCredentialsClickedAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Replaces the stored credentials after a password change: they are deleted, then the user
        /// signs in with Settings.UserName and the new password. It reads newPassword.Value, so the
        /// password fields must not be cleared before this runs. A failed or throwing sign-in leads
        /// to a full sign-out.
        /// </summary>
        public async Task GetNewAuthtokenAfterPasswordUpdateAsync()
        {
            try
            {
                IsActivityInProgress = true;
                this.credentialsService.DeleteCredentials();
                var response = await this.authenticateService.MainSignIn(Settings.UserName, this.newPassword.Value);
                if (!response)
                {
                    await OnGetNewAuthTokenFailedAsync();
                }
            }
            catch (Exception ex)
            {
                await OnGetNewAuthTokenFailedAsync();
                App.Telemetry.Error(ex, GetType(), nameof(GetNewAuthtokenAfterPasswordUpdateAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
            // The editors close after the finally block, whatever the sign-in result.
            this.CanOpenEditableCredentialsView = false;
            this.CanOpenDefaultView = true;
            this.CanOpenUserNameEditView = false;
        }

        /// <summary>
        /// Signs the user out from this page. The busy flag is set before and after and not cleared
        /// here; the caller's finally block clears it.
        /// </summary>
        private async Task OnGetNewAuthTokenFailedAsync()
        {
            IsActivityInProgress = true;
            await helper.PerformSignoutAsync("AccountSecurityPage");
            IsActivityInProgress = true;
        }

        /// <summary>
        /// Handles each keystroke in the new username field: a null value is ignored, the full
        /// username rule set is added once the length reaches the minimum, and validation runs
        /// unless a reset is in progress.
        /// </summary>
        public void OnCurrentUserNameEditing()
        {
            if (this.currentuserName.Value == null)
                return;
            // We need to check for the length of the current username value entered by the user, If it reaches 6. 
            // The range validation should be added as an Additional Rule and the validation needs to be performed

            if (this.currentuserName.Value.Length >= Constants.UserNameMinimumLength && !IsUserNameLengthValidationRuleAdded())
            {
                AddCurrentUserNameRangeValidationRule();
            }

            if (!this.CanStopValidatingUsernamefields)
            {
                this.currentuserName.Validate();
            }
        }

        /// <summary>
        /// On completion the rules are added regardless of length and validation always runs, so a
        /// short name is flagged even if the length threshold was never reached while typing.
        /// </summary>
        public void OnNewUserNameEditingCompleted()
        {
            if (!IsUserNameLengthValidationRuleAdded())
            {
                AddCurrentUserNameRangeValidationRule();
            }

            this.currentuserName.Validate();
        }

        /// <summary>
        /// Handles the current password field in the username editor: it adds the range rule when
        /// the typed length equals the minimum, then validates unless a username reset is in
        /// progress, and refreshes the username Update button.
        /// </summary>
        public void ValidateCurrentPassword()
        {
            if (this.currentPassword.Value == null)
                return;
            // We need to check for the length of the current password value entered by the user, If it reaches 8. 
            // The range validation should be added as an Additional Rule and the validation needs to be performed

            if (this.currentPassword.Value.Length == Constants.PasswordMinimumLength && !IsCurrentPasswordRangeValidationRuleAdded())
            {
                AddCurrentPasswordRangeValidationRule();
            }

            if (!this.CanStopValidatingUsernamefields)
            {
                this.currentPassword.Validate();
                if (String.IsNullOrEmpty(this.CurrentUserName.Value))
                {
                    CanStopValidatingUsernamefields = false;
                }
            }

            this.UpdateStatusOfUpdateCurrentUserButton();
        }

        /// <summary>
        /// Starts the account, profile and country/state loads together, then awaits them one by
        /// one before announcing "AccountsChanged". ResetPhoneAndEmailOnLoad runs first, so the
        /// profile load fills fresh field objects. An exception from an awaited task skips the
        /// later awaits and the message, but the other tasks keep running.
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                IsActivityInProgress = true;
                this.CanOpenDefaultView = true;
                this.CanOpenUserNameEditView = false;
                this.ResetPhoneAndEmailOnLoad();

                var getAccountTask = this.GetAccountsAndPayAmountForFirstAccountAsync(useCache);
                var getProfileTak = this.GetProfileAsync(useCache);
                // PopulateCountryandState has no handler of its own, so its failures reach the
                // catch below; the other two loads catch their own errors.
                var getCountryAndState = this.PopulateCountryandState(useCache);
                await getAccountTask;
                await getProfileTak;
                await getCountryAndState;
                MessagingCenter.Send(this, "AccountsChanged");
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;
                App.Telemetry.Error(error, GetType(), nameof(OnLoadInitializerAsync));
            }
        }

        /// <summary>
        /// Password-editor counterpart of ValidateCurrentPassword: it checks
        /// CanStopValidatingPasswordfields and refreshes the password Update button instead.
        /// </summary>
        public void OnCurrentPasswordEditing()
        {
            if (this.currentPassword.Value == null)
                return;
            // We need to check for the length of the current password value entered by the user, If it reaches 8. 
            // The range validation should be added as an Additional Rule and the validation needs to be performed

            if (this.currentPassword.Value.Length == Constants.PasswordMinimumLength && !IsCurrentPasswordRangeValidationRuleAdded())
            {
                AddCurrentPasswordRangeValidationRule();
            }

            if (!this.CanStopValidatingPasswordfields)
            {
                this.currentPassword.Validate();
                if (String.IsNullOrEmpty(this.NewPassword.Value))
                {
                    CanStopValidatingPasswordfields = false;
                }
            }

            this.UpdateStatusOfUpdatePasswordButton();
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of RangeValidationRule would not count.
        /// </summary>
        public bool IsNewPasswordRangeValidationRuleAdded()
        {
            var existingValidationRule = this.newPassword.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>));
            return existingValidationRule != null;
        }

        /// <summary>
        /// True only when the range, required and pattern rules are all present, which is what
        /// AddCurrentUserNameRangeValidationRule adds in one call. ClearUsernameFields leaves these
        /// rules, so once added this stays true.
        /// </summary>
        public bool IsUserNameLengthValidationRuleAdded()
        {
            var existingRangeValidationRule = this.currentuserName.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>));
            var existingRequiredValidationRule = this.currentuserName.Validations.ToList().Find(q => q.GetType() == typeof(IsNotNullOrEmptyRule<string>));
            var existingRegexpatternValidationRule = this.currentuserName.Validations.ToList().Find(q => q.GetType() == typeof(RegexPatternMatchRule<string>));
            return existingRangeValidationRule != null && existingRequiredValidationRule != null && existingRegexpatternValidationRule != null;
        }

        /// <summary>
        /// Handles each keystroke in the new password field: it adds the range rule at the minimum
        /// length if no range rule exists, validates unless a reset is in progress, and refreshes
        /// the password Update button.
        /// </summary>
        public void OnNewPasswordEditing()
        {
            if (this.newPassword.Value == null)
                return;
            // We need to check for the length of the new password value entered by the user, If it reaches 8. 
            // The range validation should be added as an Additional Rule and the validation needs to be performed

            if (this.newPassword.Value.Length == Constants.PasswordMinimumLength && !IsNewPasswordRangeValidationRuleAdded())
            {
                AddNewPasswordRangeValidationRule();
            }

            if (!this.CanStopValidatingPasswordfields)
            {
                this.newPassword.Validate();
                if (String.IsNullOrEmpty(this.ConfirmPassword.Value))
                {
                    CanStopValidatingPasswordfields = false;
                }
            }

            this.UpdateStatusOfUpdatePasswordButton();
        }

        /// <summary>
        /// Runs when the user leaves the new password field. It validates the full rule set and,
        /// once the new password is valid, points the confirm rule at the new value and revalidates
        /// confirm. That way a confirm entry typed earlier is rechecked against the final password.
        /// </summary>
        public void OnNewPasswordEditCompleted()
        {
            if (this.newPassword.Value == null)
                return;
            // We are adding the range validation explicitly because, here we need to compute the range validation regardless of the length
            // of the entered password. Because this is the last field that user will be entering .

            if (!IsNewPasswordRangeValidationRuleAdded())
            {
                AddNewPasswordRangeValidationRule();
            }

            this.newPassword.Validate();

            if (this.newPassword.IsValid == true)
            {
                ((ConfirmFieldValidationRule<string>)this.confirmPassword.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmFieldValidationRule<string>))).ReferenceFieldValue = this.NewPassword.Value;
                this.confirmPassword.Validate();
            }

            this.UpdateStatusOfUpdatePasswordButton();
        }

        public void AddNewPasswordRangeValidationRule()
        {
            this.helper.AddRangeValidationRule(this.NewPassword, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        /// <summary>
        /// Validates the confirm entry unless a reset is in progress, then lowers the stop flag so
        /// later edits validate.
        /// </summary>
        public void OnConfirmPasswordEditing()
        {
            if (this.confirmPassword.Value == null)
                return;
            if (!this.CanStopValidatingPasswordfields)
            {
                this.confirmPassword.Validate();
            }

            CanStopValidatingPasswordfields = false;

            this.UpdateStatusOfUpdatePasswordButton();
        }

        /// <summary>
        /// IsValid is nullable; null (not yet validated) counts as invalid, so a field the user
        /// never touched blocks the update.
        /// </summary>
        public bool IsCurrentUsernameFieldsValid()
        {
            return this.currentuserName.IsValid == true && this.currentPassword.IsValid == true;
        }

        public bool IsPasswordFieldsValid()
        {
            return this.currentPassword.IsValid == true && this.newPassword.IsValid == true && this.confirmPassword.IsValid == true;
        }

        public bool IsCurrentPasswordRangeValidationRuleAdded()
        {
            var existingValidationRule = this.currentPassword.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>));
            return existingValidationRule != null;
        }

        public void AddCurrentPasswordRangeValidationRule()
        {
            this.helper.AddRangeValidationRule(this.CurrentPassword, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        /// <summary>
        /// Flipping only when the flag and the validity differ leaves the flag equal to the
        /// validity, and raises a change notification only when it actually changes.
        /// </summary>
        public void UpdateStatusOfUpdateCurrentUserButton()
        {
            if (this.canEnableUpdateUsernameButton != this.IsCurrentUsernameFieldsValid())
            {
                this.CanEnableUpdateUsernameButton = !this.canEnableUpdateUsernameButton;
            }
        }

        public void UpdateStatusOfUpdatePasswordButton()
        {
            if (this.canEnableUpdatePasswordButton != this.IsPasswordFieldsValid())
            {
                this.CanEnableUpdatePasswordButton = !this.canEnableUpdatePasswordButton;
            }
        }

        public void AddValidationRulesToEmail()
        {
            this.email.Validations.Clear();
            this.helper.AddIsNullOrEmptyRule(this.Email, Constants.EmailRequiredMessage);
            this.helper.AddRegexPatternMatchRule(
                this.Email, Constants.EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        /// <summary>
        /// Handles each email edit: a blank value is ignored, the value is trimmed in place, rules
        /// are added if the field has none, and the Update button and confirm state are recomputed.
        /// The confirm field is then revalidated, which rebuilds its rules against the edited
        /// email.
        /// </summary>
        public void OnEmailEditing()
        {
            if (this.Email == null || (this.Email != null && string.IsNullOrWhiteSpace(Email.Value)))
            {
                return;
            }

            Email.Value = this.email.Value.Trim();
            if (!string.IsNullOrEmpty(this.Email.Value) && this.Email.Validations.Count == 0)
            {
                this.AddValidationRulesToEmail();
            }

            this.UpdateStatusOfUpdateEmailButton();

            OnVerifyEmailEditing();
        }

        /// <summary>
        /// A blank confirm value is ignored. Otherwise it is trimmed, given rules if it has none,
        /// and validated against the email captured when those rules were built.
        /// </summary>
        public void OnVerifyEmailEditing()
        {
            if (this.verifyEmail == null || (this.verifyEmail != null && string.IsNullOrWhiteSpace(this.verifyEmail.Value)))
            {
                return;
            }

            VerifyEmail.Value = this.verifyEmail.Value.Trim();
            if (!string.IsNullOrEmpty(this.VerifyEmail.Value))
            {
                if (this.verifyEmail.Validations.Count == 0)
                {
                    this.AddValidationRulesToVerifyEmail();
                }

                this.verifyEmail.Validate();
            }
        }

        /// <summary>
        /// Valid and different from the profile's address, compared case sensitively.
        /// </summary>
        public bool IsEmailFieldValid()
        {
            return this.email.IsValid == true && this.email.Value != this.CurrentProfile?.EmailAddress;
        }

        public void UpdateStatusOfUpdateEmailButton()
        {
            try
            {
                if (this.Email != null && !string.IsNullOrWhiteSpace(this.Email.Value.Trim()))
                {
                    var isValid = this.Email.Validate();
                    CanEnableUpdateEmailButton = isValid;
                    VerifyEmail.Errors.Clear();
                    VerifyEmail.Validations.Clear();
                    if (this.Email.Value.Equals(this.CurrentProfile?.EmailAddress, StringComparison.CurrentCultureIgnoreCase))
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
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdateStatusOfUpdateEmailButton));
            }
        }

        /// <summary>
        /// Sends a new email address. It proceeds only when the email validates and, if
        /// confirmation is required, the confirm entry is non-blank, valid and equal to the email
        /// ignoring case. Otherwise the confirm error alert is shown. On success the profile and
        /// the pending-verification value take the new address, an interaction record is written
        /// and the user is told to verify.
        /// </summary>
        public async Task OnUpdateEmailClickedAsync()
        {
            try
            {
                if (this.Email.Validate())
                {
                    if (!this.IsEnableConfirmEmail || (this.IsEnableConfirmEmail && !string.IsNullOrWhiteSpace(this.verifyEmail.Value) && this.verifyEmail.Validate() && this.Email.Value.Equals(this.VerifyEmail.Value, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        var oldEmail = CurrentProfile?.EmailAddress;
                        IsActivityInProgress = true;
                        var isEmailUpdated = false;
                        try
                        {
                            isEmailUpdated = await this.customerService.UpdateEmailAsync(this.email.Value, App.Locator.CredentialsService.AuthToken);
                        }
                        catch (Exception)
                        {
                            //Exception is handled by the outer catch blocks with its error message
                            throw;
                        }

                        if (isEmailUpdated)
                        {
                            if (this.CurrentProfile != null)
                            {
                                this.CurrentProfile.EmailAddress = this.Email.Value;
                                // Storing the address as pending shows the verification message
                                // and makes later loads display this address instead of the
                                // profile's.
                                this.PendingEmailVerification = this.Email.Value;
                            }

                            this.CanOpenEditableEmailView = false;
                            this.IsActivityInProgress = false;
                            IsEnableConfirmEmail = false;

                            await interactionRecord.CreateAsync(new AccountInteractionRecord
                            {
                                InteractionType = Constants.InteractionRecord.InteractionType.UpdateEmailAddress,
                                Tokens = new Dictionary<string, string> {
                                    { "OldEmail", oldEmail},
                                    { "NewEmail", this.Email.Value}
                                }
                            });
                            await ShowAlertDialog("Your email has been updated and must be validated before your next login. We have sent a link to your new email address.", "Success!");
                            // Returning skips the final busy reset, which is why the flag was
                            // cleared above before the alert.
                            return;
                        }
                        else
                        {
                            this.IsActivityInProgress = false;

                            await ShowAlertDialog("Your email update failed. Please try again.", "We're sorry.");
                            return;
                        }
                    }
                }

                await this.ShowAlertDialog(AppResources.EmailVerificationConfirmEmailError, "Email Verification");
            }
            catch (HttpRequestExceptionEx error)
            {
                // A 400 whose message contains the resource check text is the request-limit case
                // and gets its own alert; any other 400 falls through to the general message.
                if (error.HttpCode == HttpStatusCode.BadRequest)
                {
                    if (error.Message?.IndexOf(AppResources.EmailVerificationExceedRequestsCheck) >= 0)
                    {
                        await ShowAlertDialog(AppResources.EmailVerificationExceedRequests);
                        return;
                    }
                }

                if (error.HttpCode == HttpStatusCode.Unauthorized)
                {
                    await ShowAlertDialog("Sorry, the username and/or password you entered does not match our records. Please try again.", "");
                }
                else
                {
                    await ShowAlertDialog(error?.ErrorDetails?.Message
                    ?? "We’re experiencing system issues. Please try again later.");
                }
            }
            catch (ServiceAuthenticationException serachex)
            {
                await ShowAlertDialog(serachex?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception error)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(error, GetType(), nameof(OnUpdateEmailClickedAsync));
            }

            IsActivityInProgress = false;
        }

        /// <summary>
        /// Closes the editor and restores the pending address, or the profile's when none is
        /// pending, as GetProfileAsync does.
        /// </summary>
        public void OnEmailUpdateCancelButtonClicked()
        {
            this.CanOpenEditableEmailView = false;
            Email.Value = !string.IsNullOrWhiteSpace(this.PendingEmailVerification) ? this.PendingEmailVerification : CurrentProfile?.EmailAddress;
        }

        /// <summary>
        /// Copies the profile's phone numbers into the three fields by type. With no profile, or a
        /// profile without a phone list, the fields are set to null, which makes the editing
        /// handlers skip validation. When the profile has no list and a sign-in phone was received,
        /// a list holding that number is created, but the fields stay null until the next call.
        /// </summary>
        public void BindPhoneNumbers()
        {
            if (this.CurrentProfile == null)
            {
                this.LandLinePhoneNumber.Value = null;
                this.CellPhoneNumber.Value = null;
                this.WorkPhoneNumber.Value = null;
                return;
            }

            if (this.CurrentProfile.PhoneNumbers == null)
            {
                if (this.createAccountPhoneNumber != null)
                {
                    this.CurrentProfile.PhoneNumbers = new List<LegacyPhoneNumberInfo>();
                    this.CurrentProfile.PhoneNumbers.Add(this.createAccountPhoneNumber);
                }
                this.LandLinePhoneNumber.Value = null;
                this.CellPhoneNumber.Value = null;
                this.WorkPhoneNumber.Value = null;
                return;
            }

            // Types missing from the list end up as empty strings, not null, so their editing
            // handlers still validate.
            this.LandLinePhoneNumber.Value = string.Empty;
            this.CellPhoneNumber.Value = string.Empty;
            this.WorkPhoneNumber.Value = string.Empty;

            // A type listed more than once keeps its last number, and entries whose code does not
            // parse are skipped as NONE.
            foreach (var phonenumber in this.CurrentProfile.PhoneNumbers)
            {
                switch (this.GetPhoneTypeEnumFromLocationCode(phonenumber.LocationCode))
                {
                    case PhoneType.HOME:
                        this.LandLinePhoneNumber.Value = phonenumber.Number;
                        break;
                    case PhoneType.CELL:
                        this.CellPhoneNumber.Value = phonenumber.Number;
                        break;
                    case PhoneType.WORK:
                        this.WorkPhoneNumber.Value = phonenumber.Number;
                        break;
                }
            }
        }

        /// <summary>
        /// Turns a stored location code into a PhoneType, returning NONE for null or empty codes
        /// and for names that do not parse. Enum.Parse is case sensitive here, so "HOME" gives HOME
        /// but "home" throws and returns NONE. A numeric string parses to that underlying value.
        /// </summary>
        public PhoneType GetPhoneTypeEnumFromLocationCode(string locationCode)
        {
            try
            {
                if (string.IsNullOrEmpty(locationCode))
                {
                    return PhoneType.NONE;
                }

                return (PhoneType)Enum.Parse(typeof(PhoneType), locationCode);
            }
            catch (Exception)
            {
                return PhoneType.NONE;
            }
        }

        /// <summary>
        /// Rebuilds the formatted phone rule on all three fields; each rebuild clears first, so
        /// repeated calls do not stack rules.
        /// </summary>
        public void EditingPhoneNumbersSetup()
        {
            this.AddValidationRulesToPhoneNumber(this.LandLinePhoneNumber);
            this.AddValidationRulesToPhoneNumber(this.CellPhoneNumber);
            this.AddValidationRulesToPhoneNumber(this.WorkPhoneNumber);
        }

        /// <summary>
        /// The three phone handlers skip null values, which BindPhoneNumbers uses to mean no
        /// profile data, then validate and refresh the phone Update button.
        /// </summary>
        public void OnLandLinePhoneNumberEditing()
        {
            if (this.landLinePhoneNumber.Value == null)
                return;
            this.landLinePhoneNumber.Validate();
            this.UpdateStatusOfUpdatePhoneButton();
        }

        public void OnCellPhoneNumberEditing()
        {
            if (this.cellPhoneNumber.Value == null)
                return;
            this.cellPhoneNumber.Validate();
            this.UpdateStatusOfUpdatePhoneButton();
        }

        public void OnWorkPhoneNumberEditing()
        {
            if (this.workPhoneNumber.Value == null)
                return;
            this.workPhoneNumber.Validate();
            this.UpdateStatusOfUpdatePhoneButton();
        }

        /// <summary>
        /// A blank number counts as valid, and three blanks are acceptable. Otherwise every
        /// non-blank number must have IsValid == true. Example: home blank, cell valid, work
        /// invalid gives false.
        /// </summary>
        public bool IsPhoneNumberFieldsValid()
        {
            var landLineNumberValid = false;

            if (string.IsNullOrEmpty(this.landLinePhoneNumber.Value))
            {
                landLineNumberValid = true;
            }
            else
            {
                landLineNumberValid = this.landLinePhoneNumber.IsValid == true;
            }

            var cellNumberValid = string.IsNullOrEmpty(this.cellPhoneNumber.Value) || this.cellPhoneNumber.IsValid == true;
            var workNumberValid = string.IsNullOrEmpty(this.workPhoneNumber.Value) || this.workPhoneNumber.IsValid == true;

            if (String.IsNullOrEmpty(this.landLinePhoneNumber.Value) && String.IsNullOrEmpty(this.cellPhoneNumber.Value) && String.IsNullOrEmpty(this.workPhoneNumber.Value))
            {
                return true;
            }
            else
            {
                return (!String.IsNullOrEmpty(this.landLinePhoneNumber.Value) || !String.IsNullOrEmpty(this.cellPhoneNumber.Value) || !String.IsNullOrEmpty(this.workPhoneNumber.Value))
                    && landLineNumberValid && cellNumberValid && workNumberValid;
            }
        }

        /// <summary>
        /// Compares each profile number with the digits of its field. A missing profile or missing
        /// type yields null on the profile side of the comparison.
        /// </summary>
        public bool IsAnyPhoneNumberChanged()
        {
            var isLandLinePhoneChanged = this.CurrentProfile?.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.HOME.ToString())?.Number != RegexPatternChecker.GetDigitsFromString(this.landLinePhoneNumber.Value);
            var isMobilePhoneChanged = this.CurrentProfile?.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.CELL.ToString())?.Number != RegexPatternChecker.GetDigitsFromString(this.cellPhoneNumber.Value);
            var isWorkPhoneChanged = this.CurrentProfile?.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.WORK.ToString())?.Number != RegexPatternChecker.GetDigitsFromString(this.workPhoneNumber.Value);
            return isLandLinePhoneChanged || isMobilePhoneChanged || isWorkPhoneChanged;
        }

        public bool IsPhoneNumberFieldNeedTobeUpdated()
        {
            if (!this.IsPhoneNumberFieldsValid())
            {
                return false;
            }
            return this.IsAnyPhoneNumberChanged();
        }

        /// <summary>
        /// Enabled only when all numbers are valid and at least one differs from the profile; the
        /// flip leaves the flag equal to that result.
        /// </summary>
        public void UpdateStatusOfUpdatePhoneButton()
        {
            if (this.canEnableUpdatePhoneButton != this.IsPhoneNumberFieldNeedTobeUpdated())
            {
                this.CanEnableUpdatePhoneButton = !this.canEnableUpdatePhoneButton;
            }
        }

        /// <summary>
        /// Submits the phone editor. With all three numbers blank, it shows a tip, disables the
        /// button and calls no service. Otherwise it delegates to UpdatePhoneNumbersAsync and turns
        /// any exception into an alert. The busy flag is cleared on every path at the end.
        /// </summary>
        public async Task OnUpdatePhoneNumbersClickedAsync()
        {
            try
            {
                if (String.IsNullOrEmpty(this.LandLinePhoneNumber.Value) && String.IsNullOrEmpty(this.WorkPhoneNumber.Value) && String.IsNullOrEmpty(this.CellPhoneNumber.Value))
                {
                    await ShowAlertDialog(DALSALIN.Mobile.Resx.AppResources.PhoneNumberUpdateTipPopupText, DALSALIN.Mobile.Resx.AppResources.PhoneNumberUpdateTipPopupTitle);
                    CanEnableUpdatePhoneButton = false;
                    IsUpdateButtonVisibleForFirstTime = true;
                }
                else
                {
                    this.IsActivityInProgress = true;

                    await this.UpdatePhoneNumbersAsync();
                }
            }
            catch (ServiceAuthenticationException serachex)
            {
                await ShowAlertDialog(serachex?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx error)
            {
                await ShowAlertDialog(error?.ErrorDetails?.Message
                    ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception error)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(error, GetType(), nameof(OnUpdatePhoneNumbersClickedAsync));
            }

            this.IsActivityInProgress = false;
        }

        /// <summary>
        /// Restores the raw profile numbers, using null for missing types. Unlike BindPhoneNumbers
        /// this reads CurrentProfile without a null check, so it assumes a profile was loaded.
        /// </summary>
        public void OnPhoneNumbersUpdateCancelButtonClicked()
        {
            this.CanOpenEditablePhoneNumbersView = false;
            this.LandLinePhoneNumber.Value = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.HOME.ToString())?.Number;
            this.CellPhoneNumber.Value = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.CELL.ToString())?.Number;
            this.WorkPhoneNumber.Value = this.CurrentProfile.PhoneNumbers?.Find(q => q.LocationCode == PhoneType.WORK.ToString())?.Number;
        }

        /// <summary>
        /// Pull-to-refresh reloads everything, bypassing the cache.
        /// </summary>
        public override async Task OnRefreshed()
        {
            IsUserRefreshing = true;

            try
            {
                await this.OnLoadInitializerAsync(false);
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), nameof(OnRefreshed));
                await ShowAlertDialog("We had a problem fetching the data. Please try again.");
            }

            IsUserRefreshing = false;
        }

        /// <summary>
        /// Raised with "AlphaNumeric" or "Numeric" when the delivery region changes, so the view
        /// can switch the zip code keyboard.
        /// </summary>
        public EventHandler<String> ZipCodeKeyboardChangeEventHandler { get; set; }

        public ValidatableObject<string> Line1
        {
            get { return address1; }
            set { Set(ref address1, value, nameof(Line1)); }
        }

        public ValidatableObject<string> Line2
        {
            get { return address2; }
            set { Set(ref address2, value, nameof(Line2)); }
        }

        public ValidatableObject<string> City
        {
            get { return city; }
            set { Set(ref city, value, nameof(City)); }
        }

        public ValidatableObject<string> ZipCode
        {
            get { return zipcode; }
            set { Set(ref zipcode, value, nameof(ZipCode)); }
        }

        public ObservableCollection<string> States
        {
            get { return state; }
            set { Set(ref state, value, nameof(States)); }
        }

        public ObservableCollection<string> Country
        {
            get { return country; }
            set { Set(ref country, value, nameof(Country)); }
        }

        public List<string> DeliveryRegions
        {
            get { return deliveryRegion; }
            set
            {
                Set(ref deliveryRegion, value, nameof(DeliveryRegions));
            }
        }

        public ValidatableObject<string> CareOf
        {
            get { return careOf; }
            set { Set(ref careOf, value, nameof(CareOf)); }
        }

        public bool IsCountryVisible
        {
            get { return isCountryVisible; }
            set { Set(ref isCountryVisible, value, nameof(IsCountryVisible)); }
        }

        /// <summary>
        /// Choosing a delivery region reshapes the form. Foreign, Military and General Delivery
        /// show the country picker, allow alphanumeric zip codes, require a country and drop the
        /// selected state. Other regions hide the country picker, use digit-only zip rules, require
        /// a state and drop the selected country. A null value is stored without any of this.
        /// </summary>
        public string DeliverySelectedItem
        {
            get { return deliverySelectedItem; }
            set
            {
                if (value != null)
                {
                    Set(ref deliverySelectedItem, value, nameof(DeliverySelectedItem));

                    // GetDeliveryType reads the backing field just set above, so the new value is
                    // what gets classified.
                    DeliveryRegionType deliveryRegionTypeText = GetDeliveryType();

                    if (deliveryRegionTypeText == DeliveryRegionType.Foriegn || deliveryRegionTypeText == DeliveryRegionType.Military || deliveryRegionTypeText == DeliveryRegionType.GeneralDelivery)
                    {
                        IsCountryVisible = true;

                        // The street, apt and city helpers append a rule without clearing, while
                        // both zip helpers clear first.
                        this.AddValidationRulesToStreet();
                        this.AddValidationRulesToApt();
                        this.AddValidationRulesToCity();
                        this.AddValidationRulesToZipCodeForeign();

                        this.AddValidationRuleToSelectedCountry();
                        // Replacing the state object drops its value and rules, so an earlier
                        // state choice cannot fail validation in foreign mode.
                        StateSelectedItem = new ValidatableObject<string>();

                        if (ZipCodeKeyboardChangeEventHandler != null)
                        {
                            ZipCodeKeyboardChangeEventHandler(this, "AlphaNumeric");
                        }
                    }
                    else
                    {
                        IsCountryVisible = false;

                        this.AddValidationRulesToStreet();
                        this.AddValidationRulesToApt();
                        this.AddValidationRulesToCity();
                        this.AddValidationRulesToZipCode();

                        this.AddValidationRuleToSelectedState();
                        CountrySelectedItem = new ValidatableObject<string>();

                        if (ZipCodeKeyboardChangeEventHandler != null)
                        {
                            ZipCodeKeyboardChangeEventHandler(this, "Numeric");
                        }
                    }
                }
                else
                {
                    Set(ref deliverySelectedItem, value, nameof(DeliverySelectedItem));
                }
            }
        }

        /// <summary>
        /// Writes only when the value differs from the stored one, or when it is null.
        /// </summary>
        public string StateArraySelectedItem
        {
            get
            {
                return stateArraySelectedItem;
            }

            set
            {
                if (value != null)
                {
                    if (stateArraySelectedItem == null)
                        Set(ref stateArraySelectedItem, value, nameof(StateArraySelectedItem));
                    else
                    {
                        if (!stateArraySelectedItem.Equals(value))
                        {
                            Set(ref stateArraySelectedItem, value, nameof(StateArraySelectedItem));
                        }
                    }
                }
                else
                    Set(ref stateArraySelectedItem, value, nameof(StateArraySelectedItem));
            }
        }

        public ValidatableObject<string> StateSelectedItem
        {
            get
            {
                return stateSelectedItem;
            }

            set
            {
                Set(ref stateSelectedItem, value, nameof(StateSelectedItem));
            }
        }

        public ValidatableObject<string> CountrySelectedItem
        {
            get { return countrySelectedItem; }
            set { Set(ref countrySelectedItem, value, nameof(CountrySelectedItem)); }
        }

        /// <summary>
        /// Turning "other address" on resets every entry field and the validated suggestions,
        /// selects the standard delivery region and switches standard mode off. That last step
        /// makes the standard setter preselect "WA" if the state list contains it. Turning it off
        /// re-enables standard mode if needed. The side effects run on every set, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsOtherMailingAddressEnabled
        {
            get { return isOtherMailingAddressEnabled; }
            set
            {
                Set(ref isOtherMailingAddressEnabled, value, nameof(IsOtherMailingAddressEnabled));

                if (isOtherMailingAddressEnabled)
                {
                    this.Line1 = new ValidatableObject<string>();
                    this.Line2 = new ValidatableObject<string>();
                    this.City = new ValidatableObject<string>();
                    this.ZipCode = new ValidatableObject<string>();
                    this.StateSelectedItem = new ValidatableObject<string>();
                    this.CareOf = new ValidatableObject<string>();
                    this.CountrySelectedItem = new ValidatableObject<string>();
                    this.DeliveryRegions = DeliveryRegionLoad.LoadDeliveryRegionTypes();
                    // Uses the enum name as the item; GetDeliveryType looks it up in
                    // DeliveryRegions, and a string not in the list maps to the
                    // UnitedStatesStandard default anyway.
                    this.DeliverySelectedItem = DeliveryRegionType.UnitedStatesStandard.ToString();
                    this.Isbackground = Color.Transparent;
                    IsCountryVisible = false;
                    ResetFieldsWhichFilledAfterValidatingMailingAddress();

                    IsStandardMailingAddressEnabled = false;
                }
                else
                {
                    if (!IsStandardMailingAddressEnabled)
                    {

                        IsStandardMailingAddressEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of IsOtherMailingAddressEnabled; the two setters call each other. Trace: setting
        /// this to true sets Other to false, and Other's setter then sees standard already on and
        /// stops. Setting this to false while Other is already true preselects "WA" instead, or
        /// null when the state list lacks it.
        /// </summary>
        public bool IsStandardMailingAddressEnabled
        {
            get { return isStandardMailingAddressEnabled; }
            set
            {
                Set(ref isStandardMailingAddressEnabled, value, nameof(IsStandardMailingAddressEnabled));

                if (isStandardMailingAddressEnabled)
                {
                    IsOtherMailingAddressEnabled = false;
                }
                else
                {
                    if (!IsOtherMailingAddressEnabled)
                    {
                        IsOtherMailingAddressEnabled = true;
                    }
                    else
                    {
                        this.StateSelectedItem.Value = state.Where(x => x.Equals("WA")).FirstOrDefault();
                    }
                }
            }
        }

        public String StandardAddressLine1
        {
            get { return standardAddressLine1; }
            set { Set(ref standardAddressLine1, value, nameof(StandardAddressLine1)); }
        }

        public String StandardAddressLine2
        {
            get { return standardAddressLine2; }
            set { Set(ref standardAddressLine2, value, nameof(StandardAddressLine2)); }
        }

        public Color Isbackground
        {
            get { return isbackground; }
            set { Set(ref isbackground, value, nameof(Isbackground)); }
        }

        public bool CanEnableUpdateMailingAddress
        {
            get { return canEnableUpdateMailingAddress; }
            set { Set(ref canEnableUpdateMailingAddress, value, nameof(CanEnableUpdateMailingAddress)); }
        }

        public FormattedMailingAddress SelectedAddress
        {
            get { return selectedAddress; }
            set { Set(ref selectedAddress, value, nameof(SelectedAddress)); }
        }

        /// <summary>
        /// The setter assigns without notification; the collection is cleared and filled in place,
        /// and ObservableCollection reports those changes itself.
        /// </summary>
        public ObservableCollection<FormattedMailingAddress> Mailingaddressitems
        {
            get { return mailingaddressitems; }
            set
            {
                mailingaddressitems = value;
            }
        }

        public ObservableCollection<FormattedMailingAddress> MailingEnteredaddressitems
        {
            get { return mailingEnteredaddressitems; }
            set
            {

                mailingEnteredaddressitems = value;
            }
        }

        public int ListViewHeight
        {
            get { return listViewHeight; }
            set { Set(ref listViewHeight, value, nameof(ListViewHeight)); }
        }

        public bool IsValidatedMailingAddressVisible
        {
            get { return isValidatedMailingAddressVisible; }
            set { Set(ref isValidatedMailingAddressVisible, value, nameof(IsValidatedMailingAddressVisible)); }
        }

        /// <summary>
        /// Street, apt and city each get a required rule appended on every call; AddValidationRules
        /// adds them only to fields that have none.
        /// </summary>
        public void AddValidationRulesToStreet()
        {
            this.AddIsNullOrEmptyRule(this.address1, Constants.AddressRequiredMessage);
        }

        public void AddValidationRulesToApt()
        {
            this.AddIsNullOrEmptyRule(this.address2, Constants.AddressRequiredMessage);
        }

        public void AddValidationRulesToCity()
        {
            this.AddIsNullOrEmptyRule(this.city, Constants.CityRequiredMessage);
        }

        /// <summary>
        /// Zip rules for standard regions: required, digits only, and a length range taken from the
        /// service address constants. For example "98101" meets the pattern, while "9810A" does
        /// not.
        /// </summary>
        public void AddValidationRulesToZipCode()
        {
            this.zipcode.Validations.Clear();
            this.AddIsNullOrEmptyRule(this.zipcode, Constants.ZipCodeRequiredMessage);
            this.zipcode.Validations.Add(new RegexPatternMatchRule<string>()
            {
                ValidationMessage = Constants.ZipCodeInvalidMessage,
                RegexPatternTobeMatched = "^[0-9]*$"
            });
            this.zipcode.Validations.Add(new RangeValidationRule<string>
            {
                ValidationMessage = Constants.ServiceAddZipCodeLengthErrorMessage,
                MaxLength = Constants.ServiceAddZipCodeMaxLength,
                MinimumLength = Constants.ServiceAddZipCodeMinimumLength
            });
        }

        /// <summary>
        /// Foreign zip rules accept letters and digits with the same length range; spaces and
        /// dashes still fail, so "A1B 2C3" is rejected.
        /// </summary>
        public void AddValidationRulesToZipCodeForeign()
        {
            this.zipcode.Validations.Clear();
            this.AddIsNullOrEmptyRule(this.zipcode, Constants.ZipCodeRequiredMessage);

            this.zipcode.Validations.Add(new RegexPatternMatchRule<string>()
            {
                ValidationMessage = Constants.ZipCodeInvalidMessage,
                RegexPatternTobeMatched = "^[A-Za-z0-9]*$"
            });
            this.zipcode.Validations.Add(new RangeValidationRule<string>
            {
                ValidationMessage = Constants.ServiceAddZipCodeLengthErrorMessage,
                MaxLength = Constants.ServiceAddZipCodeMaxLength,
                MinimumLength = Constants.ServiceAddZipCodeMinimumLength
            });
        }

        public void AddValidationRuleToSelectedState()
        {
            this.AddIsNullOrEmptyRule(stateSelectedItem, DALSALIN.Mobile.Utilities.Constants.StateRequiredMessage);
        }

        public void AddValidationRuleToSelectedCountry()
        {
            this.AddIsNullOrEmptyRule(countrySelectedItem, DALSALIN.Mobile.Utilities.Constants.CountryRequiredMessage);
        }

        /// <summary>
        /// Private builder used by the mailing address fields and the username rules; the password
        /// and email rules use the helper's version.
        /// </summary>
        private void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = validationMessage
            });
        }

        public void OnAddress1Editing()
        {
            this.address1.Validate();
        }

        public void OnAddress2Editing()
        {
            this.address2.Validate();
        }

        public void CityEditing()
        {
            this.city.Validate();
        }

        public void ZipCodeEditing()
        {
            this.zipcode.Validate();
        }

        /// <summary>
        /// A null selection is ignored. The required rule is added only when a non-empty value
        /// arrives and the field has no rules, then the field is validated.
        /// </summary>
        public void OnSelectingStateEditing()
        {
            if (this.StateSelectedItem.Value == null)
                return;
            if (!string.IsNullOrEmpty(this.StateSelectedItem.Value) && this.StateSelectedItem.Validations.Count == 0)
            {
                AddValidationRuleToSelectedState();
            }

            this.StateSelectedItem.Validate();
        }

        public void OnSelectingCountryEditing()
        {
            if (this.CountrySelectedItem.Value == null)
                return;
            if (!string.IsNullOrEmpty(this.CountrySelectedItem.Value) && this.CountrySelectedItem.Validations.Count == 0)
            {
                AddValidationRuleToSelectedCountry();
            }

            this.CountrySelectedItem.Validate();
        }

        /// <summary>
        /// Hides and empties both suggestion lists and disables the mailing Update button, so a
        /// stale suggestion cannot be submitted after the inputs change.
        /// </summary>
        private void ResetFieldsWhichFilledAfterValidatingMailingAddress()
        {
            Mailingaddressitems.Clear();
            MailingEnteredaddressitems.Clear();
            CanEnableUpdateMailingAddress = false;
            IsValidatedMailingAddressVisible = false;
        }

        /// <summary>
        /// Validates the typed mailing address and, when the required parts pass, hands it to
        /// SendValidatableDetailsToServerAsync. Street, city and zip must have IsValid == true. Apt
        /// is validated but does not block the request. Foreign, Military and General Delivery need
        /// a country; other regions need a valid state and send country "US". When a required part
        /// fails, the fields are revalidated to show errors and the unused picker is reset.
        /// </summary>
        public async Task OnValidateClickedAsync()
        {
            try
            {
                IsActivityInProgress = true;
                ResetFieldsWhichFilledAfterValidatingMailingAddress();
                // Rules are added only to fields that have none, so repeated Validate presses do
                // not stack rules.
                AddValidationRules();

                this.address1.Validate();
                this.address2.Validate();
                this.city.Validate();
                this.zipcode.Validate();

                DeliveryRegionType deliveryRegionTypeText = GetDeliveryType();

                if (deliveryRegionTypeText == DeliveryRegionType.Foriegn || deliveryRegionTypeText == DeliveryRegionType.Military || deliveryRegionTypeText == DeliveryRegionType.GeneralDelivery)
                {
                    this.countrySelectedItem.Validate();
                }
                else
                {
                    this.stateSelectedItem.Validate();
                }

                if (this.address1.IsValid == true)
                {
                    if (this.city.IsValid == true)
                    {
                        if (this.zipcode.IsValid == true)
                        {
                            MailingAddressModel address = new MailingAddressModel();
                            address.address1 = this.address1.Value;
                            address.address2 = this.address2.Value;
                            address.city = this.city.Value;
                            address.postalCode = this.zipcode.Value;
                            address.stateOrProvince = this.stateSelectedItem.Value;
                            if (deliveryRegionTypeText == DeliveryRegionType.Foriegn || deliveryRegionTypeText == DeliveryRegionType.Military || deliveryRegionTypeText == DeliveryRegionType.GeneralDelivery)
                            {
                                // The country passes when it has any value or already validated.
                                if (this.countrySelectedItem.Value != null || this.countrySelectedItem.IsValid == true)
                                {
                                    address.country = this.countrySelectedItem.Value;
                                    await SendValidatableDetailsToServerAsync(address);
                                }
                                else
                                {
                                    this.countrySelectedItem.Validate();
                                    IsActivityInProgress = false;
                                }
                            }
                            else
                            {
                                if (this.stateSelectedItem.IsValid == true)
                                {
                                    this.countrySelectedItem.Value = "US";
                                    address.country = this.countrySelectedItem.Value;
                                    await SendValidatableDetailsToServerAsync(address);
                                }
                                else
                                {
                                    this.stateSelectedItem.Validate();
                                    IsActivityInProgress = false;
                                }
                            }

                            // Returns whether or not the request was sent; the finally block still
                            // clears the busy flag.
                            return;
                        }
                    }
                }

                this.address1.Validate();
                this.address2.Validate();
                this.city.Validate();
                this.zipcode.Validate();

                if (deliveryRegionTypeText == DeliveryRegionType.Foriegn || deliveryRegionTypeText == DeliveryRegionType.Military || deliveryRegionTypeText == DeliveryRegionType.GeneralDelivery)
                {
                    // Clears the selector that does not apply to the current region, so its stale
                    // value is not shown with the errors.
                    this.StateSelectedItem = new ValidatableObject<string>();
                    this.countrySelectedItem.Validate();
                }
                else
                {
                    this.CountrySelectedItem = new ValidatableObject<string>();
                    this.stateSelectedItem.Validate();
                }
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), nameof(OnValidateClickedAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Turns the typed address into the suggestion lists the user picks from. Foreign, Military
        /// and General Delivery skip the server and list only the typed address. Other regions ask
        /// the address service to validate. A valid reply lists the corrected address and the typed
        /// one, and an invalid reply shows an alert. City.Value is trimmed without a null check;
        /// the caller has already required a valid city.
        /// </summary>
        private async Task SendValidatableDetailsToServerAsync(MailingAddressModel mailingAddressInfo)
        {


            try
            {
                var message = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;

                if (message == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(Resx.AppResources.InternetConnectivity, Resx.AppResources.Alert, Resx.AppResources.OKParameter);
                    return;
                }
                try
                {

                    var deliveryType = GetDeliveryType();
                    if (deliveryType == DeliveryRegionType.Foriegn || deliveryType == DeliveryRegionType.Military || deliveryType == DeliveryRegionType.GeneralDelivery)
                    {
                        mailingaddressitems.Clear();
                        mailingEnteredaddressitems.Clear();
                        UpdateMailingAddressInfo internationalObj = new UpdateMailingAddressInfo() { care_of = this.CareOf.Value, line_1 = this.Line1.Value, line_2 = this.Line2.Value, city = this.City.Value, postal_code = this.ZipCode.Value, state = this.StateSelectedItem.Value, country = this.CountrySelectedItem.Value };

                        string careofAddressValue = string.IsNullOrEmpty(this.CareOf.Value) ? "" : this.CareOf.Value.Trim() + " ";
                        string address1Value = string.IsNullOrEmpty(this.Line1.Value) ? "" : this.Line1.Value.Trim() + " ";
                        string address2Value = string.IsNullOrEmpty(this.Line2.Value) ? "" : this.Line2.Value.Trim();
                        string stateValue = string.IsNullOrEmpty(this.StateSelectedItem.Value) ? "" : this.StateSelectedItem.Value.Trim() + " ";
                        mailingEnteredaddressitems.Add(new FormattedMailingAddress { MailingAddressInfo = internationalObj, FormattedEnteredmailingAddress = String.Format("{0}{1}{2}", careofAddressValue, address1Value, address2Value).Trim() + ", " + this.City.Value.Trim() + ", " + stateValue + this.ZipCode.Value });
                        this.ListViewHeight = 40;
                        this.IsValidatedMailingAddressVisible = true;
                    }
                    else
                    {
                        // Only the standard-region path calls the service; it receives the address
                        // model built by OnValidateClickedAsync, including the forced "US"
                        // country.
                        Services.ValidateMailingAddressResponse response = await this.addressService.MailingValidateAddress(mailingAddressInfo.address1, mailingAddressInfo.address2, mailingAddressInfo.city, mailingAddressInfo.postalCode, mailingAddressInfo.stateOrProvince, mailingAddressInfo.country);

                        if (response != null && response.isValid == true)
                        {
                            MailingAddressModel address = response.address;


                            mailingaddressitems.Clear();
                            mailingEnteredaddressitems.Clear();
                            UpdateMailingAddressInfo obj = new UpdateMailingAddressInfo() { line_1 = address.address1, line_2 = address.address2, city = address.city, postal_code = address.postalCode, state = address.stateOrProvince, country = address.country };
                            // The corrected address is formatted from the reply alone, as "line1
                            // line2, city, state zip", with no care-of part.
                            mailingaddressitems.Add(new FormattedMailingAddress { MailingAddressInfo = obj, FormattedmailingAddress = obj.line_1 + " " + obj.line_2 + ", " + obj.city + ", " + obj.state + " " + obj.postal_code });
                            UpdateMailingAddressInfo enteredAddressobj = new UpdateMailingAddressInfo() { line_1 = Line1.Value, line_2 = Line2.Value, city = City.Value, postal_code = ZipCode.Value, state = StateSelectedItem.Value, country = CountrySelectedItem.Value };

                            string careofAddressValue = string.IsNullOrEmpty(this.CareOf.Value) ? "" : this.CareOf.Value.Trim() + " ";
                            string address1Value = string.IsNullOrEmpty(this.Line1.Value) ? "" : this.Line1.Value.Trim() + " ";
                            string address2Value = string.IsNullOrEmpty(this.Line2.Value) ? "" : this.Line2.Value?.Trim();
                            string stateValue = string.IsNullOrEmpty(this.StateSelectedItem.Value) ? "" : this.StateSelectedItem.Value.Trim() + " ";
                            mailingEnteredaddressitems.Add(new FormattedMailingAddress { MailingAddressInfo = enteredAddressobj, FormattedEnteredmailingAddress = String.Format("{0}{1}{2}", careofAddressValue, address1Value, address2Value).Trim() + ", " + this.City.Value.Trim() + ", " + stateValue + this.ZipCode.Value });
                            this.ListViewHeight = 40;
                            this.IsValidatedMailingAddressVisible = true;

                            IsActivityInProgress = false;
                            return;
                        }
                        else
                        {
                            // Not awaited, so the method goes on to its finally block while the
                            // alert is showing.
                            this.ShowAlertDialog("Your mailing address is invalid. Please try again.", "");
                        }
                    }

                }
                catch (HttpRequestExceptionEx error)
                {
                    // A 404 from validation means the service found no such address, and is
                    // reported as an invalid address.
                    if (error.HttpCode == HttpStatusCode.NotFound)
                    {
                        await this.ShowAlertDialog("Your mailing address is invalid. Please try again.", "");
                    }
                    else
                    {
                        await this.ShowAlertDialog(error?.ErrorDetails?.Message
                        ?? "We’re experiencing system issues. Please try again later.",
                        "");
                    }
                }
                catch (Exception error)
                {
                    await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                    App.Telemetry.Error(error, GetType(), nameof(SendValidatableDetailsToServerAsync));
                }

            }
            catch (HttpRequestExceptionEx error)
            {
                await ShowAlertDialog(error?.ErrorDetails?.Message
                    ?? "We’re experiencing system issues. Please try again later.");
            }

            catch (Exception error)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(error, GetType(), nameof(SendValidatableDetailsToServerAsync));
                return;
            }

            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Submits the suggestion the user selected. Without a selection it shows the generic error
        /// alert. UpdateAddressToServerAsync handles its own errors, and this catch covers anything
        /// left over.
        /// </summary>
        public async Task OnUpdateMailingAddressClickedAsync()
        {
            IsActivityInProgress = true;


            if (SelectedAddress?.MailingAddressInfo != null)
            {
                try
                {
                    await UpdateAddressToServerAsync(SelectedAddress.MailingAddressInfo);
                    return;
                }
                catch (Exception)
                {
                    await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                    return;
                }
                finally
                {
                    IsActivityInProgress = false;
                }
            }
            IsActivityInProgress = false;
            await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
        }

        private void ValidateFields()
        {
            this.address1.Validate();
            this.address2.Validate();
            this.city.Validate();
            this.zipcode.Validate();
            this.stateSelectedItem.Validate();
            this.countrySelectedItem.Validate();
        }

        /// <summary>
        /// Adds rules only to fields that have none, so the rules the DeliverySelectedItem setter
        /// added are kept.
        /// </summary>
        private void AddValidationRules()
        {
            if (this.address1.Validations.Count == 0)
            {
                AddValidationRulesToStreet();
            }

            if (this.address2.Validations.Count == 0)
            {
                AddValidationRulesToApt();
            }

            if (this.city.Validations.Count == 0)
            {
                AddValidationRulesToCity();
            }

            if (this.zipcode.Validations.Count == 0)
            {
                AddValidationRulesToZipCode();
            }

            if (this.stateSelectedItem.Validations.Count == 0)
            {
                AddValidationRuleToSelectedState();
            }

            if (this.countrySelectedItem.Validations.Count == 0)
            {
                AddValidationRuleToSelectedCountry();
            }
        }

        /// <summary>
        /// Saves the chosen address for the account number currently displayed. On success it
        /// switches back to standard mode, reloads the accounts without cache and re-runs
        /// ContractAccountSelectionChanged on the same account so the displayed mailing address
        /// shows the saved value. If that account is missing from the reload, the call gets null
        /// and the display is left as it was.
        /// </summary>
        private async Task UpdateAddressToServerAsync(UpdateMailingAddressInfo mailingAddressInfo)
        {
                try
                {
                    if (!await this.accountService.UpdateMailingAddressForContractAccount(AccountNumber, mailingAddressInfo))
                    {
                        // Not awaited; the method returns while the failure alert is showing.
                        this.ShowAlertDialog("Your mailing address update failed. Please try again.", "We are Sorry");
                        return;
                    }
                    IsOtherMailingAddressEnabled = false;
                    IsStandardMailingAddressEnabled = true;
                    var updatedAccountInformation = await this.accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, false);
                    var updateddAccount = updatedAccountInformation.Accounts.Where(x => x.AccountNumber == SelectedAccount.AccountNumber).FirstOrDefault();
                    // Called directly rather than through SelectedAccount, so the selection object
                    // itself is not replaced.
                    ContractAccountSelectionChanged(updateddAccount);
                    this.ShowAlertDialog("Your mailing address has been updated", "Success");
                }
                catch (HttpRequestExceptionEx error)
                {
                    await this.ShowAlertDialog(error?.ErrorDetails?.Message
                        ?? "We’re experiencing system issues. Please try again later.",
                        "");
                    App.Telemetry.Error(error, GetType(), nameof(UpdateAddressToServerAsync));
                }
                catch (Exception error)
                {
                    await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                    App.Telemetry.Error(error, GetType(), nameof(UpdateAddressToServerAsync));
                }
        }

        private void OnMailingUpdateCancelClicked()
        {
            this.ResetMailingAddress();
        }

        /// <summary>
        /// Puts the mailing form back to its starting state: new empty fields with standard rules,
        /// the delivery region list reloaded, the standard region selected, and standard mode on.
        /// </summary>
        public void ResetMailingAddress()
        {
            this.Line1 = new ValidatableObject<string>();
            this.Line2 = new ValidatableObject<string>();
            this.City = new ValidatableObject<string>();
            this.ZipCode = new ValidatableObject<string>();
            // The list is emptied here and reloaded below; DeliverySelectedItem is set only after
            // the reload, because GetDeliveryType needs the list.
            this.DeliveryRegions = new List<string>();
            this.CareOf = new ValidatableObject<string>();
            this.StateSelectedItem = new ValidatableObject<string>();
            this.CountrySelectedItem = new ValidatableObject<string>();
            this.AddValidationRulesToStreet();
            this.AddValidationRulesToApt();
            this.AddValidationRulesToCity();
            this.AddValidationRulesToZipCode();
            this.AddValidationRuleToSelectedState();
            this.DeliveryRegions = DeliveryRegionLoad.LoadDeliveryRegionTypes();
            this.DeliverySelectedItem = DeliveryRegionType.UnitedStatesStandard.ToString();
            this.Isbackground = Color.Transparent;
            IsCountryVisible = false;
            IsStandardMailingAddressEnabled = true;
            IsOtherMailingAddressEnabled = false;
        }

        /// <summary>
        /// Maps the selected delivery item to a DeliveryRegionType by its position in
        /// DeliveryRegions. Example: the item at index 3 gives Foriegn. An empty selection, an item
        /// not in the list (index -1) or an index past 5 gives UnitedStatesStandard.
        /// </summary>
        private DeliveryRegionType GetDeliveryType()
        {
            DeliveryRegionType deliveryRegionTypeValue = DeliveryRegionType.UnitedStatesStandard;
            try
            {
                if (String.IsNullOrEmpty(deliverySelectedItem))
                {
                    return deliveryRegionTypeValue;
                }
                switch (DeliveryRegions.IndexOf(deliverySelectedItem))
                {
                    case 0:
                        deliveryRegionTypeValue = DeliveryRegionType.UnitedStatesStandard;
                        break;

                    case 1:
                        deliveryRegionTypeValue = DeliveryRegionType.POBox;
                        break;

                    case 2:
                        deliveryRegionTypeValue = DeliveryRegionType.PMB;
                        break;

                    case 3:
                        deliveryRegionTypeValue = DeliveryRegionType.Foriegn;
                        break;

                    case 4:
                        deliveryRegionTypeValue = DeliveryRegionType.Military;
                        break;

                    case 5:
                        deliveryRegionTypeValue = DeliveryRegionType.GeneralDelivery;
                        break;
                }
            }

            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), nameof(GetDeliveryType));
            }
            return deliveryRegionTypeValue;
        }

        public Command UpdateMailingCommand { get; set; }

        public ICommand ValidateStreetEditingCommand { get; set; }

        public ICommand ValidateAptEditingCommand { get; set; }

        public ICommand ValidateCityEditingCommand { get; set; }

        public ICommand ValidateZipCodeEditingCommand { get; set; }

        public ICommand ValidateStateSelectedItem { get; set; }

        public ICommand ValidateCountrySelectedItem { get; set; }

        public Command OnMailingUpdateCancelCommand { get; set; }

        public ICommand ValidateCommand { get; set; }

        #region populate Country State
        /// <summary>
        /// Reloads the country and state pickers and resets the mailing form to standard mode; it
        /// does nothing without an auth token. Only the keys of each dictionary are shown, and null
        /// country keys are skipped. If either list comes back empty, one fallback entry is added.
        /// Exceptions are not caught here and surface in OnLoadInitializerAsync.
        /// </summary>
        public async Task PopulateCountryandState(bool useCache = true)
        {
            if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))

            {
                IsActivityInProgress = true;
                // The collections are cleared and refilled in place, so the view's bindings see
                // each change.
                state.Clear();
                country.Clear();
                Dictionary<string, string> countryValues = await addressService.GetCountry(App.Locator.CredentialsService.AuthToken, useCache);
                foreach (KeyValuePair<string, string> kvp in countryValues)
                {
                    if (kvp.Key != null)
                    {
                        country.Add(kvp.Key);
                    }
                }
                Dictionary<string, string> stateAbbreviations = await addressService.GetStates(App.Locator.CredentialsService.AuthToken, useCache);
                foreach (KeyValuePair<string, string> kvp in stateAbbreviations)
                {
                    state.Add(kvp.Key);
                }
                if (state.Count == 0)
                {
                    state.Add("WA");
                    // This assigns the same instance back, so Set sees no change and raises no
                    // notification; the refill above already notified the view.
                    States = state;
                }
                else
                    States = state;
                if (country.Count == 0)
                {
                    country.Add("US");
                    Country = country;
                }
                else
                {
                    Country = country;
                }
                // Selects the item equal to the UnitedStates resource text; if none matches, null
                // is stored and the form is not reshaped.
                DeliverySelectedItem = DeliveryRegions.FirstOrDefault(q => q == AppResources.UnitedStates);
                IsStandardMailingAddressEnabled = true;
                IsOtherMailingAddressEnabled = false;
                IsActivityInProgress = false;
            }

        }
        #endregion

    }
}
