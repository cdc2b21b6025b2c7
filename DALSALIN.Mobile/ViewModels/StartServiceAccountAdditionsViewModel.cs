/*
 * Backs a start-service application step where the user enters authorized contacts, chooses
 * outage, account-service and promotional notification channels, picks paper or e-bill billing,
 * and adds meter access notes. Contact fields are validatable objects whose rules are attached
 * lazily, and every edit handler validates its field and then recomputes whether the add-contact
 * button is enabled. SetPreferenceContactValuesAsync loads the profile's phones and seeds the
 * notification toggles. OnDoneAsync packs the toggles into three preference sets and writes them,
 * with contacts and billing, to StartServiceManager.Instance before navigating or saving a draft.
 * IsApplicationResumed reads that state back, and isResetContentExecuting silences setter alerts
 * during ResetContents.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Enums;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Models.Sitecore;
    using DALSALIN.Mobile.Models.UserPreference;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations;
    using DALSALIN.Mobile.Validations.Common;
    using DALSALIN.Mobile.Validations.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// Represents the viewmodel for partial start service contact fields.
    /// </summary>
    public class StartServiceAccountAdditionsViewModel : ExtendedViewModelBase
    {
        #region private members

        /// <summary>
        /// Used for two things: fetching the profile in SetPreferenceContactValuesAsync, and
        /// handing to the drafts handler in SaveForLaterAsync.
        /// </summary>
        private readonly ICustomerService customerService;
        /// <summary>
        /// Tracks whether the added-contacts list is shown. It is set true whenever the list holds
        /// at least one contact after an add, a remove or a resume.
        /// </summary>
        private bool isAddedCustomerVisible;
        private string mobileNumber;
        /// <summary>
        /// Holds the list view height, derived as contact count times
        /// Constants.AddedContactsListViewHeight in CalculateListViewHeight.
        /// </summary>
        private double listViewHeight;
        private bool isMeterAccessVisible;
        private string placeholder;
        private string meterAccess;
        private string middleName;
        private bool canEnableAddContactButton;
        /// <summary>
        /// Becomes true as soon as MiddleName receives a non-empty value. It returns to false only
        /// through ResetContents or after a contact is added.
        /// </summary>
        private bool isMiddleNameFieldEdited;
        /// <summary>
        /// Backing fields for the notification toggles. OnDoneAsync copies them into the
        /// isSubscribed and doNotDisturb values of the preference entries it builds.
        /// </summary>
        private bool emailUnplannedOutage;
        /// <summary>
        /// Besides the property setter, IsApplicationResumed also writes this field directly
        /// through Set, which skips the missing-mobile alert in the setter.
        /// </summary>
        private bool sMSUnplannedOutage;
        private bool callMeUnplannedOutage;
        private bool dNDUnplannedOutage;
        private bool sMSAccountService;
        private bool dNDAccountService;
        private bool emailPromotionUpdates;
        /// <summary>
        /// The two billing flags are kept so that at least one is true and, when paper is switched
        /// on, e-bill is turned off (see CheckStatusOfBillingPreference).
        /// </summary>
        private bool isPaperBillingSelected;
        private bool isEbillingSelected;
        /// <summary>
        /// When true, turning on e-billing does not raise the terms popup. IsApplicationResumed
        /// sets it from the stored e-bill choice, so a saved e-bill selection counts as already
        /// accepted.
        /// </summary>
        private bool IsAcceptedEbillingTermsAndConditions;
        /// <summary>
        /// These contact values are filled by SetPreferenceContactValuesAsync. The phone ones hold
        /// digits only, and they are used as the contactValue entries in OnDoneAsync.
        /// </summary>
        private string setPreferenceEmail;
        private string setPreferenceMobileNumber;
        private string setPreferenceHomeNumber;
        /// <summary>
        /// The phone number picked for outage call-me notifications. Its Number becomes the CALLME
        /// contactValue in OnDoneAsync.
        /// </summary>
        private LegacyPhoneNumberInfo selectedUnplannedOutageNumber;
        private string unplannedOutagePhoneTypePickerTitle;
        /// <summary>
        /// Holds "none", "mobile", "home" or "work" as chosen by SetContactType. It is sent as the
        /// CALLME contactType.
        /// </summary>
        private string selectedUnplannedOutageContactType;
        /// <summary>
        /// Copied as-is into the termsAcceptedDate of the account-service SMS preference in
        /// OnDoneAsync.
        /// </summary>
        private string accountsServiceSMSTermsAcceptedDate;
        private string setPreferenceWorkNumber;
        /// <summary>
        /// Popup state shared by the SMS and e-bill terms prompts. The setters fill the title,
        /// message and button texts before they make the popup visible.
        /// </summary>
        private bool isTermsAndConditionPopUpVisible = false;
        private string termsAndConditionsTitle;
        private string termsAndConditionsMessage;
        private string termsAndConditionsNegativeButtonTitle;
        private string termsAndConditionsPostiveButtonTitle;
        /// <summary>
        /// Set true for the duration of ResetContents. While it is true, the SMS setters skip their
        /// missing-number alert and the SMS terms popup.
        /// </summary>
        private bool isResetContentExecuting = false;
        private PartialStartServiceApplicationItem sitecoreContent;
        /// <summary>
        /// Records which terms prompt was raised last: StartServiceTextSMS from SMSAccountService,
        /// or StartServiceEbill from IsEbillingSelected.
        /// </summary>
        private TermsAndConditionsType currentTermsAndConditionsType;

        /// <summary>
        /// OnDoneAsync hands this collection by reference to StartServiceManager.Instance, and
        /// IsApplicationResumed can replace it with the stored one. Afterwards both places hold the
        /// same instance.
        /// </summary>
        private ObservableCollection<AuthorizedContactRequest> addedContactCustomerList = new ObservableCollection<AuthorizedContactRequest>();
        /// <summary>
        /// Starts as an empty profile. It is replaced by the fetched profile or by the one stored
        /// on StartServiceManager, and it is written back to StartServiceManager in OnDoneAsync.
        /// </summary>
        private ProfileInfo CurrentProfile = new ProfileInfo();
        /// <summary>
        /// The contact fields start with no validation rules. Each edit handler attaches rules on
        /// the first non-empty edit, while ResetContents and the add-contact path attach them
        /// straight away.
        /// </summary>
        private ValidatableObject<string> firstName = new ValidatableObject<string>();
        private ValidatableObject<string> lastName = new ValidatableObject<string>();
        private ValidatableObject<string> email = new ValidatableObject<string>();
        private ValidatableObject<string> confirmEmail = new ValidatableObject<string>();
        private ValidatableObject<string> selectedPhoneType = new ValidatableObject<string>();
        private ValidatableObject<string> phoneNumber = new ValidatableObject<string>();
        private ValidatableObject<string> phoneNumberExtension = new ValidatableObject<string>();
        private ValidatableObject<string> selectedRelationship = new ValidatableObject<string>();
        /// <summary>
        /// Its order matters, because GetPhoneType maps index 0, 1 and 2 to HOME, CELL and WORK.
        /// </summary>
        private List<string> phoneTypesList = new List<string>();
        /// <summary>
        /// Relationship holds the labels the user picks from, and RelationshipValue holds the
        /// values sent for them. The two lists are matched by index in
        /// ExecuteTapAddCustomerContact.
        /// </summary>
        private List<string> relationship = new List<string>();
        private List<string> relationshipValue = new List<string>();
        /// <summary>
        /// The phone numbers offered for the outage call-me picker. It is rebuilt from the merged
        /// profile and residential phones.
        /// </summary>
        private ObservableCollection<LegacyPhoneNumberInfo> unplannedOutageCallMeNumbers = new ObservableCollection<LegacyPhoneNumberInfo>();
        /// <summary>
        /// Rebuilt from scratch on every OnDoneAsync, so it holds the UOUTAGE, ACCTSERV and PROMO
        /// sets in that order.
        /// </summary>
        private List<NotificationPreferenceSet> notificationPreference = new List<NotificationPreferenceSet>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StartServiceAccountAdditionsViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="customerService">The customerService.</param>
        public StartServiceAccountAdditionsViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, ICustomerService customerService)
            : base(navigationService, dialogService)
        {
            // The commands below wrap async methods in async lambdas, so exceptions are not
            // returned to the caller. The called methods catch and log their own errors instead.
            this.customerService = customerService;
            this.TapAddCustomerContact = new RelayCommand(() => this.ExecuteTapAddCustomerContact());
            // Both buttons go through OnDoneAsync. Only the flag passed differs, and it decides
            // between navigating to the summary and saving a draft.
            this.NextBtnTapped = new RelayCommand(async () => await this.ExecuteNextBtnTappedAsync());
            this.SaveForLaterCommand = new RelayCommand(async () => await this.ExecuteSaveForLaterAsync());

            //// Setting commands for field validations.
            this.ValidateFirstNameChangedEditingCommand = new RelayCommand(() => this.OnFirstNameEditCompleted());
            // Each validation command runs its field's handler. Each handler attaches rules if
            // needed, validates, and then updates CanEnableAddContactButton.
            this.ValidateLastNameChangedEditingCommand = new RelayCommand(() => this.OnLastNameEditCompleted());
            this.ValidateEmailEditingCommand = new RelayCommand(() => this.OnEmailEditing());
            this.ValidateEmailEditingCompletedCommand = new RelayCommand(() => this.OnEmailEditCompleted());
            this.ValidateConfirmEmailCommand = new RelayCommand(() => this.OnConfirmEmailEditing());
            this.ValidatePhoneTypeCommand = new RelayCommand(() => this.OnPhoneTypeSelected());
            this.ValidateRelationshipCommand = new RelayCommand(() => this.OnRelationshipSelected());
            this.ValidatePhoneNumberCommand = new RelayCommand(() => this.OnPhoneNumberEditing());
            this.ValidatePhoneNumberExtensionCommand = new RelayCommand(() => this.OnPhoneNumberExtensionEditing());

            // Enter Custoemr contact Additions
            this.TapAddedContact = new RelayCommand<object>((object obj) => this.OnTapAddedContact(obj));
            // The phone type list must keep the home, cell, work order that GetPhoneType relies
            // on.
            this.PhoneTypesList = StaticContentLoader.LoadPhoneNumberTypes();
            // Relationship and RelationshipValue are loaded separately, but
            // ExecuteTapAddCustomerContact indexes one by the other, so they must line up item by
            // item.
            this.Relationship = StaticContentLoader.LoadRelationship();
            this.RelationshipValue = StaticContentLoader.RelationshipValue();
            // "none" is the same value SetContactType uses when no call-me number is chosen.
            this.SelectedUnplannedOutageContactType = "none";
            // The null-conditional leaves SitecoreContent null when no app content has been
            // loaded.
            this.SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
        }

        #endregion

        /// <summary>
        /// Gets or sets PartialStartServiceApplicationItem which holds sitecore content of
        /// Start Service Account creation, like labels, button titiles, help-text, error message etc.
        /// </summary>
        public PartialStartServiceApplicationItem SitecoreContent
        {
            get 
            {
                return this.sitecoreContent;
            }

            set 
            {
                // Set raises a property-changed notification only when the reference actually
                // changes.
                this.Set<PartialStartServiceApplicationItem>(ref this.sitecoreContent, value);
            }
        }  

        /// <summary>
        /// Gets or sets AddedContactCustomerList
        /// </summary>
        public ObservableCollection<AuthorizedContactRequest> AddedContactCustomerList
        {
            get 
            {
                return this.addedContactCustomerList; 
            }
            
            set 
            {
                // Assigning a new collection notifies the binding of the swap. Adding and removing
                // items notify through the ObservableCollection itself.
                this.Set<ObservableCollection<AuthorizedContactRequest>>(ref this.addedContactCustomerList, value);
            }
        }

        /// <summary>
        /// Gets or sets to check Adding a new field is Visible
        /// </summary>
        public bool IsAddedCustomerVisible
        {
            get 
            {
                return this.isAddedCustomerVisible; 
            }
            
            set 
            {
                // The view uses this flag to show or hide the added-contacts list. The code keeps
                // it equal to "list is non-empty" after each change it makes.
                this.Set<bool>(ref this.isAddedCustomerVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets Mobile Number
        /// </summary>
        public string MobileNumber
        {
            get 
            {
                return this.mobileNumber; 
            }
            
            set 
            {
                this.Set<string>(ref this.mobileNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets ListViewHeight
        /// </summary>
        public double ListViewHeight
        {
            get 
            {
                return this.listViewHeight; 
            }
            
            set 
            {
                // Recomputed by CalculateListViewHeight after contacts are added, removed or
                // restored.
                this.Set<double>(ref this.listViewHeight, value);
            }
        }

        /// <summary>
        /// Gets or sets IsMeterAccessVisible
        /// </summary>
        public bool IsMeterAccessVisible
        {
            get 
            {
                return this.isMeterAccessVisible;
            }

            set 
            {
                // Set from StartServiceManager by CheckIsElectricReconnectMeterAccess, and forced
                // to true by ResetContents.
                this.Set<bool>(ref this.isMeterAccessVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets Middle Name
        /// </summary>
        public string MiddleName
        {
            get 
            {
                return this.middleName;
            }
             
            set
            {
                // The edited flag is only ever raised here, never lowered. Clearing the middle
                // name again leaves IsMiddleNameFieldEdited true.
                this.Set<string>(ref this.middleName, value);
                if (!string.IsNullOrEmpty(this.middleName))
                {
                    this.IsMiddleNameFieldEdited = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets Placeholder
        /// </summary>
        public string Placeholder
        {
            get 
            {
                return this.placeholder;
            }
           
            set
            {
                this.Set<string>(ref this.placeholder, value);
            }
        }

        /// <summary>
        /// Gets or sets MeterAccess
        /// </summary>
        public string MeterAccess
        {
            get 
            {
                return this.meterAccess;
            }
             
            set
            {
                // OnDoneAsync treats the text "Enter Your Message" as empty before storing this
                // value.
                this.Set<string>(ref this.meterAccess, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of FirstName.
        /// </summary>
        public ValidatableObject<string> FirstName
        {
            get
            {
                return this.firstName;
            }

            set
            {
                // Replacing the whole object, rather than clearing its value, drops every rule
                // attached to it. That is why each reset path calls the matching
                // AddValidationRules method right after.
                this.Set<ValidatableObject<string>>(ref this.firstName, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of LastName.
        /// </summary>
        public ValidatableObject<string> LastName
        {
            get
            {
                return this.lastName;
            }

            set
            {
                this.Set<ValidatableObject<string>>(ref this.lastName, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of Email.
        /// </summary>
        public ValidatableObject<string> Email
        {
            get
            {
                return this.email;
            }

            set
            {
                this.Set<ValidatableObject<string>>(ref this.email, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of ConfirmEmail.
        /// </summary>
        public ValidatableObject<string> ConfirmEmail
        {
            get
            {
                return this.confirmEmail;
            }

            set
            {
                this.Set<ValidatableObject<string>>(ref this.confirmEmail, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of PhoneTypesList.
        /// </summary>
        public List<string> PhoneTypesList
        {
            get
            {
                return this.phoneTypesList;
            }

            set
            {
                // Replacing the list notifies the picker binding. The index-based mapping in
                // GetPhoneType still assumes the same order.
                this.Set<List<string>>(ref this.phoneTypesList, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of Relationship List.
        /// </summary>
        public List<string> Relationship
        {
            get
            {
                return this.relationship;
            }

            set
            {
                this.Set<List<string>>(ref this.relationship, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of Relationship Value List.
        /// </summary>
        public List<string> RelationshipValue
        {
            get
            {
                return this.relationshipValue;
            }

            set
            {
                // Must stay the same length and order as Relationship, or a contact gets the wrong
                // relationshipcategory or throws on lookup.
                this.Set<List<string>>(ref this.relationshipValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SelectedPhoneType.
        /// </summary>
        public ValidatableObject<string> SelectedPhoneType
        {
            get
            {
                return this.selectedPhoneType;
            }

            set
            {
                this.Set<ValidatableObject<string>>(ref this.selectedPhoneType, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SelectedRelationship
        /// </summary>
        public ValidatableObject<string> SelectedRelationship
        {
            get
            {
                return this.selectedRelationship;
            }

            set
            {
                this.Set<ValidatableObject<string>>(ref this.selectedRelationship, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of PhoneNumber.
        /// </summary>
        public ValidatableObject<string> PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            set
            {
                this.Set<ValidatableObject<string>>(ref this.phoneNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of PhoneNumberExtension.
        /// </summary>
        public ValidatableObject<string> PhoneNumberExtension
        {
            get
            {
                return this.phoneNumberExtension;
            }

            set
            {
                // The extension is optional. OnPhoneNumberEditing fills it with an empty string so
                // it can still be validated and counted by IsAllFieldsValid.
                this.Set<ValidatableObject<string>>(ref this.phoneNumberExtension, value);
            }
        }

        /// <summary>
        /// Gets or sets IsMiddleNameFieldEdited
        /// </summary>
        public bool IsMiddleNameFieldEdited
        {
            get
            {
                return this.isMiddleNameFieldEdited;
            }

            set
            {
                this.Set<bool>(ref this.isMiddleNameFieldEdited, value);
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the add contact button is enabled.
        /// </summary>
        public bool CanEnableAddContactButton
        {
            get 
            {
                return this.canEnableAddContactButton;
            }

            set 
            {
                // Only UpdateStatusOfAddContactButton and the add-contact path write this flag.
                this.Set<bool>(ref this.canEnableAddContactButton, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether EmailUnplannedOutage
        /// </summary>
        public bool EmailUnplannedOutage
        {
            get 
            {
                return this.emailUnplannedOutage;
            }

            set 
            {
                this.Set<bool>(ref this.emailUnplannedOutage, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SMSUnplannedOutage
        /// </summary>
        public bool SMSUnplannedOutage
        {
            get 
            {
                return this.sMSUnplannedOutage;
            }

            set 
            {
                // Set returns false when the value is unchanged, so re-assigning the same value
                // raises no alert. The reset flag suppresses the alert while ResetContents is
                // running.
                if (this.Set<bool>(ref this.sMSUnplannedOutage, value) && !this.isResetContentExecuting)
                {
                    // Turning SMS outage alerts on without a mobile number shows an alert. Its
                    // callback turns the toggle back off.
                    if (value && string.IsNullOrEmpty(this.SetPreferenceMobileNumber))
                    {
                        // A setter cannot await, so the dialog task is started and not awaited.
                        // The callback re-enters this setter with false, and that fails the value
                        // check, so there is no loop.
                        this.ShowAlertDialog(AppResources.MissingNumberDescp, AppResources.MissingNumberText, AppResources.OKParameter, () =>
                         {
                             this.SMSUnplannedOutage = false;
                         }).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether CallMeUnplannedOutage
        /// </summary>
        public bool CallMeUnplannedOutage
        {
            get 
            {
                return this.callMeUnplannedOutage;
            }

            set 
            {
                this.Set<bool>(ref this.callMeUnplannedOutage, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether DNDUnplannedOutage
        /// </summary>
        public bool DNDUnplannedOutage
        {
            get 
            {
                return this.dNDUnplannedOutage;
            }

            set 
            {
                this.Set<bool>(ref this.dNDUnplannedOutage, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SMSAccountService
        /// </summary>
        public bool SMSAccountService
        {
            get 
            {
                return this.sMSAccountService;
            }

            set 
            {
                // Only a real change outside a reset can raise the missing-number alert or the SMS
                // terms popup.
                if (this.Set<bool>(ref this.sMSAccountService, value) && !this.isResetContentExecuting)
                {
                    if (value)
                    {
                        if (string.IsNullOrEmpty(this.SetPreferenceMobileNumber))
                        {
                            // Same revert pattern as SMSUnplannedOutage: the callback sets false,
                            // which re-enters the setter but does nothing more.
                            this.ShowAlertDialog(AppResources.MissingNumberDescp, AppResources.MissingNumberText, AppResources.OKParameter, () =>
                            {
                                this.SMSAccountService = false;
                            }).ConfigureAwait(false);
                            // Returning here stops the terms popup from opening when there is no
                            // mobile number to text.
                            return;
                        }

                        // The prompt type and texts are assigned before the popup is made visible,
                        // so it opens showing the SMS terms rather than whatever prompt was shown
                        // last.
                        this.CurrentTermsAndConditionsType = TermsAndConditionsType.StartServiceTextSMS;
                        this.TermsAndConditionsTitle = AppResources.TermsAndConditionsTitle;
                        this.TermsAndConditionsMessage = AppResources.SMSTermsandConditionMessage;
                        this.TermsAndConditionsPostiveButtonTitle = AppResources.TermsAndConditionsPopupPostiveButtonTitle;
                        this.TermsAndConditionsNegativeButtonTitle = AppResources.TermsAndConditionsPopupNegativeButtonTitle;
                        this.IsTermsAndConditionPopUpVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether DNDAccountService
        /// </summary>
        public bool DNDAccountService
        {
            get 
            {
                return this.dNDAccountService;
            }
            
            set 
            {
                this.Set<bool>(ref this.dNDAccountService, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether EmailPromotionUpdates
        /// </summary>
        public bool EmailPromotionUpdates
        {
            get 
            {
                return this.emailPromotionUpdates;
            }

            set 
            {
                this.Set<bool>(ref this.emailPromotionUpdates, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsPaperBillingSelected
        /// </summary>
        public bool IsPaperBillingSelected
        {
            get 
            {
                return this.isPaperBillingSelected;
            }

            set
            {
                // This setter calls CheckStatusOfBillingPreference even when the value is
                // unchanged. For example, assigning true while e-bill is on still clears e-bill.
                this.Set<bool>(ref this.isPaperBillingSelected, value);
                this.CheckStatusOfBillingPreference("IsPaperBillingSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsEbillingSelected
        /// </summary>
        public bool IsEbillingSelected
        {
            get 
            {
                return this.isEbillingSelected;
            }

            set 
            {
                // Only a real change proceeds. Turning e-bill on fills the e-bill terms texts,
                // while turning it off runs the billing check.
                if (this.Set<bool>(ref this.isEbillingSelected, value))
                {
                    if (value)
                    {
                        this.CurrentTermsAndConditionsType = TermsAndConditionsType.StartServiceEbill;
                        this.TermsAndConditionsTitle = AppResources.StartServiceEBillTermsandConditionsTitle;
                        this.TermsAndConditionsMessage = AppResources.StartServiceEBillTermsandConditionsMessage;
                        this.TermsAndConditionsPostiveButtonTitle = AppResources.EnrollEbillTermsandConditionsPostiveButtonTitle;
                        this.TermsAndConditionsNegativeButtonTitle = AppResources.EnrollEBillTermsandConditionsNegativeButtonTitle;
                        // The popup opens only if the e-bill terms were not accepted before.
                        // Turning e-bill on does not clear paper billing here.
                        this.IsTermsAndConditionPopUpVisible = !this.IsAcceptedEbillingTermsAndConditions;
                    }
                    else
                    {
                        // Example: e-bill is switched off while paper is also off. The check then
                        // sees neither selected and turns paper back on.
                        this.CheckStatusOfBillingPreference("IsEbillingSelected");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of SetPreferenceEmail.
        /// </summary>
        public string SetPreferenceEmail
        {
            get
            {
                return this.setPreferenceEmail;
            }

            set
            {
                this.Set<string>(ref this.setPreferenceEmail, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SetPreferenceMobileNumber.
        /// </summary>
        public string SetPreferenceMobileNumber
        {
            get
            {
                return this.setPreferenceMobileNumber;
            }

            set
            {
                // A non-empty value here is what lets the SMS toggles be switched on without the
                // missing-number alert.
                this.Set<string>(ref this.setPreferenceMobileNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SetPreferenceHomeNumber.
        /// </summary>
        public string SetPreferenceHomeNumber
        {
            get
            {
                return this.setPreferenceHomeNumber;
            }

            set
            {
                this.Set<string>(ref this.setPreferenceHomeNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SetPreferenceWorkNumber.
        /// </summary>
        public string SetPreferenceWorkNumber
        {
            get
            {
                return this.setPreferenceWorkNumber;
            }

            set
            {
                this.Set<string>(ref this.setPreferenceWorkNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SelectedUnplannedOutageNumber.
        /// </summary>
        public LegacyPhoneNumberInfo SelectedUnplannedOutageNumber
        {
            get
            {
                return this.selectedUnplannedOutageNumber;
            }

            set
            {
                // A null value, as assigned by ResetContents, updates only the backing field. In
                // that case the picker title and contact type keep their previous values.
                if (this.Set<LegacyPhoneNumberInfo>(ref this.selectedUnplannedOutageNumber, value) && value != null)
                {
                    // The picker shows the raw Number of the chosen entry as its title.
                    this.UnplannedOutagePhoneTypePickerTitle = this.SelectedUnplannedOutageNumber.Number; 
                    // SetContactType compares this number by exact string equality with the
                    // digit-only preference numbers. A Number stored with punctuation matches none
                    // of them and keeps the previous contact type.
                    this.SetContactType(value?.Number);
                }
            }
        }

        /// <summary>
        /// Gets or sets value of Unplanned Outage Phone Type Picker.
        /// </summary>
        public string UnplannedOutagePhoneTypePickerTitle
        {
            get 
            {                
                return this.unplannedOutagePhoneTypePickerTitle;
            }

            set 
            {
                this.Set<string>(ref this.unplannedOutagePhoneTypePickerTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of SelectedUnplannedOutageContactType.
        /// </summary>
        public string SelectedUnplannedOutageContactType
        {
            get 
            {
                return this.selectedUnplannedOutageContactType; 
            }
            
            set 
            {
                // Initialised to "none" in the constructor and in ResetContents. It changes
                // afterwards only through SetContactType.
                this.Set<string>(ref this.selectedUnplannedOutageContactType, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of UnplannedOutageCallMeNumbers.
        /// </summary>
        public ObservableCollection<LegacyPhoneNumberInfo> UnplannedOutageCallMeNumbers
        {
            get 
            {
                return this.unplannedOutageCallMeNumbers;
            }

            set 
            {
                // SetPreferenceContactValuesAsync replaces this with a new collection built from
                // the merged phone list. ResetContents clears it in place.
                this.Set<ObservableCollection<LegacyPhoneNumberInfo>>(ref this.unplannedOutageCallMeNumbers, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of AccountsServiceSMSTermsAcceptedDate.
        /// </summary>
        public string AccountsServiceSMSTermsAcceptedDate
        {
            get 
            {
                return this.accountsServiceSMSTermsAcceptedDate; 
            }

            set 
            {
                // No validation or formatting is applied. The string is passed through unchanged
                // to the ACCTSERV SMS preference.
                this.Set<string>(ref this.accountsServiceSMSTermsAcceptedDate, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of IsTermsAndConditionPopUpVisible.
        /// </summary>
        public bool IsTermsAndConditionPopUpVisible
        {
            get
            {
                return this.isTermsAndConditionPopUpVisible;
            }

            set
            {
                // Set true by the SMS and e-bill setters, and false by ResetContents.
                this.Set<bool>(ref this.isTermsAndConditionPopUpVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of TermsAndConditionsTitle.
        /// </summary>
        public string TermsAndConditionsTitle
        {
            get
            {
                return this.termsAndConditionsTitle;
            }

            set
            {
                this.Set<string>(ref this.termsAndConditionsTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of TermsAndConditionsMessage.
        /// </summary>
        public string TermsAndConditionsMessage
        {
            get
            {
                return this.termsAndConditionsMessage;
            }

            set
            {
                this.Set<string>(ref this.termsAndConditionsMessage, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of TermsAndConditionsPostiveButtonTitle.
        /// </summary>
        public string TermsAndConditionsPostiveButtonTitle
        {
            get
            {
                return this.termsAndConditionsPostiveButtonTitle;
            }

            set
            {
                this.Set<string>(ref this.termsAndConditionsPostiveButtonTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of TermsAndConditionsNegativeButtonTitle.
        /// </summary>
        public string TermsAndConditionsNegativeButtonTitle
        {
            get
            {
                return this.termsAndConditionsNegativeButtonTitle;
            }

            set
            {
                this.Set<string>(ref this.termsAndConditionsNegativeButtonTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of CurrentTermsAndConditionsType.
        /// </summary>
        public TermsAndConditionsType CurrentTermsAndConditionsType
        {
            get
            {
                return this.currentTermsAndConditionsType;
            }

            set
            {
                // Tells which of the two prompts the current popup texts belong to.
                this.Set<TermsAndConditionsType>(ref this.currentTermsAndConditionsType, value);
            }
        }


        #region RelayCommands
        /// <summary>
        /// Gets or sets Capture Customer Contact
        /// </summary>
        public RelayCommand TapAddCustomerContact { get; set; }

        /// <summary>
        /// Gets or sets NextBtnTappedCommand
        /// </summary>
        public RelayCommand NextBtnTapped { get; set; }

        /// <summary>
        /// Gets or sets SaveForLater API for start service
        /// </summary>
        public RelayCommand SaveForLaterCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidateFirstNameChangedEditingCommand.
        /// </summary>
        public RelayCommand ValidateFirstNameChangedEditingCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidateLastNameChangedEditingCommand.
        /// </summary>
        public RelayCommand ValidateLastNameChangedEditingCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidateEmailEditingCommand.
        /// </summary>
        public RelayCommand ValidateEmailEditingCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidateEmailEditingCompletedCommand.
        /// </summary>
        public RelayCommand ValidateEmailEditingCompletedCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidateConfirmEmailCommand.
        /// </summary>
        public RelayCommand ValidateConfirmEmailCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidatePhoneTypeCommand.
        /// </summary>
        public RelayCommand ValidatePhoneTypeCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidateRelationshipCommand.
        /// </summary>
        public RelayCommand ValidateRelationshipCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidatePhoneNumberCommand.
        /// </summary>
        public RelayCommand ValidatePhoneNumberCommand { get; set; }

        /// <summary>
        /// Gets or sets the value of the ValidatePhoneNumberExtensionCommand.
        /// </summary>
        public RelayCommand ValidatePhoneNumberExtensionCommand { get; set; }

        /// <summary>
        /// Gets or sets Tap Added Contact
        /// </summary>
        public RelayCommand<object> TapAddedContact { get; set; }

        #endregion
        #region All Functions Region
        #region Validation Methods

        /// <summary>
        /// Performs the Actions when First Name is Edited.
        /// </summary>
        public void OnFirstNameEditCompleted()
        {
            // The required rule is attached the first time the value is exactly one character
            // long. The check prevents a second copy on later one-character states. Example:
            // typing "A" adds the rule, and deleting it afterwards fails validation with "First
            // Name is required".
            if (this.FirstName.Value?.Length == 1 && !this.IsFirstNameLengthValidationRuleAdded())
            {
                this.AddValidationRulesToFirstName();
            }

            // Validation runs on every edit completion. Running the button update afterwards lets
            // it see this field's new IsValid.
            this.FirstName.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Add Validation rules for First Name
        /// </summary>
        public void AddValidationRulesToFirstName()
        {
            // Despite the method names that mention length, only a required (non-empty) rule is
            // attached.
            this.AddIsNullOrEmptyRule(this.FirstName, "First Name is required");
        }

        /// <summary>
        /// Is First Name Length Validation Rule Added.
        /// </summary>
        /// <returns>Returns true or false based on the First Name Length Validaton Rule Added Status.</returns>
        public bool IsFirstNameLengthValidationRuleAdded()
        {
            // The lookup matches the exact IsNotNullOrEmptyRule<string> type with GetType. ToList
            // gives Find a list to search.
            return this.FirstName.Validations.ToList().Find(q => q.GetType() == typeof(IsNotNullOrEmptyRule<string>)) != null;
        }

        /// <summary>
        /// Performs the Actions when Last Name is Edited.
        /// </summary>
        public void OnLastNameEditCompleted()
        {
            // Mirrors the first-name path: the required rule is attached at the first
            // one-character value and is never duplicated.
            if (this.LastName.Value?.Length == 1 && !this.IsLastNameLengthValidationRuleAdded())
            {
                this.AddValidationRulesToLastName();
            }

            // Validation updates LastName.IsValid, which IsAllFieldsValid reads when the button
            // state is recomputed next.
            this.LastName.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Add Validation rules for Last Name
        /// </summary>
        public void AddValidationRulesToLastName()
        {
            this.AddIsNullOrEmptyRule(this.LastName, "Last Name is required");
        }

        /// <summary>
        /// Is Last Name Length Validation Rule Added.
        /// </summary>
        /// <returns>Returns true or false based on the Last Name Length Validaton Rule Added Status.</returns>
        public bool IsLastNameLengthValidationRuleAdded()
        {
            // Same exact-type check as for the first name, applied to LastName's rules.
            return this.LastName.Validations.ToList().Find(q => q.GetType() == typeof(IsNotNullOrEmptyRule<string>)) != null;
        }

        /// <summary>
        /// Add Validation rules for Email
        /// </summary>
        public void AddValidationRulesToEmail()
        {
            // Two rules are attached: required, then pattern. Both must pass for Email to count as
            // valid.
            this.AddIsNullOrEmptyRule(this.Email, Constants.EmailRequiredMessage);
            this.AddRegexPatternMatchRule(this.Email, Constants.EmailValidationErrorMessage, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        /// <summary>
        /// Add Validation rules for Confirm Email
        /// </summary>
        public void AddValidationRuleToConfirmEmail()
        {
            this.AddIsNullOrEmptyRule(this.ConfirmEmail, Constants.EmailRequiredMessage);
            // The reference value is taken from Email at the moment the rule is created.
            // OnEmailEditCompleted refreshes it when the email changes later.
            this.confirmEmail.Validations.Add(new ConfirmEmailValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmEmailValidationErrorMessage,
                ReferenceFieldValue = this.Email.Value
            });
        }

        /// <summary>
        /// Performs the Actions when Email is edited.
        /// </summary>
        public void OnEmailEditing()
        {
            // A null value means the field was never typed into, so no rules are attached and
            // nothing is validated.
            if (this.email.Value == null)
            {
                return;
            };

            // Rules are attached on the first non-empty edit. After a reset the field already has
            // rules, so this branch is skipped.
            if (!string.IsNullOrEmpty(this.Email.Value) && this.Email.Validations.Count == 0)
            {
                this.AddValidationRulesToEmail();
            }

            // The trimmed text is written back before validating, so leading and trailing spaces
            // are removed from the field itself, not only during the check.
            this.email.Value = this.email.Value.Trim();
            this.email.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Performs the Actions when Email edit is completed.
        /// </summary>
        public void OnEmailEditCompleted()
        {
            // The confirm field is rechecked only once the email is valid, so a half-typed email
            // does not flag the confirm field.
            if (this.email.IsValid == true)
            {
                // The matching rule is found by exact type. If the user has not typed a confirm
                // email yet, there is no rule and only Validate runs.
                var confirmRule = this.confirmEmail.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmEmailValidationRule<string>)) as ConfirmEmailValidationRule<string>;
                if (confirmRule != null)
                {
                    confirmRule.ReferenceFieldValue = this.email.Value;
                }
                this.confirmEmail.Validate();
            }

            // The button is refreshed even when the email is invalid, so it turns off as soon as
            // the email stops validating.
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Performs the Actions when Confirm Email is edited.
        /// </summary>
        public void OnConfirmEmailEditing()
        {
            // Same lazy pattern as Email. Note that the confirm rule picks up whatever Email holds
            // when it is first attached.
            if (this.confirmEmail.Value == null)
            {
                return;
            };

            if (!string.IsNullOrEmpty(this.ConfirmEmail.Value) && this.ConfirmEmail.Validations.Count == 0)
            {
                this.AddValidationRuleToConfirmEmail();
            }


            // Runs the required rule and the match rule against the current reference email.
            this.confirmEmail.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Performs the Actions when Phone type is Selected.
        /// </summary>
        public void OnPhoneTypeSelected()
        {
            // This checks the object, not its value, so an unselected picker with a null Value
            // still reaches Validate.
            if (this.SelectedPhoneType == null)
            {
                return;
            };

            // The required rule is attached only once a non-empty selection exists and the field
            // has no rules yet.
            if (!string.IsNullOrEmpty(this.SelectedPhoneType.Value) && this.SelectedPhoneType.Validations.Count == 0)
            {
                this.AddValidationRulesToPhoneType();
            }

            this.SelectedPhoneType.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Add Validation rules for Phone Type
        /// </summary>
        public void AddValidationRulesToPhoneType()
        {
            this.AddIsNullOrEmptyRule(this.SelectedPhoneType, Constants.PhoneTypeRequiredMessage);
        }

        /// <summary>
        /// Performs the Actions when Relationship is Selected.
        /// </summary>
        public void OnRelationshipSelected()
        {
            // Same pattern as the phone type: the object is guarded and the selection is validated
            // on every change.
            if (this.SelectedRelationship == null)
            {
                return;
            }
            
            if (!string.IsNullOrEmpty(this.SelectedRelationship.Value) && this.SelectedRelationship.Validations.Count == 0)
            {
                this.AddValidationRulesToRelationship();
            }

            this.SelectedRelationship.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Add Validation rules for Relationship
        /// </summary>
        public void AddValidationRulesToRelationship()
        {
            this.AddIsNullOrEmptyRule(this.SelectedRelationship, "Relationship is required");
        }

        /// <summary>
        /// Performs the Actions when Phone Number is Edited.
        /// </summary>
        public void OnPhoneNumberEditing()
        {
            // Nothing happens until the number field has been typed into at least once.
            if (this.phoneNumber.Value == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(this.PhoneNumber.Value) && this.PhoneNumber.Validations.Count == 0)
            {
                this.AddValidationRulesToPhoneNumber();
            }

            // The phone number is validated first. The untouched extension is then made empty, so
            // IsAllFieldsValid can see a validated extension.
            this.PhoneNumber.Validate();
            if (this.PhoneNumberExtension.Value == null)
            {
                this.PhoneNumberExtension.Value = string.Empty;
                this.phoneNumberExtension.Validate();
            }

            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Add Validation rules for Phone Number
        /// </summary>
        public void AddValidationRulesToPhoneNumber()
        {
            // Clearing first makes repeated calls leave exactly two rules: required, then length.
            this.PhoneNumber.Validations.Clear();
            this.AddIsNullOrEmptyRule(this.PhoneNumber, Constants.PhoneNumberRequiredMessage);
            // The length rule uses Constants.PhoneNumberLength. The rule itself decides how that
            // length is checked.
            this.PhoneNumber.Validations.Add(new PhoneNumberValidatonRule<string>
            {
                PhoneNumberLength = Constants.PhoneNumberLength,
                ValidationMessage = Constants.PhoneNumberValidationErrorMessage
            });
        }

        /// <summary>
        /// Performs the Actions when Phone Number extension is edited.
        /// </summary>
        public void OnPhoneNumberExtensionEditing()
        {
            // Unlike the phone number handler, this one does nothing while the extension is still
            // null.
            if (this.PhoneNumberExtension.Value == null)
            {
                return;
            }

            // Rules are added only for a non-empty extension. An empty extension is validated
            // against whatever rules it already has.
            if (!string.IsNullOrEmpty(this.PhoneNumberExtension.Value) && this.PhoneNumberExtension.Validations.Count == 0)
            {
                this.AddValidationRulesToPhoneNumberExtension();
            }

            this.PhoneNumberExtension.Validate();
            this.UpdateStatusOfAddContactButton();
        }

        /// <summary>
        /// Add Validation rules for Phone Number Extension
        /// </summary>
        public void AddValidationRulesToPhoneNumberExtension()
        {
            // The pattern accepts only digits and whitespace, including an empty string. Spaces
            // are removed later, when the contact is built.
            this.AddRegexPatternMatchRule(this.PhoneNumberExtension, "Extension must be a number", "^[\\d\\s]*$");
            // The range rule bounds the extension's length by the two Constants values.
            this.PhoneNumberExtension.Validations.Add(new RangeValidationRule<string>
            {
                ValidationMessage = Constants.PhoneNumberExtensionRangeValidationErrorMessage,
                MinimumLength = Constants.PhoneExtenionMinLength,
                MaxLength = Constants.PhoneExtensionMaxLength
            });
        }

        /// <summary>
        /// Adds the range validation rule.
        /// </summary>
        /// <typeparam name="T">Generic type.</typeparam>
        /// <param name="fieldTobeValidated">Property name.</param>
        /// <param name="minimumLength">Minimum length.</param>
        /// <param name="maximumLength">Maximum length.</param>
        /// <param name="validationMessage">Validation message.</param>
        public void AddRangeValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage)
        {
            // Generic helper that appends a length-range rule to any validatable field using the
            // given bounds and message.
            fieldTobeValidated.Validations.Add(new RangeValidationRule<T>
            {
                MinimumLength = minimumLength,
                MaxLength = maximumLength,
                ValidationMessage = validationMessage
            });
        }

        /// <summary>
        /// Adds is null or empty rule.
        /// </summary>
        /// <param name="fieldToBeValidated">Property name.</param>
        /// <param name="validationMessage">Validation message.</param>
        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            // Appends rather than replaces, so calling it twice on one field leaves two required
            // rules.
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = validationMessage,
            });
        }

        /// <summary>
        /// Adds regex pattern match rule.
        /// </summary>
        /// <param name="fieldToBeValidated">Property name.</param>
        /// <param name="validationMessage">Validation message.</param>
        /// <param name="regexPatternToBeMatched">Regex pattern.</param>
        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            // The pattern is stored on the rule. How it is matched is up to RegexPatternMatchRule.
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string>
            {
                ValidationMessage = validationMessage,
                RegexPatternTobeMatched = regexPatternToBeMatched
            });
        }

        /// <summary>
        /// Used to update the status of add contact button.
        /// </summary>
        public void UpdateStatusOfAddContactButton()
        {
            // The flag is flipped only when it differs from the current validity, so bindings are
            // notified just on a real change.
            if (this.CanEnableAddContactButton != this.IsAllFieldsValid())
            {
                this.CanEnableAddContactButton = !this.CanEnableAddContactButton;
            }
        }

        /// <summary>
        /// Check all validation fileds are valid
        /// </summary>
        /// <returns>Returns true or false based on the Validation.</returns>
        public bool IsAllFieldsValid()
        {
            // All eight fields must report IsValid true, and MiddleName is not part of the check.
            // A field that was never validated counts only if its IsValid already reads true.
            return this.FirstName.IsValid == true && this.LastName.IsValid == true && this.Email.IsValid == true && this.ConfirmEmail.IsValid == true && this.SelectedPhoneType.IsValid == true && this.PhoneNumber.IsValid == true && this.SelectedRelationship.IsValid == true && this.PhoneNumberExtension.IsValid == true;
        }

        /// <summary>
        /// Get Phone Type
        /// </summary>
        /// <returns>Returns PhoneType.</returns>
        public PhoneType GetPhoneType()
        {
            // NONE is returned when the selection is not in the list, because IndexOf gives -1 and
            // no case matches.
            PhoneType phoneType = PhoneType.NONE;
            try
            {
                // Example: with the list ordered home, cell, work, picking the second entry gives
                // index 1 and so CELL.
                switch (this.PhoneTypesList.IndexOf(this.selectedPhoneType.Value))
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
            catch (Exception e)
            {
                // Any failure is logged and NONE is returned.
                App.Telemetry.Error(e, this.GetType(), nameof(this.GetPhoneType));
            }

            return phoneType;
        }

        /// <summary>
        /// Used to reset all the fields to their default value.
        /// </summary>
        public void ResetContents()
        {
            // The flag must be raised before SMSUnplannedOutage and SMSAccountService are set to
            // true below. The mobile number has already been emptied by then, so without the flag
            // an alert and the SMS terms popup would appear.
            this.isResetContentExecuting = true;
            try
            {
                // Contact Details Reset
                this.FirstName = new ValidatableObject<string>();
                // Unlike the initial lazy state, the reset fields receive their rules immediately.
                // Every later Validate therefore enforces required and format checks.
                this.AddValidationRulesToFirstName();
                this.MiddleName = string.Empty;
                this.LastName = new ValidatableObject<string>();
                this.AddValidationRulesToLastName();
                this.Email = new ValidatableObject<string>();
                this.AddValidationRulesToEmail();
                this.ConfirmEmail = new ValidatableObject<string>();
                this.AddValidationRuleToConfirmEmail();
                this.SelectedPhoneType = new ValidatableObject<string>();
                this.AddValidationRulesToPhoneType();
                this.PhoneNumber = new ValidatableObject<string>();
                this.AddValidationRulesToPhoneNumber();
                this.PhoneNumberExtension = new ValidatableObject<string>();
                this.AddValidationRulesToPhoneNumberExtension();
                this.SelectedRelationship = new ValidatableObject<string>();
                this.AddValidationRulesToRelationship();
                // Clears the collection in place, so any other holder of the same instance, such
                // as StartServiceManager after a resume, sees it emptied too.
                this.AddedContactCustomerList.Clear();
                this.IsAddedCustomerVisible = false;
                this.IsMiddleNameFieldEdited = false;

                // SetNotifications
                this.SetPreferenceEmail = string.Empty;
                this.SetPreferenceMobileNumber = string.Empty;
                this.SetPreferenceHomeNumber = string.Empty;
                this.SetPreferenceWorkNumber = string.Empty;
                // A null assignment skips the setter's title and contact-type updates, so the
                // contact type is reset explicitly on the next line.
                this.SelectedUnplannedOutageNumber = null;
                this.SelectedUnplannedOutageContactType = "none";
                this.UnplannedOutageCallMeNumbers.Clear();
                // The private preference list is cleared in place. After a resume it is the same
                // list object stored on StartServiceManager.
                this.notificationPreference.Clear();

                // Meter Access
                this.MeterAccess = string.Empty;

                // Notifaction Preference
                this.EmailUnplannedOutage = true;
                // Default toggles: email, SMS and call-me outage alerts on, SMS account service
                // on, promotions on, and both do-not-disturb options off.
                this.SMSUnplannedOutage = true;
                this.CallMeUnplannedOutage = true;
                this.DNDUnplannedOutage = false;
                this.SMSAccountService = true;
                this.DNDAccountService = false;
                this.EmailPromotionUpdates = true;

                // My Account Preference
                this.IsPaperBillingSelected = true;
                this.IsEbillingSelected = false;

                // Is Meter Access Visible
                this.IsMeterAccessVisible = true;

                // Hides any terms popup that a toggle change might have opened before the reset.
                this.IsTermsAndConditionPopUpVisible = false;
            }
            catch (Exception e)
            {
                this.isResetContentExecuting = false;
                App.Telemetry.Error(e, this.GetType(), nameof(this.ResetContents));
            }
            finally
            {
                // The finally block lowers the flag whether or not the reset threw.
                this.isResetContentExecuting = false;
            }
        }

        /// <summary>
        /// Execute Tapped add Customer Contact
        /// </summary>
        public void ExecuteTapAddCustomerContact()
        {
            try
            {
                // When any field is invalid, the else branch validates each required field so its
                // error message appears. The extension is not included there.
                if (this.IsAllFieldsValid() == true)
                {
                    // A null extension becomes empty so that the Replace call further down has a
                    // string to work on.
                    if (this.PhoneNumberExtension.Value == null)
                    {
                        this.phoneNumberExtension.Value = string.Empty;
                    }

                    // Create an address object from service start mailing address.
                    var address = new Address();
                    // The contact's address is copied from the start-service mailing address. If
                    // none is set, an empty Address is sent.
                    if (StartServiceManager.Instance.MailingAddress != null)
                    {
                        address.line_1 = StartServiceManager.Instance.MailingAddress.line_1;
                        address.line_2 = StartServiceManager.Instance.MailingAddress.line_2;
                        address.postal_code = StartServiceManager.Instance.MailingAddress.postal_code;
                        address.skipDqm = true;
                        address.state = StartServiceManager.Instance.MailingAddress.state;
                        // The start date is turned into text with its default ToString format.
                        address.valid_from_date = StartServiceManager.Instance.StartDate.ToString();
                        address.city = StartServiceManager.Instance.MailingAddress.city;
                        address.country = StartServiceManager.Instance.MailingAddress.country;
                    }

                    // Spaces are removed, so "12 34" is stored as "1234".
                    this.PhoneNumberExtension.Value = this.PhoneNumberExtension.Value.Replace(" ", "");
                    // Builds the contact request from the current field values. The phone number
                    // is reduced to digits by GetDigitsFromString.
                    AuthorizedContactRequest customerContact = new AuthorizedContactRequest
                    {
                        authorizedContact = new AuthorizedContact
                        {
                            firstName = this.FirstName.Value,
                            middleName = this.MiddleName,
                            lastName = this.LastName.Value,
                            email = this.Email.Value,
                            phone = new PhoneNumberInfo
                            {
                                type = this.SelectedPhoneType.Value,
                                number = RegexPatternChecker.GetDigitsFromString(this.PhoneNumber.Value),
                                extension = this.PhoneNumberExtension.Value
                            },
                            relationshipcategory = this.RelationshipValue[this.Relationship.IndexOf(this.SelectedRelationship.Value)],
                            addressType = AddressType.uSStandard.ToString(),
                            partnerCategory = PartnerCategory.residential.ToString(),
                            address = address,
                        },
                        fullName = $"{this.FirstName.Value} {this.LastName.Value}"
                    };
                    // The full name is joined as first and last name only. The middle name is sent
                    // separately.
                    this.AddedContactCustomerList.Add(customerContact);
                    if (this.AddedContactCustomerList.Count > 0)
                    {
                        // The list height is recomputed for the new count before the entry fields
                        // are reset.
                        this.CalculateListViewHeight();
                        this.IsAddedCustomerVisible = true;
                        // Every entry field is replaced and given its rules again, so the next
                        // contact starts blank with validation already active.
                        this.FirstName = new ValidatableObject<string>();
                        this.AddValidationRulesToFirstName();
                        this.MiddleName = string.Empty;
                        this.IsMiddleNameFieldEdited = false;
                        this.LastName = new ValidatableObject<string>();
                        this.AddValidationRulesToLastName();
                        this.Email = new ValidatableObject<string>();
                        this.AddValidationRulesToEmail();
                        this.ConfirmEmail = new ValidatableObject<string>();
                        this.AddValidationRuleToConfirmEmail();
                        this.SelectedPhoneType = new ValidatableObject<string>();
                        this.AddValidationRulesToPhoneType();
                        this.PhoneNumber = new ValidatableObject<string>();
                        this.AddValidationRulesToPhoneNumber();
                        this.PhoneNumberExtension = new ValidatableObject<string>();
                        this.AddValidationRulesToPhoneNumberExtension();
                        this.SelectedRelationship = new ValidatableObject<string>();
                        this.AddValidationRulesToRelationship();
                        // The new fields are empty and cannot be valid, so the button is turned
                        // off directly instead of recomputed.
                        this.CanEnableAddContactButton = false;
                    }
                    else
                    {
                        this.IsAddedCustomerVisible = false;
                    }
                }
                else
                {
                    // Validate is run on each required field so its error text shows on screen.
                    // Nothing is added to the list in this case.
                    this.FirstName.Validate();
                    this.LastName.Validate();
                    this.Email.Validate();
                    this.ConfirmEmail.Validate();
                    this.PhoneNumber.Validate();
                    this.SelectedPhoneType.Validate();
                    this.SelectedRelationship.Validate();
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.ExecuteTapAddCustomerContact));
            }
        }

        /// <summary>
        /// Calclaute List View Height
        /// </summary>
        public void CalculateListViewHeight()
        {
            try
            {
                // Example: three contacts give a height of three times
                // Constants.AddedContactsListViewHeight.
                this.ListViewHeight = this.AddedContactCustomerList.Count * Constants.AddedContactsListViewHeight;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.CalculateListViewHeight));
            }
        }

        /// <summary>
        /// Method to Set Contact Preference Email or Mobile / Home / Work Phone Values.
        /// </summary>
        /// <returns>Returns task for handling async method.</returns>
        public async Task SetPreferenceContactValuesAsync()
        {
            try
            {
                // The busy flag is lowered in finally, so the early return on lost connectivity
                // also clears it.
                this.IsActivityInProgress = true;
                // The boolean connection state is turned into a resource string and compared
                // below, which amounts to checking IsConnected.
                string isConnected = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;

                if (isConnected == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null);
                    return;
                }

                // The profile is fetched with the stored auth token, and the result is kept in
                // CurrentProfile for OnDoneAsync to hand on.
                this.CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, true);
                // The preference email comes from the start-service residential information, not
                // from the fetched profile.
                this.SetPreferenceEmail = StartServiceManager.Instance.ResidentialInformation.EmailAddress;
                this.UnplannedOutageCallMeNumbers.Clear();
                List<LegacyPhoneNumberInfo> phoneNumbers = this.CurrentProfile.PhoneNumbers;
                // Residential phones are merged into the profile phone list. A residential phone
                // replaces a profile phone with the same upper-cased type, and the replacement
                // goes to the end of the list.
                if (StartServiceManager.Instance.ResidentialInformation.Phones != null)
                {
                    // A failure inside the merge, such as a phone with a null type, stops the
                    // merge. It is logged, and the method carries on with the phones merged so
                    // far.
                    try
                    {
                        foreach (PhoneNumberInfo phoneNumber in StartServiceManager.Instance.ResidentialInformation.Phones)
                        {
                            // Example: the profile has HOME 111 and residential has "home" 222.
                            // The HOME entry is removed and a HOME 222 entry is appended.
                            var matchedPhoneNumberInfo = phoneNumbers.Find(q => q.LocationCode == phoneNumber.type.ToUpper());
                            if (matchedPhoneNumberInfo != null)
                            {
                                phoneNumbers.Remove(matchedPhoneNumberInfo);
                                phoneNumbers.Add(
                                     new LegacyPhoneNumberInfo
                                     {
                                         LocationCode = phoneNumber.type.ToUpper(),
                                         Number = phoneNumber.number,
                                         Extension = phoneNumber.extension
                                     }
                                );
                            }
                            else
                            {
                                phoneNumbers.Add(
                                     new LegacyPhoneNumberInfo
                                     {
                                         LocationCode = phoneNumber.type.ToUpper(),
                                         Number = phoneNumber.number,
                                         Extension = phoneNumber.extension
                                     }
                                );
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        App.Telemetry.Error(e, this.GetType(), nameof(this.SetPreferenceContactValuesAsync));
                    }
                }

                // All three numbers are cleared before the loop. If a type appears twice, the
                // later entry wins, so the appended residential numbers override profile ones.
                this.SetPreferenceMobileNumber = this.SetPreferenceWorkNumber = this.SetPreferenceHomeNumber = string.Empty;
                foreach (LegacyPhoneNumberInfo info in phoneNumbers)
                {
                    // Location codes that do not parse to a PhoneType return NONE and are ignored.
                    switch (this.GetPhoneTypeEnumFromLocationCode(info.LocationCode))
                    {
                        case PhoneType.HOME:
                            this.SetPreferenceHomeNumber = RegexPatternChecker.GetDigitsFromString(info.Number);
                            break;
                        case PhoneType.CELL:
                            this.SetPreferenceMobileNumber = RegexPatternChecker.GetDigitsFromString(info.Number);
                            break;
                        case PhoneType.WORK:
                            this.SetPreferenceWorkNumber = RegexPatternChecker.GetDigitsFromString(info.Number);
                            break;
                    }
                }

                // A new collection is assigned, so the picker is rebound to the merged list.
                this.UnplannedOutageCallMeNumbers = new ObservableCollection<LegacyPhoneNumberInfo>(phoneNumbers);
                // The default call-me number is chosen in the order home, then mobile, then work.
                // Assigning it also sets the picker title and contact type.
                if (!string.IsNullOrEmpty(this.SetPreferenceHomeNumber))
                {
                    this.SelectedUnplannedOutageNumber = phoneNumbers.Find(q => this.GetPhoneTypeEnumFromLocationCode(q.LocationCode) == PhoneType.HOME);
                }
                else if (!string.IsNullOrEmpty(this.SetPreferenceMobileNumber))
                {
                    this.SelectedUnplannedOutageNumber = phoneNumbers.Find(q => this.GetPhoneTypeEnumFromLocationCode(q.LocationCode) == PhoneType.CELL);
                }
                else if (!string.IsNullOrEmpty(this.SetPreferenceWorkNumber))
                {
                    this.SelectedUnplannedOutageNumber = phoneNumbers.Find(q => this.GetPhoneTypeEnumFromLocationCode(q.LocationCode) == PhoneType.WORK);
                }

                // Setting the SMS toggles to false never raises the missing-number alert, because
                // the setters alert only on true.
                if (string.IsNullOrEmpty(this.SetPreferenceMobileNumber))
                {
                    this.SMSAccountService = false;
                    this.SMSUnplannedOutage = false;
                }

                // Call-me is turned off when no number could be preselected.
                if (string.IsNullOrEmpty(this.SelectedUnplannedOutageNumber?.Number))
                {
                    this.CallMeUnplannedOutage = false;
                }

                // Without an email, both email-based subscriptions are turned off.
                if (string.IsNullOrEmpty(this.SetPreferenceEmail))
                {
                    this.EmailUnplannedOutage = false;
                    this.EmailPromotionUpdates = false;
                }
            }
            catch (HttpRequestExceptionEx e)
            {
                this.IsActivityInProgress = false;
                App.Telemetry.Error(e, this.GetType(), nameof(this.SetPreferenceContactValuesAsync));
            }
            catch (Exception e)
            {
                this.IsActivityInProgress = false;
                App.Telemetry.Error(e, this.GetType(), nameof(this.SetPreferenceContactValuesAsync));
            }
            finally
            {
                this.IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Method to Getting Phone Type Enum From LocationCode
        /// </summary>
        /// <param name="locationCode">locationCode from Requset</param>
        /// <returns>Returns PhoneType.</returns>
        public PhoneType GetPhoneTypeEnumFromLocationCode(string locationCode)
        {
            try
            {
                // A null or empty code gives NONE. Any other code is parsed by enum name,
                // case-sensitively, so "HOME" maps to HOME. A code that fails to parse is logged
                // and gives NONE.
                return locationCode == string.Empty || locationCode == null ? PhoneType.NONE : (PhoneType)Enum.Parse(typeof(PhoneType), locationCode);
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.GetPhoneTypeEnumFromLocationCode));
                return PhoneType.NONE;
            }
        }

        /// <summary>
        /// Method to handle the NextBtn Tap
        /// </summary>
        /// <returns>Returns task for handling async method.</returns>
        public async Task ExecuteNextBtnTappedAsync()
        {
            // false means continue to the summary page rather than save a draft.
            await this.OnDoneAsync(false);
        }

        /// <summary>
        /// Method to handle the SaveForLater Tap
        /// </summary>
        /// <returns>Returns task for handling async method.</returns>
        public async Task ExecuteSaveForLaterAsync()
        {
            // true makes OnDoneAsync save a draft instead of navigating to the summary.
            await this.OnDoneAsync(true);
        }

        /// <summary>
        /// Method to handle the Done button Tap
        /// </summary>
        /// <param name="IsSaveForLaterButtonClicked">Check SaveForLater button is clicked</param>
        /// <returns>Returns task for handling async method.</returns>
        public async Task OnDoneAsync(bool IsSaveForLaterButtonClicked)
        {
            try
            {
                // The list is cleared first, so repeated taps rebuild three sets instead of
                // appending more.
                this.notificationPreference.Clear();
                NotificationPreferenceSet unplannedOutageNotificationPreferenceSet = new NotificationPreferenceSet();
                NotificationPreferenceSet accountServiceNotificationPreferenceSet = new NotificationPreferenceSet();
                NotificationPreferenceSet promoNotificationPreferenceSet = new NotificationPreferenceSet();
                // Timestamps use local time with the UTC offset, in the pattern
                // year-month-dayThour:minute:second followed by an offset such as +05:30.
                string lastUpdated = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                // The do-not-disturb window runs from 22:00 today to 07:00 tomorrow, local time.
                // It is sent only when the toggle is on, and empty strings are sent otherwise.
                DateTime fromDND = DateTime.Today.AddHours(22);
                DateTime toDND = DateTime.Today.AddDays(1).AddHours(7);

                string doNotDisturbStart = string.Empty;
                string doNotDisturbEnd = string.Empty;
                if (this.DNDUnplannedOutage)
                {
                    doNotDisturbStart = fromDND.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    doNotDisturbEnd = toDND.ToString("yyyy-MM-ddTHH:mm:sszzz");
                }

                List<NotificationPreference> notifyPreferenceList = new List<NotificationPreference>();
                // The outage set carries three entries, for email, SMS and call-me. Only the SMS
                // and call-me entries carry do-not-disturb values.
                unplannedOutageNotificationPreferenceSet.preferenceType = "UOUTAGE";
                notifyPreferenceList.Add(new NotificationPreference
                {
                    category = "UOUTAGE",
                    subCategory = "UOUTAGE",
                    preferenceType = "UOUTAGE",
                    channel = "EMAIL",
                    contactType = "none",
                    contactFrequency = 0,
                    contactValue = this.SetPreferenceEmail,
                    isSubscribed = this.EmailUnplannedOutage,
                    lastUpdated = lastUpdated,
                    sourceSystem = NotificationSourceSystem.SiteCore.ToString(),
                    sapId = null,
                    primaryBpId = 0,
                });

                notifyPreferenceList.Add(new NotificationPreference
                {
                    category = "UOUTAGE",
                    subCategory = "UOUTAGE",
                    preferenceType = "UOUTAGE",
                    channel = "SMS",
                    contactType = "mobile",
                    contactFrequency = 0,
                    contactValue = this.SetPreferenceMobileNumber,
                    isSubscribed = this.SMSUnplannedOutage,
                    doNotDisturb = this.DNDUnplannedOutage,
                    doNotDisturbStart = doNotDisturbStart,
                    doNotDisturbEnd = doNotDisturbEnd,
                    lastUpdated = lastUpdated,
                    sourceSystem = NotificationSourceSystem.SiteCore.ToString(),
                    sapId = null,
                    primaryBpId = 0,
                });

                // The call-me entry uses the picked number and its contact type. With nothing
                // picked, contactValue is null.
                notifyPreferenceList.Add(new NotificationPreference
                {
                    category = "UOUTAGE",
                    subCategory = "UOUTAGE",
                    preferenceType = "UOUTAGE",
                    channel = "CALLME",
                    contactType = this.SelectedUnplannedOutageContactType,
                    contactFrequency = 0,
                    contactValue = this.SelectedUnplannedOutageNumber?.Number,
                    isSubscribed = this.CallMeUnplannedOutage,
                    doNotDisturb = this.DNDUnplannedOutage,
                    doNotDisturbStart = doNotDisturbStart,
                    doNotDisturbEnd = doNotDisturbEnd,
                    lastUpdated = lastUpdated,
                    sourceSystem = NotificationSourceSystem.SiteCore.ToString(),
                    sapId = null,
                    primaryBpId = 0,
                });
                unplannedOutageNotificationPreferenceSet.preferences = notifyPreferenceList;
                this.notificationPreference.Add(unplannedOutageNotificationPreferenceSet);

                // The same 22:00 to 07:00 window is computed separately for the account-service
                // toggle.
                DateTime fromAccountDND = DateTime.Today.AddHours(22);
                DateTime toAccountDND = DateTime.Today.AddDays(1).AddHours(7);

                string doNotDisturbStartAccountService = string.Empty;
                string doNotDisturbEndAccountService = string.Empty;
                if (this.DNDAccountService)
                {
                    doNotDisturbStartAccountService = fromAccountDND.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    doNotDisturbEndAccountService = toAccountDND.ToString("yyyy-MM-ddTHH:mm:sszzz");
                }

                List<NotificationPreference> notifyPreferenceListAccount = new List<NotificationPreference>();
                // The account-service set has a single SMS entry. It also carries the SMS terms
                // acceptance date.
                accountServiceNotificationPreferenceSet.preferenceType = "ACCTSERV";
                notifyPreferenceListAccount.Add(new NotificationPreference
                {
                    category = "ACCTSERV",
                    subCategory = "ACCTSERV",
                    preferenceType = "ACCTSERV",
                    channel = "SMS",
                    contactType = "mobile",
                    contactFrequency = 0,
                    contactValue = this.SetPreferenceMobileNumber,
                    isSubscribed = this.SMSAccountService,
                    termsAcceptedDate = this.AccountsServiceSMSTermsAcceptedDate,
                    doNotDisturb = this.DNDAccountService,
                    doNotDisturbStart = doNotDisturbStartAccountService,
                    doNotDisturbEnd = doNotDisturbEndAccountService,
                    lastUpdated = lastUpdated,
                    sourceSystem = NotificationSourceSystem.SiteCore.ToString(),
                    sapId = null,
                    primaryBpId = 0,
                });
                accountServiceNotificationPreferenceSet.preferences = notifyPreferenceListAccount;
                this.notificationPreference.Add(accountServiceNotificationPreferenceSet);

                List<NotificationPreference> notifyPreferenceListPromo = new List<NotificationPreference>();
                // The promotions set has a single email entry, sent to the preference email.
                promoNotificationPreferenceSet.preferenceType = "PROMO";
                notifyPreferenceListPromo.Add(new NotificationPreference
                {
                    category = "PROMO",
                    subCategory = "PROMO",
                    preferenceType = "PROMO",
                    channel = "EMAIL",
                    contactType = "none",
                    contactFrequency = 0,
                    contactValue = this.setPreferenceEmail,
                    isSubscribed = this.EmailPromotionUpdates,
                    lastUpdated = lastUpdated,
                    sourceSystem = NotificationSourceSystem.SiteCore.ToString(),
                    sapId = null,
                    primaryBpId = 0,
                });
                promoNotificationPreferenceSet.preferences = notifyPreferenceListPromo;
                this.notificationPreference.Add(promoNotificationPreferenceSet);
                // The collected state is stored on the shared StartServiceManager instance, where
                // IsApplicationResumed reads it back. The contacts list is passed by reference.
                StartServiceManager.Instance.NotificationPreference = this.notificationPreference;
                StartServiceManager.Instance.AddedContactCustomerList = this.addedContactCustomerList;
                // The placeholder text "Enter Your Message" is not kept as real meter access
                // instructions.
                if (this.MeterAccess.Equals("Enter Your Message"))
                {
                    this.MeterAccess = string.Empty;
                }

                StartServiceManager.Instance.MeterAccess = this.MeterAccess;
                StartServiceManager.Instance.ProfileInfo = this.CurrentProfile;
                StartServiceManager.Instance.IsPaperBillingSelected = this.IsPaperBillingSelected;
                StartServiceManager.Instance.IsEbillingSelected = this.IsEbillingSelected;

                // Both branches run only after all state has been stored, so the summary page and
                // the saved draft see the same values.
                if (!IsSaveForLaterButtonClicked)
                {
                    await this.navigationService.NavigateToAsync("StartServiceSummaryPage");
                }
                else
                {
                    await this.SaveForLaterAsync();
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.OnDoneAsync));
            }
        }

        /// <summary>
        /// Method to handle the SaveForLater Tap
        /// </summary>
        /// <returns>Returns SaveForLater Task</returns>
        public async Task SaveForLaterAsync()
        {
            this.IsActivityInProgress = true;
            // The drafts handler is given this page's name and returns whether the save succeeded.
            bool SaveForLaterStatus = await DALSALIN.Mobile.Models.ApplicationDraftsHandler.Instance(customerService).SaveForLaterAsync("StartServiceAccountAdditionsPage");
            // The busy flag is lowered before navigating or showing the failure alert.
            this.IsActivityInProgress = false;
            if (SaveForLaterStatus)
            {
                // On success the app moves to the applications page. On failure the user stays
                // here and sees an alert.
                await this.navigationService.NavigateToAsync("ManageApplicationsPage", true);
            }
            else
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
            }
        }

        /// <summary>
        /// Set Contact Type Based on the Phone Number Picker
        /// </summary>
        /// <param name="phoneNumber">Phone Numebr</param>
        public void SetContactType(string phoneNumber)
        {
            try
            {
                // An empty number resets the type to "none". A non-empty number is checked against
                // mobile, then home, then work.
                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    // If the number matches none of the three, the contact type keeps its previous
                    // value. Example: "5551234567" equal to SetPreferenceMobileNumber gives
                    // "mobile".
                    if (phoneNumber.Equals(this.SetPreferenceMobileNumber))
                    {
                        this.SelectedUnplannedOutageContactType = "mobile";
                    }
                    else if (phoneNumber.Equals(this.SetPreferenceHomeNumber))
                    {
                        this.SelectedUnplannedOutageContactType = "home";
                    }
                    else if (phoneNumber.Equals(this.SetPreferenceWorkNumber))
                    {
                        this.SelectedUnplannedOutageContactType = "work";
                    }

                }
                else
                {
                    this.SelectedUnplannedOutageContactType = "none";
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.SetContactType));
            }
        }

        /// <summary>
        /// Execute TapAddedContact
        /// </summary>
        /// <param name="obj">AuthorizedContactRequest Object</param>
        public void OnTapAddedContact(object obj)
        {
            try
            {
                // A parameter that is not an AuthorizedContactRequest throws on the cast, and the
                // catch logs it. A null parameter matches nothing.
                AuthorizedContactRequest Obj = (AuthorizedContactRequest)obj;

                // Removes the first item for which Equals returns true.
                foreach (var item in this.AddedContactCustomerList)
                {
                    if (item.Equals(Obj))
                    {
                        this.AddedContactCustomerList.Remove(item);
                        // The loop must stop right after Remove, because continuing to enumerate a
                        // modified collection would throw.
                        break;
                    }
                }

                // The height is recomputed only while contacts remain. Once the list is empty, it
                // is hidden and keeps its last height.
                if (this.AddedContactCustomerList.Count > 0)
                {
                    this.IsAddedCustomerVisible = true;
                    this.CalculateListViewHeight();
                }
                else
                {
                    this.IsAddedCustomerVisible = false;
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.OnTapAddedContact));
            }
        }


        /// <summary>
        /// Check Is Electric Reconnect Meter Access
        /// </summary>
        public void CheckIsElectricReconnectMeterAccess()
        {
            try
            {
                // The meter access section is shown only when the start-service state says
                // electric service is reconnecting with a fee.
                this.IsMeterAccessVisible = StartServiceManager.Instance.IsElectricReconnectingWithFee;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.CheckIsElectricReconnectMeterAccess));
            }
        }

        /// <summary>
        /// Check the Status Of Billing Preference
        /// </summary>
        /// <param name="billingType">DALSALIN.Mobile Billing Type</param>
        public void CheckStatusOfBillingPreference(string billingType)
        {
            try
            {
                // An empty billing type comes from IsApplicationResumed when nothing was stored.
                // It forces paper billing.
                if (string.IsNullOrWhiteSpace(billingType))
                {
                    this.IsPaperBillingSelected = true;
                    return;
                }

                // Example: paper is set true while e-bill is on. This clears e-bill, and the
                // e-bill setter re-enters the check with "IsEbillingSelected", finds e-bill off
                // and changes nothing. Paper stays on.
                if (billingType.Equals("IsPaperBillingSelected"))
                {
                    if (this.IsPaperBillingSelected)
                    {
                        this.IsEbillingSelected = false;
                    }
                }
                else if (billingType.Equals("IsEbillingSelected"))
                {
                    if (this.IsEbillingSelected)
                    {
                        // Turning paper off re-enters this check through the paper setter. Paper
                        // is now false and e-bill is true, so nothing further changes.
                        this.IsPaperBillingSelected = false;
                    }
                }

                // This final check makes paper the fallback whenever neither option ended up
                // selected.
                if (!this.IsEbillingSelected && !this.IsPaperBillingSelected)
                {
                    this.IsPaperBillingSelected = true;
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.CheckStatusOfBillingPreference));
            }
        }

        /// <summary>
        /// Check If Application Is Resumed From Sleep
        /// </summary>
        public async void IsApplicationResumed()
        {
            // Without a start-service state there is nothing to restore.
            if (StartServiceManager.Instance == null)
            {
                return;
            }

            if (StartServiceManager.Instance.NotificationPreference != null)
            {
                // The stored list is adopted by reference, so the next OnDoneAsync clears and
                // refills that same list.
                this.notificationPreference = StartServiceManager.Instance.NotificationPreference;
                foreach (NotificationPreferenceSet set in this.notificationPreference)
                {
                    foreach (NotificationPreference preference in set.preferences)
                    {
                        if (set.preferenceType == "UOUTAGE")
                        {
                            if (preference.channel == "SMS")
                            {
                                // Set with the property name updates the field and notifies the
                                // view, but skips the setter. This avoids the missing-number alert
                                // on resume.
                                this.Set<bool>(ref this.sMSUnplannedOutage, preference.isSubscribed, nameof(this.SMSUnplannedOutage));
                                // The outage do-not-disturb choice is read back from the SMS
                                // entry, which is one of the entries that carries it.
                                this.DNDUnplannedOutage = preference.doNotDisturb;
                            }
                            else if (preference.channel == "EMAIL")
                            {
                                this.EmailUnplannedOutage = preference.isSubscribed;
                            }
                            else if (preference.channel == "CALLME")
                            {
                                this.CallMeUnplannedOutage = preference.isSubscribed;
                            }
                        }
                        else if (set.preferenceType == "ACCTSERV")
                        {
                            if (preference.channel == "SMS")
                            {
                                // The field is written directly for the same reason: restoring a
                                // stored choice must not raise the SMS terms popup.
                                this.Set<bool>(ref this.sMSAccountService, preference.isSubscribed, nameof(this.SMSAccountService));
                                this.DNDAccountService = preference.doNotDisturb;
                            }
                        }
                        else if (set.preferenceType == "PROMO")
                        {
                            if (preference.channel == "EMAIL")
                            {
                                this.EmailPromotionUpdates = preference.isSubscribed;
                            }
                        }
                    }
                }
            }

            if (StartServiceManager.Instance.MeterAccess != null)
            {
                // A null stored value leaves the current meter access text untouched.
                this.MeterAccess = StartServiceManager.Instance.MeterAccess;
            }

            if (StartServiceManager.Instance.AddedContactCustomerList != null)
            {
                // Both the view model and StartServiceManager now hold this same collection. Later
                // adds and removes change the stored list too.
                this.AddedContactCustomerList = StartServiceManager.Instance.AddedContactCustomerList;
                this.IsAddedCustomerVisible = this.AddedContactCustomerList != null && this.AddedContactCustomerList.Count > 0;
                this.CalculateListViewHeight();
            }

            if (StartServiceManager.Instance.ProfileInfo != null)
            {
                this.CurrentProfile = StartServiceManager.Instance.ProfileInfo;
            }

            // A stored e-bill choice counts as accepted terms, so restoring it does not reopen the
            // e-bill popup.
            this.IsAcceptedEbillingTermsAndConditions = StartServiceManager.Instance.IsEbillingSelected;
            if (StartServiceManager.Instance.IsEbillingSelected || StartServiceManager.Instance.IsPaperBillingSelected)
            {
                // E-bill is restored first, then paper. The paper setter then runs the billing
                // check, so if both were stored as true, paper wins and e-bill is cleared.
                this.IsEbillingSelected = StartServiceManager.Instance.IsEbillingSelected;
                this.IsPaperBillingSelected = StartServiceManager.Instance.IsPaperBillingSelected;
            }
            else
            {
                // With neither option stored, passing an empty billing type makes the check select
                // paper billing.
                this.CheckStatusOfBillingPreference(string.Empty);
            }
        }
        #endregion
        #endregion
    }
}
