/*
 * Backs a start-service customer-information form that holds name, email, confirm-email, home,
 * mobile and work phone numbers, a work extension and a zip code. ResetContents attaches the
 * validation rules, and each edit command validates its field and recomputes CanEnableSubmitButton
 * through IsAllFieldsValid. On appearing, a draft held by StartServiceManager is restored.
 * GetProfile fills the fields from the customer profile, and in both cases phone numbers come from
 * the fetched ProfileInfo. Next and Save For Later both run OnDoneAsync, which builds a
 * ProfileInfoMicro, stores it on StartServiceManager, and then navigates onward, saves a draft, or
 * also hands the data to StopServiceManager for the stop workflow.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.Validations.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class StartServiceLeasedServicesCustomerInformationViewModel : ExtendedViewModelBase
    {
        private string firstName;
        private string initials;
        private string lastName;
        private bool isSaveForLaterButtonVisible;
        private PartialStartServiceApplicationItem sitecoreContent;
        ICustomerService customerService;
        /// <summary>
        /// These objects start with no rules. ResetContents replaces them and attaches rules, so
        /// validation only takes effect after it has run.
        /// </summary>
        ValidatableObject<string> email = new ValidatableObject<string>();
        ValidatableObject<string> confirmEmail = new ValidatableObject<string>();
        ValidatableObject<string> homeNumber = new ValidatableObject<string>();
        ValidatableObject<string> mobileNumber = new ValidatableObject<string>();
        ValidatableObject<string> phoneNumber = new ValidatableObject<string>();
        ValidatableObject<string> extension = new ValidatableObject<string>();
        /// <summary>
        /// Filled once in the constructor from StaticContentLoader and exposed for binding.
        /// </summary>
        List<string> phoneTypesList;
        /// <summary>
        /// Only written from the profile's mailing address or cleared by ResetContents. It is sent
        /// back as the postal code in GetProfileInfo.
        /// </summary>
        string zipCode;
        bool canEnableSubmitButton;
        bool canEnableExtension;
        public ICommand ValidatePasswordEditingCommand { get; set; }
        public ICommand ValidatePasswordEditingCompletedCommand { get; set; }
        public ICommand ValidateConfirmPasswordCommand { get; set; }
        public ICommand ValidateEmailEditingCommand { get; set; }
        public ICommand ValidateEmailEditingCompletedCommand { get; set; }
        public ICommand ValidateConfirmEmailCommand { get; set; }
        public ICommand ValidateHomeNumberCommand { get; set; }
        public ICommand ValidateMobileNumberCommand { get; set; }
        public ICommand ValidatePhoneNumberCommand { get; set; }
        public ICommand ValidatePhoneTypeCommand { get; set; }
        public ICommand ValidateExtensionEditingCommand { get; set; }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                Set(ref firstName, value);
            }
        }

        public string Initials
        {
            get { return initials; }
            set
            {
                Set(ref initials, value);
            }
        }

        public string LastName
        {
            get { return lastName; }
            set
            {
                Set(ref lastName, value);
            }
        }

        public bool IsSaveForLaterButtonVisible
        {
            get { return isSaveForLaterButtonVisible; }
            set
            {
                Set(ref isSaveForLaterButtonVisible, value);
            }
        }

        /// <summary>
        /// Chooses the stop-service branch in OnDoneAsync when the Save For Later button was not
        /// used.
        /// </summary>
        public bool IsStopWorkflow { get; set; }

        public ICommand OnNextCommand { get; set; }
        public ICommand SaveForLaterCommand { get; set; }
        /// <summary>
        /// Set by GetProfile or IsApplicationResumed. BindPhoneNumbers reads its PhoneNumbers, so
        /// it must be set before phones can be bound.
        /// </summary>
        public ProfileInfo CurrentProfile { get; set; }

        public PartialStartServiceApplicationItem SitecoreContent
        {
            get { return sitecoreContent; }
            set
            {
                Set(ref sitecoreContent, value);
            }
        }

        /// <summary>
        /// Loads the phone type list and page content, then wires the commands. SitecoreContent
        /// stays null when App.SitecoreContent has not been loaded, because of the null-conditional
        /// access.
        /// </summary>
        public StartServiceLeasedServicesCustomerInformationViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, ICustomerService customerService)
            : base(navigationService, dialogService)
        {
            this.customerService = customerService;
            PhoneTypesList = StaticContentLoader.LoadPhoneNumberTypes();
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
            intializeCommands();
        }

        /// <summary>
        /// Binds the edit, Next and Save For Later commands to their handlers. The other ICommand
        /// properties declared above are not assigned here, so they stay null unless set elsewhere.
        /// </summary>
        void intializeCommands()
        {
            ValidateEmailEditingCommand = new Command(OnEmailEditing);
            ValidateEmailEditingCompletedCommand = new Command(OnEmailEditCompleted);
            ValidateConfirmEmailCommand = new Command(OnConfirmEmailEditing);

            ValidateHomeNumberCommand = new Command(OnHomeNumberEditing);
            ValidateMobileNumberCommand = new Command(OnMobileNumberEditing);
            ValidatePhoneNumberCommand = new Command(OnPhoneNumberEditing);
            ValidateExtensionEditingCommand = new Command(OnExtensionEditing);

            // Both lambdas await OnDoneAsync through their Execute methods. OnDoneAsync catches
            // its own exceptions and turns them into an alert.
            OnNextCommand = new Command(async () => await ExecuteNextCommand());
            SaveForLaterCommand = new Command(async () => await ExecuteSaveForLaterCommand());
        }

        public ValidatableObject<string> Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.Set(ref this.email, value);
            }
        }

        public ValidatableObject<string> ConfirmEmail
        {
            get
            {
                return this.confirmEmail;
            }
            set
            {
                this.Set(ref this.confirmEmail, value);
            }
        }

        public ValidatableObject<string> HomeNumber
        {
            get
            {
                return this.homeNumber;
            }
            set
            {
                this.Set(ref this.homeNumber, value);
            }
        }

        public ValidatableObject<string> MobileNumber
        {
            get
            {
                return this.mobileNumber;
            }
            set
            {
                this.Set(ref this.mobileNumber, value);
            }
        }

        public ValidatableObject<string> PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }
            set
            {
                this.Set(ref this.phoneNumber, value);
            }
        }

        public List<string> PhoneTypesList
        {
            get
            {
                return this.phoneTypesList;
            }
            set
            {
                this.Set(ref this.phoneTypesList, value);
            }
        }

        /// <summary>
        /// Unlike the other properties, this assigns the field directly instead of calling Set, so
        /// no property-change notification is raised.
        /// </summary>
        public string ZipCode
        {
            get
            {
                return this.zipCode;
            }
            set
            {
                this.zipCode = value;
            }
        }

        public ValidatableObject<string> Extension
        {
            get
            {
                return this.extension;
            }
            set
            {
                this.Set(ref this.extension, value);
            }
        }

        #region Email/Phone Number/Extension Validation Methods
        /// <summary>
        /// Kept in sync with IsAllFieldsValid by UpdateStatusOfSubmitButton. OnDoneAsync also
        /// forces it to false when no phone number is given.
        /// </summary>
        public bool CanEnableSubmitButton
        {
            get
            {
                return this.canEnableSubmitButton;
            }
            set
            {
                this.Set(ref this.canEnableSubmitButton, value);
            }
        }

        public bool CanEnableExtension
        {
            get
            {
                return this.canEnableExtension;
            }
            set
            {
                this.Set(ref this.canEnableExtension, value);
            }
        }

        /// <summary>
        /// Runs while the email is being edited. It returns early on null, so no rule fires before
        /// the first input.
        /// </summary>
        public void OnEmailEditing()
        {
            if (Email.Value == null)
            { return; }

            Email.Value = Email.Value.Trim();
            Email.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnEmailEditCompleted()
        {
            // When the email is valid, the confirm rule's ReferenceFieldValue is refreshed and
            // ConfirmEmail is revalidated, so a confirmation typed earlier is compared against the
            // new email. The rule is looked up and cast without a null check, so
            // AddValidationRuleToConfirmEmail (via ResetContents) must have run first.
            if (Email.IsValid == true)
            {
                ((ConfirmEmailValidationRule<string>)ConfirmEmail.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmEmailValidationRule<string>))).ReferenceFieldValue = this.Email.Value;
                ConfirmEmail.Validate();
            }

            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// Validates the confirmation against the reference value captured in its rule, not against
        /// Email directly.
        /// </summary>
        public void OnConfirmEmailEditing()
        {
            if (ConfirmEmail.Value == null)
            { return; }

            ConfirmEmail.Validate();
            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// The same pattern as the mobile, work and extension handlers: null is skipped, otherwise
        /// the field is validated and the submit state recomputed.
        /// </summary>
        public void OnHomeNumberEditing()
        {
            if (HomeNumber.Value == null)
            { return; }

            HomeNumber.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnMobileNumberEditing()
        {
            if (MobileNumber.Value == null)
            { return; }

            MobileNumber.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnPhoneNumberEditing()
        {
            if (PhoneNumber.Value == null)
            { return; }

            PhoneNumber.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void OnExtensionEditing()
        {
            if (Extension.Value == null)
            { return; }

            Extension.Validate();
            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// Adds two rules without clearing existing ones, so calling it twice on the same object
        /// stacks duplicate rules. ResetContents avoids this by creating a fresh Extension first.
        /// </summary>
        public void AddValidationRulesToExtension()
        {
            // The pattern allows only digits and whitespace, including the empty string. "12 34"
            // passes and "x12" fails.
            Extension.Validations.Add(new WorkExtensionValidationRule<string> { ValidationMessage = "Extension must be a number", RegexPatternTobeMatched = "^[\\d\\s]*$" });
            // Length bounds come from Constants, with the error text from
            // Constants.PhoneNumberExtensionRangeValidationErrorMessage.
            Extension.Validations.Add(new RangeValidationRule<string> { ValidationMessage = Constants.PhoneNumberExtensionRangeValidationErrorMessage, MinimumLength = Constants.PhoneExtenionMinLength, MaxLength = Constants.PhoneExtensionMaxLength });
        }
        /// <summary>
        /// A required rule comes first, then the pattern. The pattern needs one or more letters,
        /// digits, underscores, hyphens or dots, then "@", a domain of the same characters, and a
        /// final dot followed by two to five letters.
        /// </summary>
        public void AddValidationRulesToEmail()
        {
            AddIsNullOrEmptyRule(Email, Constants.EmailRequiredMessage);
            AddRegexPatternMatchRule(Email, Constants.EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        /// <summary>
        /// Must run after Email has been assigned, because the confirm rule copies Email.Value at
        /// this moment and does not follow later changes.
        /// </summary>
        public void AddValidationRuleToConfirmEmail()
        {
            AddIsNullOrEmptyRule(ConfirmEmail, Constants.EmailRequiredMessage);
            // ReferenceFieldValue is a snapshot. OnEmailEditCompleted, IsApplicationResumed and
            // GetProfile each overwrite it when the email changes.
            ConfirmEmail.Validations.Add(new ConfirmEmailValidationRule<string> { ValidationMessage = Constants.ConfirmEmailValidationErrorMessage, ReferenceFieldValue = Email.Value });
        }

        /// <summary>
        /// Clears first, so repeated calls leave exactly one phone rule. The mobile and work
        /// methods below do the same.
        /// </summary>
        public void AddValidationRulesToHomePhoneNumber()
        {
            HomeNumber.Validations.Clear();
            this.HomeNumber.Validations.Add(new PhoneNumberValidatonRule<string> { PhoneNumberLength = Constants.PhoneNumberLength, ValidationMessage = Constants.PhoneNumberValidationErrorMessage });
        }

        public void AddValidationRulesToMobileNumber()
        {
            MobileNumber.Validations.Clear();
            this.MobileNumber.Validations.Add(new PhoneNumberValidatonRule<string> { PhoneNumberLength = Constants.PhoneNumberLength, ValidationMessage = Constants.PhoneNumberValidationErrorMessage });
        }

        public void AddValidationRulesToPhoneNumber()
        {
            PhoneNumber.Validations.Clear();
            this.PhoneNumber.Validations.Add(new PhoneNumberValidatonRule<string> { PhoneNumberLength = Constants.PhoneNumberLength, ValidationMessage = Constants.PhoneNumberValidationErrorMessage });
        }

        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        public void AddIsTrueRule(ValidatableObject<bool> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsTrueRule<bool> { ValidationMessage = validationMessage });
        }

        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string> { ValidationMessage = validationMessage, RegexPatternTobeMatched = regexPatternToBeMatched });
        }

        /// <summary>
        /// Generic over the field type, so it can attach a length range to any ValidatableObject.
        /// The other helpers are fixed to string or bool.
        /// </summary>
        public void AddRangeValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage)
        {
            fieldTobeValidated.Validations.Add(new RangeValidationRule<T> { MinimumLength = minimumLength, MaxLength = maximumLength, ValidationMessage = validationMessage });
        }

        /// <summary>
        /// Replaces every field object and reattaches its rules, leaving the form empty with one
        /// set of rules per field. It then recomputes the submit state.
        /// </summary>
        public void ResetContents()
        {
            // Email is recreated before ConfirmEmail's rule is added, so the confirm rule captures
            // the new Email's value rather than the old one.
            Email = new ValidatableObject<string>();
            AddValidationRulesToEmail();

            ConfirmEmail = new ValidatableObject<string>();
            AddValidationRuleToConfirmEmail();

            HomeNumber = new ValidatableObject<string>();
            AddValidationRulesToHomePhoneNumber();

            MobileNumber = new ValidatableObject<string>();
            AddValidationRulesToMobileNumber();

            PhoneNumber = new ValidatableObject<string>();
            AddValidationRulesToPhoneNumber();

            // FirstName, LastName and Initials are not cleared here.
            ZipCode = string.Empty;

            Extension = new ValidatableObject<string>();
            AddValidationRulesToExtension();

            // Runs IsAllFieldsValid, which validates the now-empty phone fields, so their IsValid
            // reflects the new rules right away.
            UpdateStatusOfSubmitButton();
        }
        #endregion

        /// <summary>
        /// IsApplicationResumed is async void and is not awaited, so appearing completes before the
        /// draft and profile finish loading.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            IsApplicationResumed();
        }

        /// <summary>
        /// Restores a saved draft only when StartServiceManager holds residential information with
        /// a non-empty email. Names and email come from that draft, while phones come from the
        /// freshly fetched profile.
        /// </summary>
        public async void IsApplicationResumed()
        {
            if ((StartServiceManager.Instance != null) && !string.IsNullOrEmpty(StartServiceManager.Instance.ResidentialInformation?.EmailAddress))
            {
                try
                {
                    // The profile is fetched with cache enabled. It is needed only so
                    // BindPhoneNumbers can read its phone list.
                    ProfileInfo result = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache: true);
                    this.CurrentProfile = result;
                    this.FirstName = StartServiceManager.Instance.ResidentialInformation.FirstName ?? "";
                    this.LastName = StartServiceManager.Instance.ResidentialInformation.LastName ?? "";
                    this.Email.Value = StartServiceManager.Instance.ResidentialInformation.EmailAddress ?? "";
                    // The reference value is set before ConfirmEmail.Value, so any later
                    // validation compares the restored confirmation against the restored email and
                    // the two match.
                    var confirmRule = (ConfirmEmailValidationRule<string>)ConfirmEmail.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmEmailValidationRule<string>));
                    if (confirmRule != null)
                    {
                        confirmRule.ReferenceFieldValue = this.Email.Value;
                    }
                    // Null fields fall back to "", so the form never receives null from a draft
                    // here.
                    this.ConfirmEmail.Value = StartServiceManager.Instance.ResidentialInformation.EmailAddress ?? "";
                    this.Initials = StartServiceManager.Instance.ResidentialInformation.MiddleName ?? "";
                    this.BindPhoneNumbers();
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, this.GetType(), nameof(IsApplicationResumed));
                    // Any failure, including a failed profile fetch, is logged and shown as a
                    // generic alert, and the fields set before the failure keep their values.
                    await ShowAlertDialog("Error while loading existing profile details.", "", "");
                }
            }
        }

        /// <summary>
        /// Shows the activity indicator around GetProfile. The flag is cleared after failures too,
        /// because GetProfile handles its exceptions itself.
        /// </summary>
        public async void LoadExistingProfileDetails()
        {
            IsActivityInProgress = true;
            await GetProfile();
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Loads the profile into every form field. It stops with a connectivity alert when the
        /// network is down, and failures are logged and reported with an alert.
        /// </summary>
        public async Task GetProfile(bool useCache = true)
        {
            try
            {
                // Checked before the service call, so no request is made while offline and the
                // fields keep their current values.
                if (App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected == false)
                {
                    await base.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }
                // useCache is passed through, so callers can force a fresh fetch with false.
                CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                this.FirstName = CurrentProfile.FirstName;
                this.LastName = CurrentProfile.LastName;
                this.Email.Value = CurrentProfile.EmailAddress;

                var v = (ConfirmEmailValidationRule<string>)ConfirmEmail.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmEmailValidationRule<string>));
                if (v != null)
                {
                    v.ReferenceFieldValue = this.Email.Value;
                }
                // After the reference value is updated, ConfirmEmail is copied from Email, so a
                // profile-filled form starts with matching emails.
                this.ConfirmEmail.Value = this.Email.Value;
                this.Initials = CurrentProfile.MiddleName;
                // ZipCode is only overwritten when the profile has a postal code, so an empty or
                // missing mailing address leaves the current value in place.
                if (!string.IsNullOrEmpty(CurrentProfile.MailingAddress?.ZipOrPostalCode))
                {
                    ZipCode = CurrentProfile.MailingAddress.ZipOrPostalCode;
                }
                this.BindPhoneNumbers();
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(GetProfile));
                ShowAlertDialog("Error while loading existing profile details.", "", "");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(GetProfile));
                ShowAlertDialog("Error while loading existing profile details.", "", "");
            }

        }

        /// <summary>
        /// Copies the first CELL, HOME and WORK entries from CurrentProfile into the matching
        /// fields. A type with no entry leaves its field as it was, and any exception is swallowed.
        /// </summary>
        public void BindPhoneNumbers()
        {

            try
            {
                // Returns quietly when no profile or phone list is loaded, leaving the phone
                // fields unchanged.
                if ((CurrentProfile == null) || (CurrentProfile.PhoneNumbers == null))
                {
                    return;
                }
                // LocationCode is compared with the enum name as a string, so an entry must carry
                // exactly "CELL" to match, and only the first such entry is used.
                LegacyPhoneNumberInfo mobileNumber = CurrentProfile.PhoneNumbers.Find(q => q.LocationCode == PhoneType.CELL.ToString());
                if (mobileNumber != null)
                {
                    MobileNumber.Value = RegexPatternChecker.GetDigitsFromString(mobileNumber.Number);
                }

                LegacyPhoneNumberInfo homeNumber = CurrentProfile.PhoneNumbers.Find(q => q.LocationCode == PhoneType.HOME.ToString());

                if (homeNumber != null)
                {
                    HomeNumber.Value = RegexPatternChecker.GetDigitsFromString(homeNumber.Number);
                }

                LegacyPhoneNumberInfo workPhoneNumber = CurrentProfile.PhoneNumbers.Find(q => q.LocationCode == PhoneType.WORK.ToString());
                if (workPhoneNumber != null)
                {
                    PhoneNumber.Value = RegexPatternChecker.GetDigitsFromString(workPhoneNumber.Number);
                    // Only the work entry has an extension. It is copied as-is, without the digit
                    // extraction the numbers go through.
                    Extension.Value = workPhoneNumber.Extension;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a location code string to PhoneType. Null or empty returns NONE, and a string
        /// Enum.Parse rejects also returns NONE.
        /// </summary>
        public PhoneType GetPhoneTypeEnumFromLocationCode(string locationCode)
        {
            try
            {
                if (string.IsNullOrEmpty(locationCode))
                {
                    return PhoneType.NONE;
                }
                // Enum.Parse here is case-sensitive, so "CELL" gives PhoneType.CELL but "cell"
                // throws and ends as NONE. A numeric string such as "7" parses to that underlying
                // value even if no member has it.
                return (PhoneType)Enum.Parse(typeof(PhoneType), locationCode);
            }
            catch (Exception)
            {
                return PhoneType.NONE;
            }
        }

        public async Task ExecuteNextCommand()
        {
            await OnDoneAsync(false);
        }

        public async Task ExecuteSaveForLaterCommand()
        {
            await OnDoneAsync(true);
        }

        /// <summary>
        /// Shared by Next and Save For Later. When everything is valid it saves the entered data
        /// and branches. Otherwise it revalidates each field so every error message shows.
        /// </summary>
        async Task OnDoneAsync(bool IsSaveForLaterButtonClicked)
        {
            try
            {
                if ((IsAllFieldsValid()))
                {
                    // Validation can pass with all three phones empty. This check requires at
                    // least one phone number, shows a tip and disables the submit button.
                    if ((string.IsNullOrEmpty(this.HomeNumber.Value)) && (string.IsNullOrEmpty(this.MobileNumber.Value)) && (string.IsNullOrEmpty(this.PhoneNumber.Value)))
                    {
                        base.ShowAlertDialog(AppResources.PhoneNumberUpdateTipPopupText, AppResources.PhoneNumberUpdateTipPopupTitle, "");
                        this.CanEnableSubmitButton = false;
                        return;
                    }

                    // Stored on StartServiceManager before any branch, so a saved draft and the
                    // next page both see the entered data.
                    ProfileInfoMicro profileInfo = GetProfileInfo();
                    StartServiceManager.Instance.ResidentialInformation = profileInfo;

                    // Runs before every branch, after ResidentialInformation has been updated.
                    await App.Locator.StartServiceAccountAdditionsViewModel.SetPreferenceContactValuesAsync();
                    // Normal Next in the start flow goes to the personal identifier page. Save For
                    // Later takes priority over IsStopWorkflow. Only Next with IsStopWorkflow set
                    // reaches the stop-service branch below.
                    if ((!IsStopWorkflow) && (!IsSaveForLaterButtonClicked))
                    {
                        await navigationService.NavigateToAsync("StartServiceCreatePersonalIdentifierPage");
                        return;
                    }
                    else if (IsSaveForLaterButtonClicked)
                    {
                        await SaveForLaterAsync();
                        return;
                    }

                    // The stop workflow also receives the same profile object before the mailing
                    // page opens.
                    StopServiceManager.StopServiceManagerInstance.ResidentialInformation = profileInfo;

                    await navigationService.NavigateToAsync("StartServiceMailingServiceNavigationPage", true);
                    return;
                }

                // Reached only when IsAllFieldsValid failed. Every field is validated so its
                // message appears, and the extension is skipped when empty so a blank extension
                // shows no error.
                this.Email.Validate();
                this.ConfirmEmail.Validate();
                this.MobileNumber.Validate();
                this.HomeNumber.Validate();
                this.PhoneNumber.Validate();
                if (!string.IsNullOrEmpty(Extension.Value))
                {
                    this.Extension.Validate();
                }

            }
            catch (Exception)
            {
                // Any exception in this method ends in this generic alert.
                ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
            }
        }

        /// <summary>
        /// Saves the current application as a draft keyed by this page's name. It opens the
        /// applications list on success and shows an alert on failure.
        /// </summary>
        public async Task SaveForLaterAsync()
        {
            IsActivityInProgress = true;
            var savedForLater = await Models.ApplicationDraftsHandler.Instance(customerService).SaveForLaterAsync("StartServiceLeasedServicesCustomerInformationPage");
            IsActivityInProgress = false;
            // The activity flag is cleared before the result is checked, so the alert or
            // navigation does not run under the indicator.
            if (savedForLater)
            {
                await navigationService.NavigateToAsync("ManageApplicationsPage", true);
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
            }

        }

        /// <summary>
        /// Builds the profile sent onward. Phones are added in cell, home, work order, and an empty
        /// field adds no entry, so the list holds zero to three items.
        /// </summary>
        public ProfileInfoMicro GetProfileInfo()
        {
            ProfileInfoMicro profileInfo = new ProfileInfoMicro { FirstName = FirstName, LastName = LastName, MiddleName = Initials, EmailAddress = Email.Value };
            List<PhoneNumberInfo> phones = new List<PhoneNumberInfo>();
            // Each number is passed through RegexPatternChecker.GetDigitsFromString, and its type
            // label comes from AppResources.
            if (!string.IsNullOrEmpty(MobileNumber.Value))
            {
                phones.Add(new PhoneNumberInfo { type = AppResources.CellText, number = RegexPatternChecker.GetDigitsFromString(MobileNumber.Value) });
            }
            if (!string.IsNullOrEmpty(HomeNumber.Value))
            {
                phones.Add(new PhoneNumberInfo { type = AppResources.Home, number = RegexPatternChecker.GetDigitsFromString(HomeNumber.Value) });
            }
            if (!string.IsNullOrEmpty(PhoneNumber.Value))
            {
                // Only the work phone carries the extension, taken as entered.
                phones.Add(new PhoneNumberInfo { type = AppResources.Work, number = RegexPatternChecker.GetDigitsFromString(PhoneNumber.Value), extension = Extension.Value });
            }
            profileInfo.Phones = phones;
            // The mailing address holds only the postal code.
            profileInfo.MailingAddress = new AddressInfo { postal_code = ZipCode };
            return profileInfo;
        }

        #region "Form Validation Methods"

        /// <summary>
        /// Flips CanEnableSubmitButton only when it differs from IsAllFieldsValid, which leaves it
        /// equal to that result without raising a change when nothing changed.
        /// </summary>
        public void UpdateStatusOfSubmitButton()
        {
            // The backing field is read, so the comparison uses the current stored state.
            if (this.canEnableSubmitButton != IsAllFieldsValid())
            {
                this.CanEnableSubmitButton = !this.canEnableSubmitButton;
            }
        }

        /// <summary>
        /// Returns true when email, confirmation and all three phones are valid and the extension
        /// condition holds. Validate is only called here on empty phone fields, so non-empty fields
        /// rely on the IsValid left by their edit handlers.
        /// </summary>
        public bool IsAllFieldsValid()
        {
            bool isExtensionOfAnyPhomeValid = false;
            // Empty phone fields are validated here so their IsValid reflects the rule even if the
            // user never touched them.
            if (string.IsNullOrEmpty(this.PhoneNumber.Value))
            {
                this.PhoneNumber.Validate();
            }

            if (string.IsNullOrEmpty(this.HomeNumber.Value))
            {
                this.HomeNumber.Validate();
            }

            if (string.IsNullOrEmpty(this.MobileNumber.Value))
            {
                this.MobileNumber.Validate();
            }            

            // The extension flag stays false when the work number is invalid, which also fails the
            // overall check below.
            if (this.phoneNumber.IsValid == true)
            {

                if (!string.IsNullOrEmpty(this.phoneNumber.Value))
                {
                    if (this.phoneNumber.IsValid == true)
                    {
                        if (!string.IsNullOrEmpty(this.Extension.Value))
                        {
                            if (this.Extension.IsValid == true)
                            {
                                isExtensionOfAnyPhomeValid = true;
                            }
                            else
                            {
                                isExtensionOfAnyPhomeValid = false;
                            }
                        }
                        else
                        { isExtensionOfAnyPhomeValid = true; }
                    }
                }
                else if (string.IsNullOrEmpty(this.PhoneNumber.Value) && string.IsNullOrEmpty(this.Extension.Value))
                {
                    // Work number and extension both empty count as valid.
                    isExtensionOfAnyPhomeValid = true;
                }
                else if (string.IsNullOrEmpty(this.PhoneNumber.Value) && !string.IsNullOrEmpty(this.Extension.Value))
                {
                    // For an empty work number with an extension, the result is the extension's
                    // last validation. Together with the branches above, an empty extension always
                    // passes, and a non-empty one passes only when Extension.IsValid is true.
                    if (Extension.IsValid == true)
                    {
                        isExtensionOfAnyPhomeValid = true;
                    }
                    else
                    {
                        isExtensionOfAnyPhomeValid = false;
                    }
                }
            }

            // Each IsValid is compared with true, so a value that is not true counts as invalid.
            Boolean IsAllValid = (Email.IsValid == true && ConfirmEmail.IsValid == true && phoneNumber.IsValid == true && mobileNumber.IsValid == true && homeNumber.IsValid == true) ? true : false;

            // Example: valid emails and phones with extension "12" marked invalid gives true &&
            // false, so false.
            return IsAllValid && isExtensionOfAnyPhomeValid;
        }
        #endregion
    }
}
