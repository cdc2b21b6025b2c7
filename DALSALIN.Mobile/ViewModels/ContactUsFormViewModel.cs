/*
 * Drives a contact form screen where the user picks a help category and a topic, fills in
 * validated contact fields, and submits them as an HTML email notification. For signed-in users,
 * OnLoadInitializerAsync loads the account list and GetProfileAsync loads the profile to prefill
 * fields. Each of the two sets its own completion flag, and the loading indicator is hidden only
 * after both have finished. ResetContent rebuilds every validatable field with its rules, and each
 * field's edit command validates that field and recomputes whether submit is enabled. Submitting
 * posts the notification, records an interaction for signed-in users, and moves to the
 * confirmation page.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.UserPreference;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.Validations.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static DALSALIN.Mobile.Utilities.Constants.InteractionRecord;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Represents ContactUsForm page's View model to perform all the actions required by the DALSALIN Contact page.
    /// </summary>
    public class ContactUsFormViewModel : ExtendedViewModelBase
    {
        #region Fields
        /// <summary>
        /// It holds the instance of <see cref="INotificationService"/> and initializes it through the constructor.
        /// It's used while submitting the contact us form.
        /// </summary>
        private INotificationService _notificationService;

        /// <summary>
        /// It holds the instance of <see cref="IAuthenticationService"/> and initializes it through the constructor.
        /// It's used while calling the interactions with the DALSALIN Authentication API endpoint.
        /// </summary>
        private IAuthenticationService _authenticationService;

        /// <summary>
        /// It holds the instance of <see cref="ICustomerService"/> and initializes it through the constructor.
        /// It's used while calling the interactions with the DALSALIN Account mAnagement API endpoint.
        /// </summary>
        private ICustomerService _customerService;
        /// <summary>
        /// Saves and reads the last viewed account, and is told when the user is working through
        /// one specific account.
        /// </summary>
        private IAppManager appManager;
        /// <summary>
        /// Supplies the account list that OnLoadInitializerAsync loads into Accounts.
        /// </summary>
        private IAccountService accountService;
        /// <summary>
        /// Creates an interaction record after a successful submission, and only when the user is
        /// authenticated.
        /// </summary>
        private IInteractionRecord interactionRecord;
        private IHelper _helper;
        /// <summary>
        /// Page content. Assigning it through ContactModel also splits its second warning label
        /// into the three bulleted emergency texts.
        /// </summary>
        private MobContactPageItem _ContactModel = new MobContactPageItem();
        /// <summary>
        /// Holds the help center categories that ResetContent copies into HelpCenterCategories.
        /// </summary>
        private FAQPageItem _FAQModel = new FAQPageItem();
        private ObservableCollection<MobHelpCenterCategory> _HelpCenterCategories = new ObservableCollection<MobHelpCenterCategory>();
        private ObservableCollection<MobFAQTopicCategory> _MobFAQTopicCategories = new ObservableCollection<MobFAQTopicCategory>();
        /// <summary>
        /// Last loaded profile, read by OnPhoneType2Selected to find a number for the chosen phone
        /// type. It starts as a new instance, so the null-conditional lookup there finds no match
        /// instead of failing before a profile has loaded.
        /// </summary>
        private ProfileInfo customerProfile = new ProfileInfo();
        /// <summary>
        /// Serializes the completion check in ShouldHideLoadingAnimation, because the accounts load
        /// and the profile load each reach it from their own finally block.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Set to false when GetProfileAsync starts and to true in its finally block. The loading
        /// indicator can only be hidden while this and isAccountSelectorDataLoadingComplete are
        /// both true.
        /// </summary>
        private bool isProfileLoadingComplete;
        /// <summary>
        /// Set to false when OnLoadInitializerAsync starts its online path and to true in its
        /// finally block, whichever way the load ended.
        /// </summary>
        private bool isAccountSelectorDataLoadingComplete;
        bool isAccountInfoControlVisible = true;
        string accountNumber;
        string accountName;
        string address;
        string unitNumber;
        string paymentBalance;
        bool isAccountsPickerIconVisible;
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        public bool isGetStatusExecuting;
        /// <summary>
        /// Public backing field. Assigning it directly skips the SelectedAccount setter, so
        /// ContractAccountSelectionChanged does not run.
        /// </summary>
        public AccountInfo selectedAccount;
        private bool isMakePaymentBalanceControlContentVisible;
        /// <summary>
        /// These starting instances have no validation rules. ResetContent replaces each one with a
        /// new instance that has its rules, and the edit handlers add rules lazily to any field
        /// that is still empty of them.
        /// </summary>
        private ValidatableObject<string> messageText = new ValidatableObject<string>();
        private ValidatableObject<string> firstName = new ValidatableObject<string>();
        private ValidatableObject<string> initials = new ValidatableObject<string>();
        private ValidatableObject<string> lastName = new ValidatableObject<string>();
        private ValidatableObject<string> contactformaccountNumber = new ValidatableObject<string>();
        private ValidatableObject<string> address1 = new ValidatableObject<string>();
        private ValidatableObject<string> city = new ValidatableObject<string>();
        private ValidatableObject<string> zipCode = new ValidatableObject<string>();
        private ValidatableObject<string> personName = new ValidatableObject<string>();
        private ValidatableObject<string> personPhoneNumber = new ValidatableObject<string>();
        /// <summary>
        /// Holds the chosen phone type label. Picking a type copies the profile's matching number
        /// into personPhoneNumber.
        /// </summary>
        private ValidatableObject<string> selectedPhoneType2 = new ValidatableObject<string>();
        private ValidatableObject<string> email = new ValidatableObject<string>();

        #region FAQ Variables

        private MobHelpCenterCategory _SelectedCategory;
        private MobFAQTopicCategory _SelectedTopic;
        private bool _IsSignInButtonVisible;
        private bool _IsFAQTopicQuestVisible;
        private bool _IsRelatedFAQVisible;
        private bool _isNotSignedIn;
        private bool _IsConditionalFieldGridVisible;
        private bool _IsFeedbackMessageGridVisible;
        private PaymentFeedback _PaymentInfo;
        private string gasSmellBullettedContent;
        private string powerOutageBullettedContent;
        private string anyEmergencyBullettedContent;
        private string address2;
        /// <summary>
        /// Filled once in the constructor from StaticContentLoader and bound to the phone type
        /// picker.
        /// </summary>
        private List<string> phoneTypesList;
        /// <summary>
        /// Recomputed by UpdateStatusOfSubmitButton after every field validation and after the
        /// email entry completes.
        /// </summary>
        private bool canEnableSubmitButton;

        #endregion FAQ Variables

        #endregion Fields

        #region Commands

        /// <summary>
        /// Each Validate command is created in intializeFormCommands. It runs a handler that
        /// validates one field and then recomputes CanEnableSubmitButton.
        /// </summary>
        public ICommand ValidateMessageCommand { get; set; }

        public ICommand ValidateFirstNameCommand { get; set; }

        public ICommand ValidateLastNameCommand { get; set; }

        public ICommand ValidateAccountNumberEditingCommand { get; set; }

        /// <summary>
        /// It launches the event when the user clicks on What's this button in the payments feature.
        /// </summary>
        public RelayCommand LaunchAccountInfoCommand { get; set; }

        public ICommand ValidateAddress1Command { get; set; }

        public ICommand ValidateCityCommand { get; set; }

        public ICommand ValidateZipCodeEditingCommand { get; set; }

        public ICommand ValidatePersonNameCommand { get; set; }

        public ICommand ValidatePersonPhoneNumberCommand { get; set; }

        public ICommand ValidatePhoneType2Command { get; set; }

        public ICommand ValidateEmailEditingCommand { get; set; }

        /// <summary>
        /// Unlike ValidateEmailEditingCommand, this only recomputes the submit state and does not
        /// trim or validate the email.
        /// </summary>
        public ICommand ValidateEmailEditingCompletedCommand { get; set; }

        /// <summary>
        /// Created in the constructor, where it runs NavigateToContactUsConfirmPageAsync.
        /// </summary>
        public ICommand OnSubmitCommand { get; set; }

        /// <summary>
        /// Invokes the signin page to login the page.
        /// </summary>
        public RelayCommand SignInCommand { get; set; }

        /// <summary>
        /// It invokes the Contact us confirm page once the contact us form is submitted by the user.
        /// </summary>
        public RelayCommand LaunchContactUsConfirmCommand { get; set; }

        /// <summary>
        /// It launches the event when the user clicks on phone numbers in the Email us section of the feature.
        /// </summary>
        public RelayCommand<object> LaunchPhoneNumberCommand { get; set; }

        #region FAQ Commands

        public RelayCommand<object> HelpCenterPickerCommand { get; set; }

        public RelayCommand<object> MobFAQTopicPickerCommand { get; set; }

        #endregion FAQ Commands

        #region Account and Amount Due Pickers commands

        /// <summary>
        /// Invokes the AccountPicker in the contact us feature.
        /// </summary>
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        #endregion
        #endregion Commands

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the call to the getStatus API is in progress.
        /// </summary>
        public bool IsGetStatusExecuting
        {
            get
            {
                return this.isGetStatusExecuting;
            }

            set
            {
                this.Set(ref this.isGetStatusExecuting, value);
            }
        }

        /// <summary>
        /// Re-entrancy guard read by ContractAccountSelectionChanged. While it is true, a new
        /// SelectedAccount value is stored but the change handler returns at once.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsAccountInfoControlVisible should be visible.
        /// This will be visible in contact us page only if the user is authenticated .
        /// </summary>
        public bool IsAccountInfoControlVisible
        {
            get
            {
                return this.isAccountInfoControlVisible;
            }

            set
            {
                this.Set(ref this.isAccountInfoControlVisible, value);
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
                this.Set(ref this.accountName, value);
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
                this.Set(ref this.accountNumber, value);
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
                this.Set(ref this.address, value);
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
                this.Set(ref this.unitNumber, value);
            }
        }

        public string PaymentBalance
        {
            get
            {
                return this.paymentBalance;
            }

            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.Set(ref this.paymentBalance, string.Format("{0}${1}", Convert.ToDouble(value) >= 0 ? "" : "-", Math.Abs(Convert.ToDouble(value))));
                }
                else
                {
                    // A null or empty value is stored as just "$". This is how ResetPage's empty
                    // assignment shows up.
                    this.Set(ref this.paymentBalance, "$" + value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the View has the content to be displayed to the user.
        /// </summary>
        public bool IsMakePaymentBalanceControlContentVisible
        {
            get
            {
                return this.isMakePaymentBalanceControlContentVisible;
            }

            set
            {
                this.Set(ref this.isMakePaymentBalanceControlContentVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsAccountsPickerIconVisible should be visible.
        /// </summary>
        public bool IsAccountsPickerIconVisible
        {
            get
            {
                return this.isAccountsPickerIconVisible;
            }

            set
            {
                this.Set(ref this.isAccountsPickerIconVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the available accounts for the account picker.
        /// </summary>
        public ObservableCollection<AccountInfo> Accounts
        {
            get
            {
                return this.accounts;
            }

            set
            {
                this.Set(ref this.accounts, value);
            }
        }

        /// <summary>
        /// Gets or sets the current contract account info.
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get
            {
                return this.selectedAccount;
            }

            set
            {
                // Set returns true only when the reference actually changes, so picking the same
                // account again does not repeat the selection work.
                if (this.Set(ref this.selectedAccount, value))
                {
                    this.ContractAccountSelectionChanged(value);
                }
            }
        }

        #region FAQ Properties

        public MobHelpCenterCategory SelectedCategory
        {
            get
            {
                return this._SelectedCategory;
            }
            set
            {
                Set(ref _SelectedCategory, value);
                // Clearing the category, or picking one with no name, only stores the value. The
                // topic list and its visibility flags are left as they were.
                if (_SelectedCategory != null && _SelectedCategory.Name != null)
                {
                    this.DisplayFAQTopic();
                }
            }
        }

        public MobFAQTopicCategory SelectedTopic
        {
            get
            {
                return this._SelectedTopic;
            }
            set
            {
                Set(ref _SelectedTopic, value);
                // A null topic, as ResetContent assigns, only stores the value. Otherwise four
                // steps run in order to reveal related FAQs, the payment fields, the main form and
                // then the sign-in state. CheckIfAuthenticatedUser comes last because it reads
                // IsFAQTopicQuestVisible to decide on the sign-in button.
                if (_SelectedTopic != null)
                {
                    ShowRelatedFAQs();

                    ShowConditionalFields();

                    ShowMainForm();

                    CheckIfAuthenticatedUser();
                }          
            }
        }

        public MobContactPageItem ContactModel
        {
            get
            {
                return this._ContactModel;
            }
            set
            {
                this.Set(ref this._ContactModel, value);
                // If WarningLabel2 is null, the split method's Split call throws, and its own
                // catch logs the exception, so the bulleted texts keep their earlier values.
                this.SplitMultiLineSitecoreContentIntoIndividualLines(this._ContactModel.WarningLabel2);
            }
        }

        public bool IsSignInButtonVisible
        {
            get { return this._IsSignInButtonVisible; }
            set
            {
                Set(ref this._IsSignInButtonVisible, value);
            }
        }
        public bool IsFAQTopicQuestVisible
        {
            get { return this._IsFAQTopicQuestVisible; }
            set
            {
                Set(ref this._IsFAQTopicQuestVisible, value);
            }
        }

        public ObservableCollection<MobHelpCenterCategory> HelpCenterCategories
        {
            get
            {
                return this._HelpCenterCategories;
            }
            set
            {
                Set(ref _HelpCenterCategories, value);
            }
        }

        public ObservableCollection<MobFAQTopicCategory> MobFAQTopicCategories
        {
            get
            {
                return this._MobFAQTopicCategories;
            }
            set
            {
                Set(ref _MobFAQTopicCategories, value);
            }
        }

        public bool IsRelatedFAQVisible
        {
            get { return this._IsRelatedFAQVisible; }
            set
            {
                Set(ref this._IsRelatedFAQVisible, value);
            }
        }

        public ProfileInfo CurrentProfile { get; set; }

        /// <summary>
        ///  Get or sets whether the 'Sign in' is visble to user or not.
        /// </summary>
        public bool IsNotSignedIn
        {
            get
            {
                return this._isNotSignedIn;
            }
            set
            {
                Set(ref this._isNotSignedIn, value);
                // The four CanDisplayNonEditable properties are computed from IsNotSignedIn, so
                // bindings must be told that they changed.
                RaisePropertyChanged("CanDisplayNonEditableAddress2Field");
                RaisePropertyChanged("CanDisplayNonEditableAddress1Field");
                RaisePropertyChanged("CanDisplayNonEditableCityField");
                RaisePropertyChanged("CanDisplayNonEditableZipCodeField");
            }
        }

        public bool IsConditionalFieldGridVisible
        {
            get { return this._IsConditionalFieldGridVisible; }
            set { Set(ref this._IsConditionalFieldGridVisible, value); }
        }

        public bool IsFeedbackMessageGridVisible
        {
            get { return this._IsFeedbackMessageGridVisible; }
            set { Set(ref this._IsFeedbackMessageGridVisible, value); }
        }

        public PaymentFeedback PaymentInfo
        {
            get { return _PaymentInfo; }
            set
            {
                Set(ref _PaymentInfo, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the loading animation should be hidden.  This should only be set when both the Profile and Account Selector base content has been fully loaded.
        /// </summary>
        public bool ShouldHideLoadingAnimation
        {
            set
            {
                // The property has only a setter. It acts only when both loads are complete and
                // the value is true, and then it clears IsActivityInProgress. For example, if the
                // profile finishes first, nothing happens until the accounts load also finishes
                // and sets its flag. Setting false never turns the indicator on.
                lock (this.lockObject)
                {
                    if (this.isProfileLoadingComplete && this.isAccountSelectorDataLoadingComplete && value)
                    {
                        this.IsActivityInProgress = !value;
                    }
                }
            }
        }

        public string GasSmellBullettedContent
        {
            get
            {
                return this.gasSmellBullettedContent;
            }
            set
            {
                Set(ref this.gasSmellBullettedContent, value);
            }
        }

        public string PowerOutageBullettedContent
        {
            get
            {
                return this.powerOutageBullettedContent;
            }
            set
            {
                Set(ref this.powerOutageBullettedContent, value);
            }
        }

        public string AnyEmergencyBullettedContent
        {

            get
            {
                return this.anyEmergencyBullettedContent;
            }
            set
            {
                Set(ref this.anyEmergencyBullettedContent, value);
            }
        }

        #endregion FAQ Properties

        #region Form Fields
        public ValidatableObject<string> MessageText
        {
            get
            {
                return messageText;
            }
            set
            {
                Set(ref messageText, value);
            }
        }

        public ValidatableObject<string> FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                Set(ref firstName, value);
            }
        }

        public ValidatableObject<string> Initials
        {
            get
            {
                return initials;
            }
            set
            {
                Set(ref initials, value);
            }
        }

        public ValidatableObject<string> LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                Set(ref lastName, value);
            }
        }

        public ValidatableObject<string> ContactFormAccountNumber
        {
            get
            {
                return contactformaccountNumber;
            }
            set
            {
                Set(ref contactformaccountNumber, value);
            }
        }

        public ValidatableObject<string> Address1
        {
            get
            {
                return address1;
            }
            set
            {
                Set(ref address1, value);
            }
        }

        public string Address2
        {
            get
            {
                return address2;
            }
            set
            {
                Set(ref address2, value);
                // Address2 is a plain string, so it raises its own dependent property here.
                // Address1, City and ZipCode are validatable objects, so GetProfileAsync raises
                // their dependent properties itself after filling them.
                RaisePropertyChanged("CanDisplayNonEditableAddress2Field");
            }
        }

        public ValidatableObject<string> City
        {
            get
            {
                return city;
            }
            set
            {
                Set(ref city, value);
            }
        }

        public ValidatableObject<string> ZipCode
        {
            get
            {
                return zipCode;
            }
            set
            {
                Set(ref zipCode, value);
            }
        }

        public ValidatableObject<string> PersonName
        {
            get
            {
                return personName;
            }
            set
            {
                Set(ref personName, value);
            }
        }

        public ValidatableObject<string> PersonPhoneNumber
        {
            get
            {
                return personPhoneNumber;
            }
            set
            {
                Set(ref personPhoneNumber, value);
            }
        }

        public ValidatableObject<string> SelectedPhoneType2
        {
            get
            {
                return selectedPhoneType2;
            }
            set
            {
                Set(ref selectedPhoneType2, value);
            }
        }

        public ValidatableObject<string> Email
        {
            get
            {
                return email;
            }
            set
            {
                Set(ref email, value);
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
                Set(ref this.phoneTypesList, value);
            }
        }

        public bool CanDisplayNonEditableAddress2Field
        {
            get
            {
                // True only for a signed-in user who has a value. For example, a signed-in user
                // with an empty Address2 gets false, and a signed-out user always gets false.
                return IsNotSignedIn == false && !string.IsNullOrEmpty(this.Address2);
            }
        }

        public bool CanDisplayNonEditableAddress1Field
        {
            get
            {
                return IsNotSignedIn == false && !string.IsNullOrEmpty(this.Address1.Value);
            }
        }

        public bool CanDisplayNonEditableCityField
        {
            get
            {
                return IsNotSignedIn == false && !string.IsNullOrEmpty(this.City.Value);
            }
        }

        public bool CanDisplayNonEditableZipCodeField
        {
            get
            {
                return IsNotSignedIn == false && !string.IsNullOrEmpty(this.ZipCode.Value);
            }
        }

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

        #endregion Form Fields

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactUsFormViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">Represents the DALSALIN NavigationService.</param>
        ///
        /// <param name="dialogService">Represents the MVVM Dialog Service.</param>
        public ContactUsFormViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, INotificationService notificationService, IAuthenticationService authenticationService, ICustomerService customerService, IAccountService accountService, IAppManager appManager, IInteractionRecord interactionRecord,IHelper helper)
            : base(navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _customerService = customerService;
            // Assigned through the property rather than the field so that the setter also splits
            // the warning label into the three bulleted texts.
            ContactModel = App.SitecoreContent.MobContactPageItem;
            _FAQModel = App.SitecoreContent.FAQPageItem;
            this.accountService = accountService;
            this.appManager = appManager;
            this.interactionRecord = interactionRecord;
            this._helper = helper;
            _notificationService = notificationService;
            OnSubmitCommand = new RelayCommand(async () =>
            {
                await NavigateToContactUsConfirmPageAsync();
            });
            this.LaunchPhoneNumberCommand = new RelayCommand<object>(async (obj) => await CallPhoneNumberAsync(obj));
            // Loaded once per view model. ResetContent does not reload it.
            PhoneTypesList = StaticContentLoader.LoadPhoneNumberTypes();
            this.intializeFormCommands();
            // At this point no topic has been chosen and IsFAQTopicQuestVisible is false, so the
            // sign-in button stays hidden even for a signed-out user.
            CheckIfAuthenticatedUser();
            // Another part of the app can change the account by sending this message. The
            // assignment goes through the SelectedAccount setter, so the selection handler runs if
            // the account differs.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", (account) => { this.SelectedAccount = account; });
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets IsNotSignedIn before working out IsSignInButtonVisible, because the button shows
        /// only when the user is signed out and the topic question area is visible. A signed-in
        /// user always gets the account info panel and no sign-in button.
        /// </summary>
        public void CheckIfAuthenticatedUser() {
            if (!_authenticationService.IsAuthenticated)
            {
                IsNotSignedIn = true;
                IsSignInButtonVisible = IsFAQTopicQuestVisible && IsNotSignedIn;
                this.IsAccountInfoControlVisible = false;
            }
            else
            {
                this.IsAccountInfoControlVisible = true;
                IsSignInButtonVisible = false;
                IsNotSignedIn = false;
            }

        }
        /// <summary>
        /// Returns the form to its starting state. It rebuilds the category list from the FAQ
        /// content, hides all topic-driven panels, and gives the payment fields their defaults. It
        /// then replaces each form field with a new instance and attaches that field's rules.
        /// IsNotSignedIn is only ever cleared here and is never set to true.
        /// </summary>
        public void ResetContent()
        {
            this.HelpCenterCategories = new ObservableCollection<MobHelpCenterCategory>(this._FAQModel.MobHelpCenterCategory);
            IsSignInButtonVisible = false;
            // The topic is cleared before the category. Neither null assignment runs its setter's
            // follow-up logic, so this order triggers no cascade.
            SelectedTopic = null;
            SelectedCategory = null;
            IsFAQTopicQuestVisible = false;
            IsRelatedFAQVisible = false;
            IsConditionalFieldGridVisible = false;
            IsFeedbackMessageGridVisible = false;
            PaymentInfo = new PaymentFeedback();
            PaymentInfo.payment = string.Empty;
            PaymentInfo.paymentDate = DateTime.Now;
            PaymentInfo.paymentType = string.Empty;
            // The empty payment and payment type strings are what GenerateMessage checks to leave
            // those lines out.
            PaymentInfo.paymentTypeDef = Constants.CondFieldPaymentTypes;          
            if (this._authenticationService.IsAuthenticated)
            {
                IsNotSignedIn = false;
            }
            // Each property is assigned before its rules are added. The AddValidationRulesTo
            // methods write to the backing field, so the rules land on the new instance and do not
            // pile up on the old one.
            this.MessageText = new ValidatableObject<string>();
            AddValidationRulesToMessageText();           
            // The first name uses the hint-field subclass with its hint text, and only the
            // required rule is attached below.
            this.FirstName = new ValidatableObjectForHintFields<string>(new List<string>() { "At least 6 characters are required" });
            AddValidationRulesToFirstName();           
            this.Email = new ValidatableObject<string>();
            AddValidationRulesToEmail();
            this.Address1 = new ValidatableObject<string>();
            AddValidationRulesToAddress1();
            this.City = new ValidatableObject<string>();
            AddValidationRulesToCity();
            this.ZipCode = new ValidatableObject<string>();
            AddValidationRulesToZipCode();
            this.PersonName = new ValidatableObject<string>();
            AddValidationRulesToPersonName();
            this.PersonPhoneNumber = new ValidatableObject<string>();
            AddValidationRulesToPersonPhoneNumber();
            this.ContactFormAccountNumber = new ValidatableObject<string>();
            AddValidationRulesToAccountNumber();
            this.SelectedPhoneType2 = new ValidatableObject<string>();
            AddValidationRulesToPhoneType2();
            // Last name and initials get no rules here. The last name gets its required rule
            // lazily in OnLastNameEdited, and initials is never validated.
            this.LastName = new ValidatableObject<string>();
            this.Initials = new ValidatableObject<string>();
            this.Address2 = string.Empty;

        }
        /// <summary>
        /// Xamarin Command and MvvmLight RelayCommand are mixed here. OnZipCodeEditing takes an
        /// object parameter, so its Command wraps an Action of object.
        /// </summary>
        private void intializeFormCommands()
        {
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));
            this.SignInCommand = new RelayCommand(async () => await this.LaunchSignInFlowAsync());
            this.ValidateMessageCommand = new RelayCommand(() => this.OnMessageEditorUnfocussed());
            this.ValidateFirstNameCommand = new Command(this.OnFirstNameEdited);
            this.ValidateLastNameCommand = new Command(this.OnLastNameEdited);
            this.ValidateAccountNumberEditingCommand = new Command(this.OnAccountNumberEditing);
            this.LaunchAccountInfoCommand = new RelayCommand(async () => await this.ShowAccountInfoDialogAsync());
            this.ValidateAddress1Command = new Command(this.OnValidateAddress1Editing);
            this.ValidateCityCommand = new Command(this.OnValidateCityEditing);
            this.ValidateZipCodeEditingCommand = new Command(this.OnZipCodeEditing);
            this.ValidatePersonNameCommand = new Command(this.OnPersonNameEditing);
            this.ValidatePersonPhoneNumberCommand = new Command(this.OnPersonPhoneNumberEditing);
            this.ValidatePhoneType2Command = new Command(this.OnPhoneType2Selected);
            this.ValidateEmailEditingCommand = new Command(this.OnEmailEditing);
            this.ValidateEmailEditingCompletedCommand = new Command(this.OnEmailEditingCompleted);
        }

        /// <summary>
        /// Sends the user to the sign-in page with this form's page name and the MyAccount bar icon
        /// in the navigation info.
        /// </summary>
        private async Task LaunchSignInFlowAsync()
        {
            NavigationInfo navigationInfo = new NavigationInfo();
            navigationInfo.SelectedBarIcon = NavigationBarIconType.MyAccount;
            navigationInfo.DestinagePage = "ContactUsFormPage";
            await this.navigationService.NavigateToAsync("SignInPage", navigationInfo);
        }
        /// <summary>
        /// A null value means nothing has been entered, so nothing is validated. The required rule
        /// is attached the first time a non-empty value is seen and stays afterwards, so clearing
        /// the field later fails validation.
        /// </summary>
        private void OnLastNameEdited()
        {
            if (this.LastName.Value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.LastName.Value) && (this.LastName.Validations.Count == 0))
            {
                this.LastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Last Name is required" });
            }
            this.LastName.Validate();
            this.UpdateStatusOfSubmitButton();
        }
        /// <summary>
        /// Same pattern as the last name handler. The rule is added only when the field has none,
        /// which keeps a second call from duplicating it, since the add helpers always append.
        /// </summary>
        private void OnFirstNameEdited()
        {
            if (this.FirstName.Value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.FirstName.Value) && (this.FirstName.Validations.Count == 0))
            {
                this.AddValidationRulesToFirstName();
            }
            this.FirstName.Validate();
            this.UpdateStatusOfSubmitButton();
        }

        public void AddValidationRulesToFirstName()
        {
            AddIsNullOrEmptyRule(this.firstName, "First Name is required");
        }

        public void AddValidationRulesToMessageText()
        {
            AddIsNullOrEmptyRule(this.messageText, "Please enter a message in the box.");

        }
        /// <summary>
        /// Phone rules are attached only if the field still has none, and then the required and
        /// length rules are checked together.
        /// </summary>
        private void OnPersonPhoneNumberEditing()
        {
            if (this.PersonPhoneNumber.Value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.PersonPhoneNumber.Value) && (this.PersonPhoneNumber.Validations.Count == 0))
            {
                this.AddValidationRulesToPersonPhoneNumber();
            }
            this.PersonPhoneNumber.Validate();
            this.UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// Adds no rules lazily. The message relies on ResetContent having attached its required
        /// rule.
        /// </summary>
        private void OnMessageEditorUnfocussed()
        {
            if (this.MessageText.Value == null)
            {
                return;
            }
            this.MessageText.Validate();
            this.UpdateStatusOfSubmitButton();
        }

        private void OnAccountNumberEditing()
        {
            if (this.ContactFormAccountNumber.Value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.ContactFormAccountNumber.Value) && (this.ContactFormAccountNumber.Validations.Count == 0))
            {
                AddValidationRulesToAccountNumber();
            }
            this.ContactFormAccountNumber.Validate();
            this.UpdateStatusOfSubmitButton();
        }
        /// <summary>
        /// Three rules are checked together. The value must be present, contain digits only, and be
        /// exactly AccountNumberLength characters, because the minimum and maximum are the same
        /// constant. For example, "12ab" fails the digits rule, and a digit string of the wrong
        /// length fails the range rule.
        /// </summary>
        private void AddValidationRulesToAccountNumber() {

            this.contactformaccountNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Constants.AccountNumberRequiredMessage });
            this.contactformaccountNumber.Validations.Add(new RegexPatternMatchRule<string> { RegexPatternTobeMatched = "^[0-9]+$", ValidationMessage = Constants.AccountNumberValidationErrorMessage });
            this.contactformaccountNumber.Validations.Add(new RangeValidationRule<string> { MinimumLength = Constants.AccountNumberLength, MaxLength = Constants.AccountNumberLength, ValidationMessage = Constants.AccountNumberValidationErrorMessage });
        }

        /// <summary>
        /// Returns early only when the field object itself is null. A null value still goes through
        /// validation.
        /// </summary>
        private void OnValidateAddress1Editing()
        {
            if (this.Address1 == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.Address1.Value) && (this.Address1.Validations.Count == 0))
            {
                AddValidationRulesToAddress1();
            }
            this.Address1.Validate();
            UpdateStatusOfSubmitButton();
        }
        private void AddValidationRulesToAddress1() {

            this.address1.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Constants.AddressRequiredMessage });
        }
        private void OnValidateCityEditing()
        {
            if (this.City == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.City.Value) && (this.City.Validations.Count == 0))
            {
                AddValidationRulesToCity();
            }
            this.City.Validate();
            this.UpdateStatusOfSubmitButton();
        }
        private void AddValidationRulesToCity() {
            this.City.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Constants.CityRequiredMessage });
        }
        /// <summary>
        /// The object parameter is not used. It only lets this method fit the Command(Action of
        /// object) constructor.
        /// </summary>
        private void OnZipCodeEditing(object obj)
        {
            if (this.ZipCode == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.ZipCode.Value) && (this.ZipCode.Validations.Count == 0))
            {
                AddValidationRulesToZipCode();
            }
            this.ZipCode.Validate();
            this.UpdateStatusOfSubmitButton();
        }
        public void AddValidationRulesToZipCode()
        {
            AddIsNullOrEmptyRule(this.zipCode, Constants.ZipCodeRequiredMessage);
            // This pattern also accepts an empty string, so the required rule added just before it
            // is what rejects empty input.
            zipCode.Validations.Add(new RegexPatternMatchRule<string> { ValidationMessage = Constants.ZipCodeInvalidMessage, RegexPatternTobeMatched = "^[0-9]*$" });
            // The length must lie between the minimum and maximum zip code constants, which
            // GetProfileAsync respects by cutting profile zip codes to five characters.
            zipCode.Validations.Add(new RangeValidationRule<string> { ValidationMessage = Constants.ServiceAddZipCodeLengthErrorMessage, MaxLength = Constants.ServiceAddZipCodeMaxLength, MinimumLength= Constants.ServiceAddZipCodeMinimumLength });
        }
        private void OnPersonNameEditing()
        {
            if (this.PersonName.Value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.PersonName.Value) && (this.PersonName.Validations.Count == 0))
            {
                AddValidationRulesToPersonName();
            }
            this.PersonName.Validate();
            this.UpdateStatusOfSubmitButton();
        }
        private void AddValidationRulesToPersonName()
        {
            this.PersonName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Constants.NameAsPerBillRequiredMessage });
        }
        /// <summary>
        /// Looks up the loaded profile's phone number whose type matches the chosen label, ignoring
        /// case. If one is found, its digits replace whatever is in the phone field. Only the type
        /// field is validated here, and the phone number field is not revalidated.
        /// </summary>
        private void OnPhoneType2Selected()
        {
            if (this.selectedPhoneType2 == null)
            {
                return;
            }
            var phoneNumberByType = this.customerProfile?.PhoneNumbers?.Find(x => x.Type.Equals(this.SelectedPhoneType2.Value, StringComparison.OrdinalIgnoreCase));
            if (phoneNumberByType != null)
            {
                this.PersonPhoneNumber.Value = RegexPatternChecker.GetDigitsFromString(phoneNumberByType.Number);
            }
            if (!string.IsNullOrEmpty(this.selectedPhoneType2.Value) && (this.selectedPhoneType2.Validations.Count == 0))
            {
                this.AddValidationRulesToPhoneType2();
            }
            selectedPhoneType2.Validate();
            UpdateStatusOfSubmitButton();
        }

        public void AddValidationRulesToPhoneType2()
        {
            AddIsNullOrEmptyRule(this.SelectedPhoneType2, Constants.PhoneTypeRequiredMessage);
        }

        private void OnEmailEditing()
        {
            if (this.email.Value == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.Email.Value) && (this.Email.Validations.Count == 0))
            {
                this.AddValidationRulesToEmail();
            }
            // The trimmed value is written back before validating, so leading or trailing spaces
            // from the keyboard do not fail the email pattern.
            this.email.Value = this.email.Value.Trim();
            this.email.Validate();
            this.UpdateStatusOfSubmitButton();
        }

        private void OnEmailEditingCompleted()
        {
            this.UpdateStatusOfSubmitButton();
        }

        private async Task ShowAccountInfoDialogAsync()
        {
            // Shows a fixed explanatory alert about where the account number appears on the bill.
            await this.ShowAlertDialog(" Your 12-digit account number can be found on the top of your DALSALIN bill.", "DALSALIN Account Number");
        }
        /// <summary>
        /// it creates the message to be displayed on the confirm page.
        /// </summary>
        /// <returns></returns>
        private string GenerateMessage()
        {
            // Every user-entered value is HTML-encoded before it is added to the HTML body, so
            // markup typed into a field shows as text. The phone number is reduced to digits
            // before encoding.
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendLine("<br/> <b>Account Number:</b> &nbsp" + WebUtility.HtmlEncode(this.contactformaccountNumber.Value));
            messageBuilder.AppendLine("<br/> <b>First Name:</b> &nbsp" + WebUtility.HtmlEncode(this.FirstName.Value));
            messageBuilder.AppendLine("<br/> <b>Initials:</b> &nbsp" + WebUtility.HtmlEncode(this.Initials.Value));
            messageBuilder.AppendLine("<br/> <b>Last Name:</b> &nbsp" + WebUtility.HtmlEncode(this.LastName.Value));
            messageBuilder.AppendLine("<br/> <b>Address Line 1:</b> &nbsp" + WebUtility.HtmlEncode(this.address1.Value));
            messageBuilder.AppendLine("<br/> <b>Address Line 2:</b> &nbsp" + WebUtility.HtmlEncode(this.Address2));
            messageBuilder.AppendLine("<br/> <b>Zip:</b> &nbsp" + WebUtility.HtmlEncode(this.ZipCode.Value));
            messageBuilder.AppendLine("<br/> <br/> ");

            messageBuilder.AppendLine("<br/> <b>Name of person completing this form:</b> &nbsp" + WebUtility.HtmlEncode(this.PersonName.Value));
            messageBuilder.AppendLine("<br/> <b>Contact Phone:</b> &nbsp" + WebUtility.HtmlEncode(RegexPatternChecker.GetDigitsFromString(this.personPhoneNumber.Value)) + " <b> &nbspContact Phone Type:</b> &nbsp" + WebUtility.HtmlEncode(this.SelectedPhoneType2.Value));
            messageBuilder.AppendLine("<br/> Email: " + WebUtility.HtmlEncode(this.Email.Value));
            messageBuilder.AppendLine("<br/> <b>Message Text:</b> &nbsp" + WebUtility.HtmlEncode(this.MessageText.Value));
            messageBuilder.AppendLine("<br/> <br/> ");

            // The payment lines appear only when the conditional grid is visible, which
            // ShowConditionalFields allows only for the "Payments" topic. The payment and payment
            // type lines are left out while they hold the empty strings set by ResetContent.
            if (this.IsConditionalFieldGridVisible)
            {
                if (PaymentInfo?.payment != string.Empty)
                {
                    messageBuilder.AppendLine("<br/> <b>Payment:</b> &nbsp" + WebUtility.HtmlEncode(this.PaymentInfo.payment));
                }
                if (PaymentInfo?.paymentType != string.Empty)
                {
                    messageBuilder.AppendLine("<br/> <b>Payment Type:</b> &nbsp" + WebUtility.HtmlEncode(this.PaymentInfo.paymentType));
                }
                if (PaymentInfo?.paymentDate.ToString() != string.Empty)
                {
                    // The date is written day first, with an en-US culture so that the separators
                    // do not depend on the device culture.
                    messageBuilder.AppendLine("<br/> <b>Payment Date:</b> &nbsp" + this.PaymentInfo.paymentDate.ToString("dd/MM/yyyy", new System.Globalization.CultureInfo("en-US")));
                }
            }
            return messageBuilder.ToString();
        }

        private async Task<bool> SubmitNotificationAsync()
        {
            // Both SelectedCategory and SelectedTopic must be set. These reads happen before the
            // try block, so a missing selection throws to the caller, whose catch logs it.
            string message = GenerateMessage();
            string uniqueGUID = Guid.NewGuid().ToString();
            // The subject starts as the category name and is overridden by the category's topic
            // value, then by the topic's own value, each only when non-empty. For example,
            // category "Outages" with no category override and a topic value "T1" gives the
            // subject "T1".
            string emailsubject = SelectedCategory.Name;
            if (!String.IsNullOrEmpty(SelectedCategory.eGainTopic))
            {
                emailsubject = SelectedCategory.eGainTopic;
            }
            if (!String.IsNullOrEmpty(SelectedTopic.eGainTopic))
            {
                emailsubject = SelectedTopic.eGainTopic;
            }
            NotificationFeeback notificationFeeback = new NotificationFeeback
            {
                accountNumber = contactformaccountNumber.Value,
                businessCategory = SelectedCategory.Name,
                businessSubCategory = SelectedTopic.Name,
                uniqueId = uniqueGUID,
                batchId = System.Guid.NewGuid().ToString(),
                messageChannel = "email",
                sendTo = "customercare@utility.example",
                messageBody = message,
                emailSubject = emailsubject
            };
            try
            {
                NotificationFeebackResponse notificationFeebackResponse = await this._notificationService.SubmitFeebackFormAsync(notificationFeeback, false);
                // A null response or any thrown exception counts as failure, and the exception is
                // logged. The caller shows an error alert when this returns false.
                return notificationFeebackResponse == null ? false : notificationFeebackResponse.success;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "SubmitNotificationAsync");
                return false;
            }
        }

        private void DisplayFAQTopic()
        {
            // Copies the chosen category's topics and reveals the topic question. With exactly one
            // topic, that topic is picked automatically, which runs the SelectedTopic setter and
            // reveals the rest of the form. With zero or several topics, the user has to pick.
            this.MobFAQTopicCategories = new ObservableCollection<MobFAQTopicCategory>(this.SelectedCategory.MobFAQTopicCategory);
            IsFAQTopicQuestVisible = true;
            if (this.MobFAQTopicCategories?.Count == 1)
            {
                SelectedTopic = this.MobFAQTopicCategories[0];
            }
        }

        private void ShowRelatedFAQs()
        {
            IsRelatedFAQVisible = true;
        }

        private void ShowConditionalFields()
        {
            // An exact, case-sensitive match on the topic name decides whether the payment fields
            // are shown.
            if (SelectedTopic.Name == "Payments")
            {
                IsConditionalFieldGridVisible = true;
            }
            else
            {
                IsConditionalFieldGridVisible = false;
            }
        }

        private void ShowMainForm()
        {
            IsFeedbackMessageGridVisible = true;
        }
        /// <summary>
        /// Calls notification API send feedback form method and navigated to ContactUsConfirmation page.
        /// </summary>
        /// <returns></returns>
        public async Task NavigateToContactUsConfirmPageAsync()
        {
            // The activity indicator is on for the whole submission and is cleared in the finally
            // block on every path.
            this.IsActivityInProgress = true;
            try {
                 // The email and message are captured before the network call so that the
                 // interaction record carries the values that were submitted.
                 var customerEmail = CurrentProfile?.EmailAddress;
                 var message = MessageText.Value;
                 if (await this.SubmitNotificationAsync())
                 {
                    AccountInteractionRecord accountInteractionRecord = new AccountInteractionRecord();

                    // A category name outside these five cases leaves InteractionType at its
                    // default value.
                    switch (SelectedCategory.Name)
                    {
                        case "Billing and Payments":
                            accountInteractionRecord.InteractionType = InteractionType.ContactUsFormWithBillingAndPaymentTopic;
                            break;
                        case "My Account":
                            accountInteractionRecord.InteractionType = InteractionType.ContactUsFormWithMyAccountTopic;
                            break;
                        case "Outages":
                            accountInteractionRecord.InteractionType = InteractionType.ContactUsFormWithOutagesTopic;
                            break;
                        case "Profile and Alerts":
                            accountInteractionRecord.InteractionType = InteractionType.ContactUsFormWithProfileAndAlertsTopic;
                            break;
                        case "Start or Stop Service":
                            accountInteractionRecord.InteractionType = InteractionType.ContactUsFormWithStartOrStopServiceTopic;
                            break;
                    }
                    accountInteractionRecord.Tokens = new Dictionary<string, string>
                    {
                        { "CustomerEmail", customerEmail },
                        { "Message", message },
                    };
                    // The interaction record is created only for signed-in users. If creating it
                    // fails, the error is logged and navigation to the confirmation page still
                    // happens.
                    if (this._authenticationService.IsAuthenticated)
                    {
                        try
                        {
                            await this.interactionRecord.CreateAsync(accountInteractionRecord);
                        }
                        catch (Exception recordException)
                        {
                            App.Telemetry.Error(recordException, this.GetType(), "NavigateToContactUsConfirmPageAsync");
                        }
                    }
                    // Passes the message text to the confirmation page as its navigation
                    // parameter.
                    await this.navigationService.NavigateToAsync("ContactUsConfirmPage", MessageText.Value);                    
                 }
                else
                {
                    await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                }
            }
            catch (Exception exception)
            {
                // Unexpected errors are only logged, and no alert is shown on this path.
                App.Telemetry.Error(exception, this.GetType(), "NavigateToContactUsConfirmPageAsync");
            }
            finally
            {
                this.IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// get the main items split into lines.
        /// </summary>
        /// <param name="bulletedContent"></param>
        public void SplitMultiLineSitecoreContentIntoIndividualLines(string bulletedContent)
        {
            try
            {
                // Splits on "\r\n" only and needs at least three pieces. For example,
                // "A\r\nB\r\nC\r\nD" fills the three texts with A, B and C and ignores D. Text
                // with two pieces, or text using bare "\n" breaks, leaves all three unchanged.
                string[] separatingStrings = { "\r\n" };

                string[] words = bulletedContent.Split(separatingStrings, StringSplitOptions.None);
                if (words != null && words.Length > 2)
                {
                    this.GasSmellBullettedContent = words[0];
                    this.PowerOutageBullettedContent = words[1];
                    this.AnyEmergencyBullettedContent = words[2];
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "SplitMultiLineSitecoreContentIntoIndividualLines");
            }
        }

        public void AddValidationRulesToEmail()
        {
            AddIsNullOrEmptyRule(this.Email, Constants.EmailRequiredMessage);
            AddRegexPatternMatchRule(this.email, Constants.EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        public void AddValidationRulesToPersonPhoneNumber()
        {
            AddIsNullOrEmptyRule(this.PersonPhoneNumber, Constants.PhoneNumberRequiredMessage);
            // The phone rule checks the value against PhoneNumberLength, and the required rule
            // added before it rejects an empty value.
            this.personPhoneNumber.Validations.Add(new PhoneNumberValidatonRule<string> { PhoneNumberLength = Constants.PhoneNumberLength, ValidationMessage = Constants.PhoneNumberValidationErrorMessage });
        }

        /// <summary>
        /// The rule helpers always append and never check for an existing rule. This is why every
        /// edit handler adds rules only while Validations.Count is zero.
        /// </summary>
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

        public void AddRangeValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage)
        {
            fieldTobeValidated.Validations.Add(new RangeValidationRule<T> { MinimumLength = minimumLength, MaxLength = maximumLength, ValidationMessage = validationMessage });
        }

        /// <summary>
        /// Handles the scenario when the account picker has been changed.
        /// </summary>
        /// <param name="value">Represents the contract account that has been selected by the user.</param>
        public void ContractAccountSelectionChanged(AccountInfo value)
        {
            if (this.IsContractAccountChangedInProgress)
            {
                return;
            }
            try
            {
                this.IsContractAccountChangedInProgress = true;
                if (value != null)
                {
                    this.IsActivityInProgress = true;
                    // This reset type makes ResetPage skip its clearing, so the account list stays
                    // in place while only the header fields are replaced.
                    this.ResetPage("AccountsSelectionChange");
                    this.appManager.SaveLastViewedAccountToLocalDB(value);
                    this.appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                    this.AccountNumber = value.AccountNumber.Trim();
                    this.Address = value.unFormattedAddress?.line_1?.Trim();
                    this.UnitNumber = value.UnitNumberDescription;
                    // Reads SelectedAccount rather than value, but the setter has already stored
                    // the new account, so the two are the same here.
                    this.ContactFormAccountNumber.Value = SelectedAccount.AccountNumber;                  
                    
                }
            }
            catch (Services.HttpRequestExceptionEx)
            {
                this.IsActivityInProgress = false;
                // The method is synchronous, so the alert is started without being awaited.
                this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.IsActivityInProgress = false;
                this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error).ConfigureAwait(false);
                App.Telemetry.Error(ex, this.GetType(), "ContractAccountSelectionChanged");
            }
            finally
            {
                // Clears the guard on every path. The activity indicator is turned off only when
                // an account was given, matching where it was turned on.
                this.IsContractAccountChangedInProgress = false;
                if (value != null)
                {
                    this.IsActivityInProgress = false;
                }
            }
        }
        private async Task CallPhoneNumberAsync(object obj)
        {
            var phone = (string)obj;
            await this._helper.OpenUrlAsync("tel://" + phone);
        }

        /// <summary>
        /// To update the state of submit button based on validity of all fields in the contact us page.
        /// </summary>
        public void UpdateStatusOfSubmitButton()
        {
            CanEnableSubmitButton = IsAllFieldsValid();
        }

        /// <summary>
        /// To check whether all fileds in the contact us page are valid.
        /// </summary>
        /// <returns></returns>
        public bool IsAllFieldsValid()
        {
            bool IsPhoneNumberAndPhoneTypeValid;

            if (IsNotSignedIn) {
                IsPhoneNumberAndPhoneTypeValid = (this.personPhoneNumber.IsValid == true && this.selectedPhoneType2.IsValid == true);
                return (this.MessageText.IsValid == true && this.email.IsValid == true && IsPhoneNumberAndPhoneTypeValid
                && this.zipCode.IsValid == true && this.firstName.IsValid == true && this.lastName.IsValid == true && this.address1.IsValid == true && this.city.IsValid == true && this.PersonName.IsValid == true && this.ContactFormAccountNumber.IsValid == true);
            }
            IsPhoneNumberAndPhoneTypeValid = (this.personPhoneNumber.IsValid == true && this.selectedPhoneType2.IsValid == true);
            return (this.MessageText.IsValid == true && this.email.IsValid == true && IsPhoneNumberAndPhoneTypeValid && this.PersonName.IsValid == true);
        }

        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                // Maps the connection state to one of two resource strings and compares the
                // result, which amounts to checking for no connection as long as the two strings
                // differ. When offline, only the alert is shown, and the finally block still marks
                // loading complete.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                }
                else
                {
                    // Marks the accounts load as not finished before turning on the indicator, so
                    // a profile load that finishes in the meantime cannot hide it early.
                    this.isAccountSelectorDataLoadingComplete = false;
                    this.IsActivityInProgress = true;
                    // An empty reset type clears the header fields, the balance and the account
                    // list before they are reloaded.
                    this.ResetPage(string.Empty);
                    try
                    {
                        // The full name is fetched from the service only when the stored setting
                        // is empty, and the result is saved back to the setting. A failure here is
                        // logged, and loading the accounts still goes on.
                        if (string.IsNullOrEmpty(Settings.UserFullName))
                        {
                            var customerNameResponse = await this._customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken);
                            this.AccountName = customerNameResponse?.FullName;
                            Settings.UserFullName = this.AccountName;
                        }
                        else
                        {
                            this.AccountName = Settings.UserFullName;
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, this.GetType(), "OnLoadInitializerAsync");
                    }

                    AccountsResponse accounts = await this.accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken);
                    // A null or empty account list skips everything below, which leaves the list
                    // that ResetPage already cleared.
                    if (accounts?.Accounts?.Count > 0)
                    {
                        if (accounts.Accounts.Count > 1)
                        {
                            this.IsAccountsPickerIconVisible = true;
                        }
                        else
                        {
                            this.IsAccountsPickerIconVisible = false;
                        }

                        // The existing collection is cleared and refilled in place, so bindings
                        // keep pointing at the same instance.
                        this.Accounts.Clear();
                        foreach (var item in accounts.Accounts)
                        {
                            this.Accounts.Add(item);
                        }

                        // Identify the last viewed account
                        AccountInfo lastViewedAccount = this.appManager.GetLastViewedAccountFromLocalDB();

                        // Verify that the last viewed account exists in the Accounts GetAcounts payload.
                        bool doesLastViewedAccountExist = false;
                        // Account numbers are compared after trimming, so a stored " 123 " matches
                        // a listed "123".
                        if (lastViewedAccount != null && this.accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                        {
                            doesLastViewedAccountExist = true;
                        }

                        // Set the primary contract account as the last viewed account
                        if (lastViewedAccount == null || !doesLastViewedAccountExist)
                        {
                            // When no last viewed account is stored, or the stored one is no
                            // longer listed, the first account is used and saved as the new last
                            // viewed account.
                            lastViewedAccount = this.Accounts.FirstOrDefault();
                            this.appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                        }

                        if (!useCache)
                        {
                            // useCache only decides whether the refresh flag is raised here. It is
                            // not passed to the account service.
                            this.IsUserRefreshing = true;
                        }

                        // Goes through the setter, so ContractAccountSelectionChanged runs only if
                        // this account differs from the current one.
                        this.SelectedAccount = lastViewedAccount;

                        MessagingCenter.Send(this, "AccountsChanged");
                    }
                }
            }
            catch (Services.HttpRequestExceptionEx ex)
            {
                // Shows the server's error message when there is one, and otherwise a generic
                // message.
                string errMsg = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await this.ShowAlertDialog(errMsg, AppResources.Error);
            }
            catch (Exception ex)
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), "OnLoadInitializerAsync");
            }
            finally
            {
                // Runs whatever happened above, so a failed load still lets the indicator be
                // hidden once the profile load has also finished.
                this.isAccountSelectorDataLoadingComplete = true;
                this.ShouldHideLoadingAnimation = true;
            }
        }

        public async Task GetProfileAsync(bool useCache = true)
        {
            try
            {
                this.isProfileLoadingComplete = false;
                this.IsActivityInProgress = true;
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                }
                else
                {
                    // The loaded profile is stored both as CurrentProfile and in the field read by
                    // OnPhoneType2Selected.
                    ProfileInfo profile = await _customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);

                    CurrentProfile = profile;
                    this.customerProfile = CurrentProfile;
                    // Each field is overwritten only when the profile has a non-empty value, so
                    // input the user typed stays in place for missing profile data. These
                    // assignments do not validate the fields or recompute the submit state.
                    if (!string.IsNullOrEmpty(CurrentProfile?.FirstName))
                    {
                        this.FirstName.Value = CurrentProfile?.FirstName;
                    }
                    if (!string.IsNullOrEmpty(CurrentProfile?.LastName))
                    {
                        this.LastName.Value = CurrentProfile?.LastName;

                    }
                    if (!string.IsNullOrEmpty(CurrentProfile?.MailingAddress?.Line1))
                    {
                        this.Address1.Value = CurrentProfile?.MailingAddress?.Line1;
                    }
                    if (!string.IsNullOrEmpty(CurrentProfile?.MailingAddress?.Line2))
                    {
                        this.Address2 = CurrentProfile?.MailingAddress?.Line2;
                    }
                    // Initials takes only the first character of the middle name. For example,
                    // "Marie" gives "M", and a missing middle name gives an empty string.
                    if (CurrentProfile?.MiddleName?.Length > 0)
                    {
                        this.Initials.Value = CurrentProfile?.MiddleName?.Substring(0, 1);
                    }
                    else
                    {
                        this.Initials.Value = "";
                    }
                    if (!string.IsNullOrEmpty(CurrentProfile?.MailingAddress?.City))
                    {
                        this.City.Value = CurrentProfile?.MailingAddress?.City;
                    }
                    // Zip codes longer than five characters are cut to their first five. For
                    // example, "12345-6789" becomes "12345", and shorter non-empty values are
                    // copied as they are.
                    if (CurrentProfile?.MailingAddress?.ZipOrPostalCode?.Length > 5)
                    {
                        this.ZipCode.Value = CurrentProfile?.MailingAddress?.ZipOrPostalCode?.Substring(0, 5);
                    }
                    else
                    if (!string.IsNullOrEmpty(CurrentProfile?.MailingAddress?.ZipOrPostalCode))
                    {
                        this.ZipCode.Value = CurrentProfile?.MailingAddress?.ZipOrPostalCode;
                    }
                    // Address1, City and ZipCode only had their Value changed, which does not
                    // raise the dependent display properties, so they are raised by hand here.
                    RaisePropertyChanged("CanDisplayNonEditableAddress1Field");
                    RaisePropertyChanged("CanDisplayNonEditableCityField");
                    RaisePropertyChanged("CanDisplayNonEditableZipCodeField");
                    if (!string.IsNullOrEmpty(CurrentProfile?.CustomerName))
                    {
                        this.PersonName.Value = CurrentProfile?.CustomerName;
                    }
                    if (!string.IsNullOrEmpty(CurrentProfile?.EmailAddress))
                    {
                        this.Email.Value = CurrentProfile?.EmailAddress;
                    }
                    
                    // After phone number data is received it needs to be formatted for display in the field.Will format at this level.
                    if (CurrentProfile.PhoneNumbers != null)
                    {
                        // Types are upper-cased and compared with the enum names, so "Cell"
                        // matches CELL. A cell number is preferred, then home, then work, and only
                        // the digits are kept.
                        var cellPhoneNumber = CurrentProfile.PhoneNumbers.Find(q => q.Type.ToUpper() == PhoneType.CELL.ToString());
                        if (cellPhoneNumber != null && !string.IsNullOrEmpty(cellPhoneNumber.Number))
                        {
                            this.PersonPhoneNumber.Value = RegexPatternChecker.GetDigitsFromString(cellPhoneNumber.Number);
                            this.SelectedPhoneType2.Value = AppResources.CellText;
                            // The phone type is validated at once so that it counts toward the
                            // submit check. The phone number field is not validated here.
                            this.SelectedPhoneType2.Validate();
                        }
                        else
                        {
                            var homePhoneNumber = CurrentProfile.PhoneNumbers.Find(q => q.Type.ToUpper() == PhoneType.HOME.ToString());

                            if (homePhoneNumber != null && !string.IsNullOrEmpty(homePhoneNumber.Number))
                            {
                                this.PersonPhoneNumber.Value = RegexPatternChecker.GetDigitsFromString(homePhoneNumber.Number);
                                this.SelectedPhoneType2.Value = AppResources.Home;
                                this.SelectedPhoneType2.Validate();
                            }
                            else
                            {
                                var workPhoneNumber = CurrentProfile.PhoneNumbers.Find(q => q.Type.ToUpper() == PhoneType.WORK.ToString());

                                if (workPhoneNumber != null && !string.IsNullOrEmpty(workPhoneNumber.Number))
                                {
                                    this.PersonPhoneNumber.Value = RegexPatternChecker.GetDigitsFromString(workPhoneNumber.Number);
                                    this.SelectedPhoneType2.Value = AppResources.Work;
                                    this.SelectedPhoneType2.Validate();
                                }
                            }
                        }
                    }
                }
            }
            catch (Services.HttpRequestExceptionEx ex)
            {
                string errMsg = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await this.ShowAlertDialog(errMsg, AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), "GetProfileAsync");
            }
            catch (Exception ex)
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), "GetProfileAsync");
            }
            finally
            {
                // Always marks the profile load complete and tries to hide the indicator, which
                // succeeds only if the accounts load has also finished.
                this.isProfileLoadingComplete = true;
                this.ShouldHideLoadingAnimation = true;
            }
        }

        public override async Task OnRefreshed()
        {
            this.IsUserRefreshing = true;
            try
            {
                // Calls the account load with useCache set to false. Errors it catches itself are
                // shown there, and only exceptions it lets through reach the catch below.
                await this.OnLoadInitializerAsync(false);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnRefreshed");
                await this.ShowAlertDialog("We had a problem fetching the data. Please try again.");
            }
            this.IsUserRefreshing = false;
        }

        public void ResetPage(string type)
        {
            try
            {
                // Any type other than "AccountsSelectionChange", after trimming, clears the header
                // fields and the account list. A null type throws on Trim, and the exception is
                // logged. Assigning an empty balance goes through the setter and leaves "$".
                if (!string.Equals(type.Trim(), "AccountsSelectionChange"))
                {
                    AccountName = string.Empty;
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    UnitNumber = string.Empty;
                    this.Accounts.Clear();
                    PaymentBalance = string.Empty;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ResetPage");
            }
        }
        #endregion Methods

        /// <summary>
        ///  this method call when account dropdown tapped to lunch the event.
        /// </summary>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                // The command parameter must be the Picker itself, and focusing it opens its list.
                // Any other object causes a cast exception, which is logged.
                Picker picker = (Picker)obj;
                picker.Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ExecuteTapAccountsDropDownIcon");
            }
        }
    }
}
