/*
 * Drives the mailing-address step shared by the start-service and stop-service flows; IsStopFlow
 * picks which manager singleton receives the result and which page follows. Field values live in
 * ValidatableObject wrappers, and choosing a delivery region swaps the zip rules, picks the state
 * or country picker and replaces the unused picker's object. ValidateCommand checks the fields,
 * then either stores the copied service address directly or fills two lists: the entered address
 * and, for United States region types, the address returned by the address service. NextCommand
 * and SaveForLaterCommand copy the picked SelectedAddress into the manager, then navigate or save
 * a draft. OnLoadInitializerAsync, ResetPageAsync and IsApplicationResumed load the pickers and
 * apply defaults or saved values.
 */
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Model class to hold the mailing address details
    /// </summary>
    public class StartServiceMailingAddressViewModel : ExtendedViewModelBase
    {
        #region Private Properties
        /// <summary>
        /// Backs Line1. The rule and Validate methods act on these backing fields, so replacing a
        /// wrapper through its property setter changes which object later rule calls reach.
        /// </summary>
        private ValidatableObject<string> address1 = new ValidatableObject<string>();

        private ValidatableObject<string> address2 = new ValidatableObject<string>();

        private ValidatableObject<string> city = new ValidatableObject<string>();

        private ValidatableObject<string> stateSelectedItem = new ValidatableObject<string>();

        private ValidatableObject<string> zipcode = new ValidatableObject<string>();

        /// <summary>
        /// Picker source filled from the keys of the states dictionary in GetCountries; it holds
        /// only "WA" when the service returns no states.
        /// </summary>
        private ObservableCollection<string> state = new ObservableCollection<string>();

        private ObservableCollection<string> country = new ObservableCollection<string>();

        /// <summary>
        /// Loaded from DeliveryRegionLoad. GetDeliveryType maps entries by position, so the order
        /// of this list decides which region type each entry stands for.
        /// </summary>
        private List<string> deliveryRegion = new List<string>();

        private ValidatableObject<string> careOf = new ValidatableObject<string>();

        /// <summary>
        /// One entry of DeliveryRegions. GetDeliveryType looks it up with IndexOf, so a value
        /// missing from the list counts as the standard United States type.
        /// </summary>
        private string deliverySelectedItem;

        private string stateArraySelectedItem;

        private ValidatableObject<string> countrySelectedItem = new ValidatableObject<string>();

        private bool isSameForAllAccounts;

        private bool isSameAsServiceAddress;

        private bool isServiceAddressEnabled = true;

        private IAccountService accountService;

        private IAddressService addressService;

        /// <summary>
        /// Texts taken from App.SitecoreContent. This can be null, so readers use ?. with
        /// empty-string fallbacks.
        /// </summary>
        private PartialStartServiceApplicationItem sitecoreContent;

        private bool isCountryVisible;

        private bool isSaveForLaterButtonVisible;

        private ICustomerService customerService;

        /// <summary>
        /// Select button Visible Flag
        /// </summary>
        private bool isSelectButtonVisible;

        /// <summary>
        /// Selectedd address
        /// </summary>
        private FormattedMailingAddress selectedAddress;

        /// <summary>
        /// Mailing Address Detail Collection
        /// </summary>
        private ObservableCollection<FormattedMailingAddress> mailingaddressitems = new ObservableCollection<FormattedMailingAddress>();

        /// <summary>
        /// Entered MailingAddress Detail
        /// </summary>
        private ObservableCollection<FormattedMailingAddress> mailingEnteredaddressitems = new ObservableCollection<FormattedMailingAddress>();

        /// <summary>
        /// ListView Height
        /// </summary>
        private int listViewHeight;

        /// <summary>
        /// Flag for selection of radio Validated mailing address
        /// </summary>
        private bool isValidatedMailingAddressVisible;
        #endregion

        #region Public Properties
        /// <summary>
        /// Raised by DeliverySelectedItem with "AlphaNumeric" for foreign, military and
        /// general-delivery regions and "Numeric" otherwise; it is invoked with ?. because nothing
        /// may be subscribed.
        /// </summary>
        public EventHandler<string> ZipCodeKeyboardChangeEventHandler { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether flow is stop service
        /// </summary>
        public bool IsStopFlow { get; set; }

        /// <summary>
        /// Gets or sets address1.
        /// </summary>
        /// <value>
        /// Value will be the address1.
        /// </value>
        public ValidatableObject<string> Line1
        {
            get
            {
                return this.address1;
            }

            set
            {
                this.Set(ref this.address1, value);
            }
        }

        /// <summary>
        /// Gets or sets address2.
        /// </summary>
        /// <value>
        /// Value will be the address2.
        /// </value>
        public ValidatableObject<string> Line2
        {
            get
            {
                return this.address2;
            }

            set
            {
                this.Set(ref this.address2, value);
            }
        }

        /// <summary>
        /// Gets or sets City.
        /// </summary>
        /// <value>
        /// Value will be the City.
        /// </value>
        public ValidatableObject<string> City
        {
            get
            {
                return this.city;
            }

            set
            {
                this.Set(ref this.city, value);
            }
        }

        /// <summary>
        /// Gets or sets zipcode.
        /// </summary>
        /// <value>
        /// Value will be the zipcode.
        /// </value>
        public ValidatableObject<string> ZipCode
        {
            get
            {
                return this.zipcode;
            }

            set
            {
                this.Set(ref this.zipcode, value);
            }
        }

        /// <summary>
        /// Gets or sets State List.
        /// </summary>
        /// <value>
        /// Value will be the State.
        /// </value>
        public ObservableCollection<string> States
        {
            get
            {
                return this.state;
            }

            set
            {
                this.Set(ref this.state, value);
            }
        }

        /// <summary>
        /// Gets or sets Country.
        /// </summary>
        /// <value>
        /// Value will be the Country.
        /// </value>
        public ObservableCollection<string> Country
        {
            get
            {
                return this.country;
            }

            set
            {
                this.Set(ref this.country, value);
            }
        }

        /// <summary>
        /// Gets or sets Delivery Region List.
        /// </summary>
        /// <value>
        /// Value will be the DeliveryRegion.
        /// </value>
        public List<string> DeliveryRegions
        {
            get
            {
                return this.deliveryRegion;
            }

            set
            {
                this.Set(ref this.deliveryRegion, value);
            }
        }

        /// <summary>
        /// Gets or sets careOf.
        /// </summary>
        /// <value>
        /// Value will be the careOf.
        /// </value>
        public ValidatableObject<string> CareOf
        {
            get
            {
                return this.careOf;
            }

            set
            {
                this.Set(ref this.careOf, value);
            }
        }

        /// <summary>
        /// Gets or Sets SiteCoreData Context
        /// </summary>
        public PartialStartServiceApplicationItem SitecoreContent
        {
            get
            {
                return sitecoreContent;
            }
            
            set
            {
                this.Set(ref this.sitecoreContent, value);
            }
        }

        /// <summary>
        /// Gets or Sets IsCountryVisible value
        /// </summary>
        public bool IsCountryVisible
        {
            get
            {
                return isCountryVisible;
            }

            set
            {
                this.Set(ref this.isCountryVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether save for later button is visible
        /// </summary>
        public bool IsSaveForLaterButtonVisible
        {
            get
            {
                return this.isSaveForLaterButtonVisible;
            }

            set
            {
                this.Set(ref this.isSaveForLaterButtonVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets DeliveryRegion.
        /// </summary>
        public string DeliverySelectedItem
        {
            get
            {
                return deliverySelectedItem;
            }

            set
            {
                if (value != null)
                {
                    // Stored before the switch because GetDeliveryType reads this field to choose
                    // the branch.
                    this.Set(ref this.deliverySelectedItem, value);
                    // With DeliveryRegions in loaded order, picking the entry at index 3 yields
                    // Foriegn and takes the first branch; picking index 0 yields
                    // UnitedStatesStandard and takes the default branch.
                    switch (GetDeliveryType())
                    {
                        case DeliveryRegionType.Foriegn:
                        case DeliveryRegionType.Military:
                        case DeliveryRegionType.GeneralDelivery:
                            IsCountryVisible = true;
                            // Street, apt, city and the region's picker rules are appended again
                            // on every region change; only the zip rules are cleared before being
                            // replaced.
                            AddValidationRulesToStreet();
                            AddValidationRulesToApt();
                            AddValidationRulesToCity();
                            AddValidationRulesToZipCodeForeign();
                            AddValidationRuleToSelectedCountry();
                            // A fresh object replaces the state selection, so no earlier state
                            // value is carried into a foreign-style address.
                            StateSelectedItem = new ValidatableObject<string>();
                            ZipCodeKeyboardChangeEventHandler?.Invoke(this, "AlphaNumeric");
                            break;
                        default:
                            IsCountryVisible = false;
                            AddValidationRulesToStreet();
                            AddValidationRulesToApt();
                            AddValidationRulesToCity();
                            AddValidationRulesToZipCode();
                            AddValidationRuleToSelectedState();
                            // The country selection is likewise replaced. Callers that need "US"
                            // write it onto this new object after setting the region.
                            CountrySelectedItem = new ValidatableObject<string>();
                            ZipCodeKeyboardChangeEventHandler?.Invoke(this, "Numeric");
                            break;
                    }
                }
                else
                {
                    // A null selection is stored without touching rules, picker visibility or the
                    // keyboard. This happens when FirstOrDefault finds no entry equal to
                    // AppResources.UnitedStates.
                    this.Set(ref this.deliverySelectedItem, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets State.
        /// </summary>
        /// <value>
        /// Value will be the State.
        /// </value>
        public ValidatableObject<string> StateSelectedItem
        {
            get
            {
                return this.stateSelectedItem;
            }

            set
            {
                this.Set(ref this.stateSelectedItem, value);
            }
        }

        /// <summary>
        /// Gets or sets state.
        /// </summary>
        /// <value>
        /// Value will be the state.
        /// </value>
        public string StateArraySelectedItem
        {
            get
            {
                return this.stateArraySelectedItem;
            }

            set
            {
                // Non-null values are stored only when they differ from the current one, while
                // null is always stored.
                if (value != null)
                {
                    if (this.stateArraySelectedItem == null)
                    {
                        this.Set(ref this.stateArraySelectedItem, value);
                    }
                    else if (!this.stateArraySelectedItem.Equals(value))
                    {
                        this.Set(ref this.stateArraySelectedItem, value);
                    }
                }
                else
                {
                    this.Set(ref this.stateArraySelectedItem, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets Country.
        /// </summary>
        /// <value>
        /// Value will be the Country.
        /// </value>
        public ValidatableObject<string> CountrySelectedItem
        {
            get
            {
                return this.countrySelectedItem;
            }

            set
            {
                // A non-null wrapper is stored only when Equals reports it differs from the
                // current one; null is always stored.
                if (value != null)
                {
                    if (this.countrySelectedItem == null)
                    {
                        this.Set(ref this.countrySelectedItem, value);
                    }
                    else if (!this.countrySelectedItem.Equals(value))
                    {
                        this.Set(ref this.countrySelectedItem, value);
                    }
                }
                else
                {
                    this.Set(ref this.countrySelectedItem, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsSameForAllAccounts.
        /// </summary>
        /// <value>Isface.</value>
        public bool IsSameForAllAccounts
        {
            get
            {
                return this.isSameForAllAccounts;
            }

            set
            {
                this.Set(ref this.isSameForAllAccounts, value);
                // Only the start side of a move counts here: the Move workflow with IsStopFlow
                // false.
                var isMoveWorkflow 
                        = StartServiceManager.Instance.Workflow == WorkflowType.Move && !IsStopFlow;
                if (isSameForAllAccounts)
                {
                    // The alert shows when the stop side's mailing address was marked same for all
                    // accounts, the alert has not yet shown for this opt-in, and the screen is not
                    // loading.
                    if (
                        isMoveWorkflow &&
                        StopServiceManager.StopServiceManagerInstance.MailingAddress.IsSameAddressForAllAccounts &&
                        !IsMoveFlowPopupForAllAccountsOptedDisplayed &&
                        !IsScreenLoading
                        )
                    {
                        IsMoveFlowPopupForAllAccountsOptedDisplayed = true;
                        var dialog = ShowAlertDialog(AppResources.MailingAddressSameForAllSelectedWhileStartButNotOptedWhileStopInMove, "Please Note", "");
                        // A property setter cannot await, so the alert task is left running and
                        // the setter returns at once; the result of ConfigureAwait is not used.
                        dialog.ConfigureAwait(false);
                    }
                }

                // Turning the option off re-arms the alert, so it can show again the next time the
                // option is turned on.
                if(
                    IsMoveFlowPopupForAllAccountsOptedDisplayed &&
                    !isSameForAllAccounts
                    )
                {
                    IsMoveFlowPopupForAllAccountsOptedDisplayed = false;
                }
            }
        }

        /// <summary>
        /// Limits the all-accounts alert to one showing per opt-in; it is reset when
        /// IsSameForAllAccounts becomes false.
        /// </summary>
        public bool IsMoveFlowPopupForAllAccountsOptedDisplayed { get; set; }

        /// <summary>
        /// While true, this suppresses the all-accounts alert; nothing in this class assigns it.
        /// </summary>
        public bool IsScreenLoading { get; set; }
        /// <summary>
        /// Gets or sets IsSameAsServiceAddress.
        /// </summary>
        /// <value>Isface.</value>
        public bool IsSameAsServiceAddress
        {
            get
            {
                return this.isSameAsServiceAddress;
            }

            set
            {
                // Set raises change notification only when the value changes, but the code below
                // runs on every assignment, including a repeat of the current value.
                this.Set(ref this.isSameAsServiceAddress, value);
                if (isSameAsServiceAddress)
                {
                    if (!IsStopFlow)
                    {
                        // Editing is locked and the background greyed while the copied service
                        // address is shown.
                        this.IsServiceAddressEnabled = false;
                        this.Isbackground = Color.LightGray;

                        this.Line1.Value = StartServiceManager.Instance.ServiceAddress.Address;
                        this.Line2.Value = StartServiceManager.Instance.ServiceAddress.Address2;
                        this.City.Value = StartServiceManager.Instance.ServiceAddress.City;
                        this.ZipCode.Value = StartServiceManager.Instance.ServiceAddress.PostalCode;
                        // The region is set first because, for the United States entry, the
                        // DeliverySelectedItem setter swaps in a new CountrySelectedItem, and the
                        // "US" written two lines below must land on that new object.
                        this.DeliverySelectedItem = DeliveryRegions.FirstOrDefault(q => q == AppResources.UnitedStates);
                        // The copied address always gets state "WA" and country "US", whatever the
                        // service address holds.
                        this.StateSelectedItem.Value = "WA";
                        this.CountrySelectedItem.Value = "US";
                        this.CareOf.Value = string.Empty;
                        this.IsValidatedMailingAddressVisible = false;
                        // Validates the filled state; the method returns early only when the state
                        // value is null.
                        OnSelectingStateEditing();
                    }
                    else if (IsStopFlow)
                    {
                        this.IsServiceAddressEnabled = false;
                        this.Isbackground = Color.LightGray;

                        // Same steps as the start branch, but the address comes from
                        // StopServiceManager's service address.
                        this.Line1.Value = StopServiceManager.StopServiceManagerInstance.ServiceAddress.Address;
                        this.Line2.Value = StopServiceManager.StopServiceManagerInstance.ServiceAddress.Address2;
                        this.City.Value = StopServiceManager.StopServiceManagerInstance.ServiceAddress.City;
                        this.ZipCode.Value = StopServiceManager.StopServiceManagerInstance.ServiceAddress.PostalCode;
                        this.DeliverySelectedItem = DeliveryRegions.FirstOrDefault(q => q == AppResources.UnitedStates);
                        this.StateSelectedItem.Value = "WA";
                        this.CountrySelectedItem.Value = "US";
                        this.CareOf.Value = string.Empty;
                        this.IsValidatedMailingAddressVisible = false;
                        OnSelectingStateEditing();
                    }
                }
                else
                {
                    // Without a saved mailing address, the form is emptied and the pickers
                    // reloaded; with one, the current field values stay in place.
                    if (StartServiceManager.Instance == null 
                        || StartServiceManager.Instance.MailingAddress == null)
                    {
                        // Not awaited: the load starts and this setter carries on at once,
                        // replacing the field objects below.
                        OnLoadInitializerAsync(true).ConfigureAwait(false);

                        Line1 = new ValidatableObject<string>();
                        Line2 = new ValidatableObject<string>();
                        City = new ValidatableObject<string>();
                        ZipCode = new ValidatableObject<string>();
                        CareOf = new ValidatableObject<string>();
                        StateSelectedItem = new ValidatableObject<string>();
                    }
                    // Rules are added after any replacement above, so they attach to the current
                    // objects. The zip rules set here are the numeric ones.
                    AddValidationRulesToStreet();
                    AddValidationRulesToApt();
                    AddValidationRulesToCity();
                    AddValidationRulesToZipCode();
                    AddValidationRuleToSelectedState();
                    // Validates the state at once, so an empty state is flagged as soon as the
                    // option is turned off.
                    StateSelectedItem.Validate();
                    this.Isbackground = Color.Transparent;
                    this.IsServiceAddressEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets IsServiceAddressEnabled.
        /// </summary>
        /// <value>Isface.</value>
        public bool IsServiceAddressEnabled
        {
            get
            {
                return this.isServiceAddressEnabled;
            }

            set
            {
                this.Set(ref this.isServiceAddressEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets background.
        /// </summary>
        /// <value>IsDisbackground.</value>
        public Color Isbackground
        {
            get
            {
                return this.isbackground;
            }

            set
            {
                this.Set(ref this.isbackground, value);
                // Whatever value is assigned, the field ends up LightGray while
                // isSameAsServiceAddress is true and Transparent otherwise; this overwrite happens
                // after Set, directly on the field.
                if (isSameAsServiceAddress)
                {
                    this.isbackground = Color.LightGray;
                }
                else
                {
                    this.isbackground = Color.Transparent;
                }
            }
        }

        /// <summary>
        /// isbackground property value.
        /// </summary>
        private Color isbackground = Color.Transparent;

        /// <summary>
        /// Next Command
        /// </summary>
        public Command NextCommand { get; set; }

        /// <summary>
        /// Save For Later Command
        /// </summary>
        public Command SaveForLaterCommand { get; set; }

        /// <summary>
        /// Street editing validation command
        /// </summary>
        public ICommand ValidateStreetEditingCommand { get; set; }

        /// <summary>
        /// Apt editing validation command
        /// </summary>
        public ICommand ValidateAptEditingCommand { get; set; }

        /// <summary>
        /// City editing validation command
        /// </summary>
        public ICommand ValidateCityEditingCommand { get; set; }

        /// <summary>
        /// Zip code editing validation command
        /// </summary>
        public ICommand ValidateZipCodeEditingCommand { get; set; }

        /// <summary>
        /// Validate command
        /// </summary>
        public ICommand ValidateCommand { get; set; }

        /// <summary>
        /// Selected state validation command
        /// </summary>
        public ICommand ValidateStateSelectedItem { get; set; }

        /// <summary>
        /// Selected country validation command
        /// </summary>
        public ICommand ValidateCountrySelectedItem { get; set; }

        /// <summary>
        /// Gets or Sets isSelectButtonVisible
        /// </summary>
        public bool IsSelectButtonVisible
        {
            get
            {
                return isSelectButtonVisible;
            }

            set
            {
                this.Set(ref this.isSelectButtonVisible, value);
            }
        }

        /// <summary>
        /// Gets or Sets SelectedAddress
        /// </summary>
        public FormattedMailingAddress SelectedAddress
        {
            get
            {
                return selectedAddress;
            }

            set
            {
                this.Set(ref this.selectedAddress, value);
            }
        }

        /// <summary>
        /// Gets or Sets Mailingaddressitems
        /// </summary>
        public ObservableCollection<FormattedMailingAddress> Mailingaddressitems
        {
            get
            {
                return mailingaddressitems;
            }

            set
            {
                // The setter raises no change notification; the code updates this collection in
                // place with Clear and Add.
                mailingaddressitems = value;
            }
        }

        /// <summary>
        /// Gets or Sets MailingEnteredAddressItem
        /// </summary>
        public ObservableCollection<FormattedMailingAddress> MailingEnteredaddressitems
        {
            get
            {
                return mailingEnteredaddressitems;
            }

            set
            {
                mailingEnteredaddressitems = value;
            }
        }

        /// <summary>
        /// Gets or sets ListView Height
        /// </summary>
        public int ListViewHeight
        {
            get
            {
                return listViewHeight;
            }

            set
            {
                this.Set(ref this.listViewHeight, value);
            }
        }

        /// <summary>
        /// Gets or sets viewable item
        /// </summary>
        public bool IsValidatedMailingAddressVisible
        {
            get
            {
                return isValidatedMailingAddressVisible;
            }

            set
            {
                this.Set(ref this.isValidatedMailingAddressVisible, value);
            }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new Instance of the StartServiceMailingAddressViewModel class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="accountService">The account service.</param>
        /// <param name="addressService">The address service.</param>
        /// <param name="customerService">The customer service.</param>
        public StartServiceMailingAddressViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, 
                                                                                          IAddressService addressService, ICustomerService customerService) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.addressService = addressService;
            this.customerService = customerService;
            // The async handlers run inside async lambdas, which Command receives as plain
            // actions, so the command does not wait for them to finish.
            this.NextCommand = new Command(async () => await OnNextClickedAsync());
            this.SaveForLaterCommand = new Command(async () => await ExecuteSaveForLaterCommandAsync());
            this.ValidateCommand = new Command(OnValidateClicked);
            this.ValidateStreetEditingCommand = new Command(OnAddress1Editing);
            this.ValidateAptEditingCommand = new Command(OnAddress2Editing);
            this.ValidateCityEditingCommand = new Command(CityEditing);
            this.ValidateZipCodeEditingCommand = new Command(ZipCodeEditing);
            this.ValidateStateSelectedItem = new Command(OnSelectingStateEditing);
            this.ValidateCountrySelectedItem = new Command(OnSelectedCountryEditing);
            // This is null when App.SitecoreContent is null; ExecuteSaveForLaterCommandAsync then
            // falls back to empty strings.
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
        }
        #endregion

        #region Public Methods

        /// <summary>
        ///  Validate entry for property Address1.
        /// </summary>
        public void AddValidationRulesToStreet()
        {
            // Each call appends another required rule to the field; these rule methods do not
            // clear the rules already there.
            AddIsNullOrEmptyRule(address1, Constants.AddressRequiredMessage);
        }
        /// <summary>
        ///  Validate entry for property Address2.
        /// </summary>
        public void AddValidationRulesToApt()
        {
            // Line2 gets the same required rule and message as Line1.
            AddIsNullOrEmptyRule(address2, Constants.AddressRequiredMessage);
        }

        /// <summary>
        ///  Validate entry for property City.
        /// </summary>
        public void AddValidationRulesToCity()
        {
            AddIsNullOrEmptyRule(city, Constants.CityRequiredMessage);
        }
        /// <summary>
        ///  Validate entry for property state.
        /// </summary>
        public void AddValidationRuleToSelectedState()
        {
            AddIsNullOrEmptyRule(stateSelectedItem, Constants.StateRequiredMessage);
        }

        /// <summary>
        ///  Validate entry for property ZipCode.
        /// </summary>
        public void AddValidationRulesToZipCode()
        {
            // Cleared first, so switching between United States and foreign regions replaces the
            // zip rules instead of stacking them.
            zipcode.Validations.Clear();
            AddIsNullOrEmptyRule(zipcode, Constants.ZipCodeRequiredMessage);
            // Digits only: "98101" passes and "9810A" fails. An empty string passes this pattern
            // and is caught by the required rule instead.
            zipcode.Validations.Add(new RegexPatternMatchRule<string>
            {
                ValidationMessage = Constants.ZipCodeInvalidMessage,
                RegexPatternTobeMatched = "^[0-9]*$"
            });
            // The length bounds are the ServiceAddZipCode constants, the same ones the foreign
            // rule set uses.
            zipcode.Validations.Add(new RangeValidationRule<string>
            {
                ValidationMessage = Constants.ServiceAddZipCodeLengthErrorMessage,
                MaxLength = Constants.ServiceAddZipCodeMaxLength,
                MinimumLength = Constants.ServiceAddZipCodeMinimumLength
            });
        }

        public void AddValidationRulesToZipCodeForeign()
        {
            zipcode.Validations.Clear();
            AddIsNullOrEmptyRule(zipcode, Constants.ZipCodeRequiredMessage);
            // Letters and digits only, with no spaces or hyphens: "SW1A1AA" passes and "SW1A 1AA"
            // fails.
            zipcode.Validations.Add(new RegexPatternMatchRule<string>
            {
                ValidationMessage = Constants.ZipCodeInvalidMessage,
                RegexPatternTobeMatched = "^[A-Za-z0-9]*$"
            });
            zipcode.Validations.Add(new RangeValidationRule<string>
            {
                ValidationMessage = Constants.ServiceAddZipCodeLengthErrorMessage,
                MaxLength = Constants.ServiceAddZipCodeMaxLength,
                MinimumLength = Constants.ServiceAddZipCodeMinimumLength
            });
        }

        /// <summary>
        /// Used for foreign, military and general-delivery regions in place of the state rule; each
        /// call appends another rule.
        /// </summary>
        public void AddValidationRuleToSelectedCountry()
        {
            AddIsNullOrEmptyRule(countrySelectedItem, Constants.CountryRequiredMessage);
        }

        /// <summary>
        /// Adds an empty check to the supplied field
        /// </summary>
        /// <param name="fieldToBeValidated">Field which needs validation</param>
        /// <param name="validationMessage">Error message which needs to be displayed</param>
        private void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        /// <summary>
        /// Address1 Editing
        /// </summary>
        public void OnAddress1Editing()
        {
            address1.Validate();
        }

        /// <summary>
        /// Address2 Editing
        /// </summary>
        public void OnAddress2Editing()
        {
            address2.Validate();
        }


        /// <summary>
        /// City Editing
        /// </summary>
        public void CityEditing()
        {
            city.Validate();
        }

        /// <summary>
        /// Zipcode Editing
        /// </summary>
        public void ZipCodeEditing()
        {
            // The result follows the zip rules last installed: numeric for United States region
            // types and alphanumeric for the others.
            zipcode.Validate();
        }

        /// <summary>
        /// Selecting state Editing
        /// </summary>
        public void OnSelectingStateEditing()
        {
            // Nothing is checked until a state has been picked; a null value returns before
            // validation.
            if (stateSelectedItem.Value == null) return;
            // A non-empty value on an object with no rules, such as one just created by the region
            // setter, gets the required rule before validating.
            if (!string.IsNullOrEmpty(StateSelectedItem.Value) && stateSelectedItem.Validations.Count == 0)
            {
                AddValidationRuleToSelectedState();
            }
            stateSelectedItem.Validate();
        }

        /// <summary>
        /// Selecting Country Editing
        /// </summary>
        public void OnSelectedCountryEditing()
        {
            // Same pattern as the state check: skip on null, and add the rule when a value exists
            // but no rules do.
            if (countrySelectedItem.Value == null) return;
            if (!string.IsNullOrEmpty(CountrySelectedItem.Value) && countrySelectedItem.Validations.Count == 0)
            {
                AddValidationRuleToSelectedCountry();

            }
            countrySelectedItem.Validate();
        }

        /// <summary>
        /// ValidateCommand Clicked
        /// </summary>
        public async void OnValidateClicked()
        {
            // This is async void, so the catch below is the only handler for exceptions thrown
            // here; they are logged and not shown to the user.
            try
            {
                // Both lists are emptied and the select button hidden before checking, so a failed
                // check leaves no earlier address to pick.
                Mailingaddressitems.Clear();
                MailingEnteredaddressitems.Clear();
                IsSelectButtonVisible = false;
                // With the service address copied in, the picker for the chosen region is checked
                // as well; the general field checks below run in either case.
                if (IsSameAsServiceAddress)
                {
                    address1.Validate();
                    address2.Validate();
                    city.Validate();
                    zipcode.Validate();
                    switch (GetDeliveryType())
                    {
                        case DeliveryRegionType.Foriegn:
                        case DeliveryRegionType.Military:
                        case DeliveryRegionType.GeneralDelivery:

                            countrySelectedItem.Validate();
                            break;
                        default:
                            stateSelectedItem.Validate();
                            break;
                    }
                }
                address1.Validate();
                address2.Validate();
                city.Validate();
                zipcode.Validate();
                // Only Line1, City and ZipCode decide whether the address goes further; Line2's
                // result is not read here.
                if (address1.IsValid == true)
                {
                    if (city.IsValid == true)
                    {
                        if (zipcode.IsValid == true)
                        {
                            MailingAddressModel mailingAddressInfo = new MailingAddressModel();
                            mailingAddressInfo.address1 = address1.Value;
                            mailingAddressInfo.address2 = address2.Value;
                            mailingAddressInfo.city = city.Value;
                            mailingAddressInfo.postalCode = zipcode.Value;
                            mailingAddressInfo.stateOrProvince = stateSelectedItem.Value;
                            DeliveryRegionType deliveryTypes = GetDeliveryType();
                            // The save-for-later button appears as soon as the three fields pass,
                            // before the server answers.
                            this.IsSaveForLaterButtonVisible = true;
                            if (deliveryTypes == DeliveryRegionType.Foriegn || deliveryTypes == DeliveryRegionType.Military
                                || deliveryTypes == DeliveryRegionType.GeneralDelivery)
                            {
                                // For foreign, military and general-delivery regions, the address
                                // is sent when the country has a value or its validation passed;
                                // otherwise the country error is shown.
                                if (countrySelectedItem.Value != null || countrySelectedItem.IsValid == true)
                                {
                                    mailingAddressInfo.country = countrySelectedItem.Value;
                                    await this.SendValidatedDetailsToServer(mailingAddressInfo);
                                }
                                else
                                {
                                    countrySelectedItem.Validate();
                                    this.IsActivityInProgress = false;
                                }
                            }
                            else
                            {
                                // For United States region types the state must pass; the country
                                // is then fixed to "US" before sending.
                                if (stateSelectedItem.IsValid == true)
                                {
                                    this.CountrySelectedItem.Value = "US";
                                    mailingAddressInfo.country = countrySelectedItem.Value;
                                    await this.SendValidatedDetailsToServer(mailingAddressInfo);
                                }
                                else
                                {
                                    stateSelectedItem.Validate();
                                    this.IsActivityInProgress = false;
                                }
                            }

                            // The return skips the checks below, which run only when one of the
                            // three gating fields failed.
                            return;
                        }
                    }
                }
                address1.Validate();
                address2.Validate();
                city.Validate();
                zipcode.Validate();
                var deliveryType = GetDeliveryType();
                // The picker the region does not use is replaced with a fresh object, and only the
                // used one is validated, so only its error shows.
                if (deliveryType == DeliveryRegionType.Foriegn || deliveryType == DeliveryRegionType.Military || deliveryType == DeliveryRegionType.GeneralDelivery)
                {
                    StateSelectedItem = new ValidatableObject<string>();
                    countrySelectedItem.Validate();
                }
                else
                {
                    CountrySelectedItem = new ValidatableObject<string>();
                    stateSelectedItem.Validate();
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnValidateClicked");
            }
        }

        /// <summary>
        /// Send Data for Validation on Server
        /// </summary>
        /// <param name="mailingAddressInfo"></param>
        /// <returns></returns>
        private async Task SendValidatedDetailsToServer(MailingAddressModel mailingAddressInfo)
        {
            try
            {
                // Connectivity is turned into one of two resource strings and then compared back
                // against the not-connected string.
                string isConnected = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (isConnected == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);

                }
                else if (IsSameAsServiceAddress)
                {
                    // A copied service address skips server validation: the field values go
                    // straight into the manager and the flow moves on.
                    UpdateMailingAddressInfo mailingaddress = new UpdateMailingAddressInfo();
                    mailingaddress.DeliveryRegion = deliverySelectedItem;
                    mailingaddress.line_1 = address1.Value;
                    mailingaddress.line_2 = address2.Value;
                    mailingaddress.city = city.Value;
                    mailingaddress.postal_code = zipcode.Value;
                    mailingaddress.state = stateSelectedItem.Value;
                    mailingaddress.country = countrySelectedItem.Value;
                    mailingaddress.IsSameAsServiceAddress = this.IsSameAsServiceAddress;
                    mailingaddress.IsSameAddressForAllAccounts = this.IsSameForAllAccounts;
                    mailingaddress.IsSameAddressForAllAccounts = this.IsSameForAllAccounts;
                    this.IsValidatedMailingAddressVisible = false;
                    // IsStopFlow picks the manager and the next page: StartServiceManager with
                    // StartServiceAccountAdditionsPage, or StopServiceManager with
                    // StopServiceSummaryPage.
                    if (!IsStopFlow)
                    {
                        
                        StartServiceManager.Instance.MailingAddress = mailingaddress;
                        await this.navigationService.NavigateToAsync("StartServiceAccountAdditionsPage");
                    }
                    else
                    {
                        StopServiceManager.StopServiceManagerInstance.MailingAddress = mailingaddress;
                        await this.navigationService.NavigateToAsync("StopServiceSummaryPage");

                    }
                }
                else
                {
                    try 
                    {
                        // Foreign, military and general-delivery addresses are not sent to the
                        // address service; only the entered address is listed.
                        var deliveryTypes = GetDeliveryType();
                        if (deliveryTypes == DeliveryRegionType.Foriegn || deliveryTypes == DeliveryRegionType.Military
                                    || deliveryTypes == DeliveryRegionType.GeneralDelivery)
                        {
                            this.Mailingaddressitems.Clear();
                            this.MailingEnteredaddressitems.Clear();
                            UpdateMailingAddressInfo enteredmailingaddress = new UpdateMailingAddressInfo() { line_1 = this.Line1.Value, line_2 = this.Line2.Value, city = this.City.Value, postal_code = this.ZipCode.Value, state = this.StateSelectedItem.Value, country = this.CountrySelectedItem.Value };

                            // Only City is trimmed. For example, "12 Main St", "Apt 4", "
                            // Springfield ", "WA" and "98501" give "12 Main St Apt 4, Springfield,
                            // WA 98501", and a null part becomes an empty string.
                            this.MailingEnteredaddressitems.Add(new FormattedMailingAddress() { MailingAddressInfo = enteredmailingaddress, FormattedEnteredmailingAddress = this.Line1.Value + " " + this.Line2.Value + ", " + this.City.Value.Trim() + ", " + this.StateSelectedItem.Value + " " + this.ZipCode.Value });
                            ListViewHeight = 40;
                            IsValidatedMailingAddressVisible = true;
                        }
                        else
                        {

                            // United States region types go to the address service with the values
                            // in mailingAddressInfo, which OnValidateClicked built.
                            ValidateMailingAddressResponse response = await addressService.MailingValidateAddress(mailingAddressInfo.address1, mailingAddressInfo.address2, mailingAddressInfo.city, mailingAddressInfo.postalCode, mailingAddressInfo.stateOrProvince, mailingAddressInfo.country);
                            // A null response and an isValid of false both count as an invalid
                            // address.
                            if (response != null && response.isValid)
                            {
                                MailingAddressModel address = response.address;
                                this.Mailingaddressitems.Clear();
                                this.MailingEnteredaddressitems.Clear();
                                UpdateMailingAddressInfo ValidatedMailingaddress = new UpdateMailingAddressInfo() { line_1 = address.address1, line_2 = address.address2, city = address.city, postal_code = address.postalCode, state = address.stateOrProvince, country = address.country };
                                // The service's address goes into Mailingaddressitems and the
                                // typed address into MailingEnteredaddressitems; after the clears
                                // above, each list holds exactly one entry.
                                this.Mailingaddressitems.Add(new FormattedMailingAddress() { MailingAddressInfo = ValidatedMailingaddress, FormattedmailingAddress = ValidatedMailingaddress.line_1 + " " + ValidatedMailingaddress.line_2 + ", " + ValidatedMailingaddress.city + ", " + ValidatedMailingaddress.state + " " + ValidatedMailingaddress.postal_code });

                                UpdateMailingAddressInfo enteredmailingaddress = new UpdateMailingAddressInfo() { line_1 = this.Line1.Value, line_2 = this.Line2.Value, city = this.City.Value, postal_code = this.ZipCode.Value, state = this.StateSelectedItem.Value, country = this.CountrySelectedItem.Value };

                                this.MailingEnteredaddressitems.Add(new FormattedMailingAddress() { MailingAddressInfo = enteredmailingaddress, FormattedEnteredmailingAddress = this.Line1.Value + " " + this.Line2.Value + ", " + this.City.Value.Trim() + ", " + this.StateSelectedItem.Value + " " + this.ZipCode.Value });
                                ListViewHeight = 40;
                                IsValidatedMailingAddressVisible = true;
                                this.IsActivityInProgress = false;
                            }
                            else
                            {
                                // The alert task is discarded rather than awaited, so the method
                                // moves on to the final busy-flag reset at once.
                                _ = this.ShowAlertDialog("Your mailing address is invalid. Please try again.", "", "");
                            }
                        }
                    }
                    catch (HttpRequestExceptionEx ex)
                    {
                        // A 404 status is reported as an invalid address. Other statuses show the
                        // server's message when the error body carried one, and a generic message
                        // otherwise.
                        if (ex.HttpCode == HttpStatusCode.NotFound)
                        {
                            await this.ShowAlertDialog("Your mailing address is invalid. Please try again.", "", "");
                        }
                        else
                        {
                            string errorMessage = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                            await this.ShowAlertDialog(errorMessage, "", "");
                        }
                    }
                    catch(Exception ex)
                    {
                        // Any other failure during validation is logged and then shown as the
                        // generic system-issue message.
                        App.Telemetry.Error(ex, this.GetType(), "SendValidatedDetailsToServer");
                        await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                    }
                   

                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                // These outer handlers cover the connectivity check and the direct-save branch,
                // which the inner try does not enclose.
                string errorMessage = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await this.ShowAlertDialog(errorMessage, "", "");
            }
            catch (Exception ex)
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                App.Telemetry.Error(ex, this.GetType(), "SendValidatedDetailsToServer");
            }
            // Reached on every path that does not throw from a catch, clearing the busy flag even
            // where a branch already did so.
            this.IsActivityInProgress = false;

        }

        /// <summary>
        /// Next Button Clicked
        /// </summary>
        public async Task OnNextClickedAsync()
        {
            // Next goes through the same path as save-for-later, with false, so it navigates
            // instead of saving a draft.
            await OnDoneAsync(false);
        }

        /// <summary>
        /// Save For Later Command Clicked
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteSaveForLaterCommandAsync()
        {
            // Save-for-later needs an address picked from the lists. Otherwise the Sitecore texts
            // are shown, or empty strings when that content is missing.
            if (SelectedAddress != null)
            {
                await OnDoneAsync(true);
            }
            else
            {
                await ShowAlertDialog(SitecoreContent?.SelectAddressText ?? string.Empty, SitecoreContent?.SorryText ?? string.Empty, "");

            }
            
        }

        /// <summary>
        /// OnDone
        /// </summary>
        /// <returns></returns>
        public async Task OnDoneAsync(bool IsSaveForLaterButtonClicked)
        {
            // Uses the same three-field gate as OnValidateClicked. SelectedAddress is read without
            // a null check, so callers must have set it; ExecuteSaveForLaterCommandAsync checks
            // this before calling.
            if (address1.IsValid == true)
            {
                if (city.IsValid == true)
                {
                    if (zipcode.IsValid == true)
                    {
                        UpdateMailingAddressInfo mailingaddress = new UpdateMailingAddressInfo();
                        // Care-of, region and both option flags are written onto the picked
                        // address's info object, which is then stored as is.
                        SelectedAddress.MailingAddressInfo.care_of = this.careOf.Value;
                        SelectedAddress.MailingAddressInfo.DeliveryRegion = deliverySelectedItem;
                        SelectedAddress.MailingAddressInfo.IsSameAsServiceAddress = IsSameAsServiceAddress;
                        SelectedAddress.MailingAddressInfo.IsSameAddressForAllAccounts = IsSameForAllAccounts;
                        if (IsSaveForLaterButtonClicked)
                        {
                            // Save-for-later stores the address on StartServiceManager and saves a
                            // draft; IsStopFlow is consulted only on the Next path.
                            StartServiceManager.Instance.MailingAddress = SelectedAddress.MailingAddressInfo;
                            await SaveForLaterAsync();
                        }
                        else
                        {
                            if (!IsStopFlow)
                            {
                                StartServiceManager.Instance.MailingAddress = SelectedAddress.MailingAddressInfo;
                                await this.navigationService.NavigateToAsync("StartServiceAccountAdditionsPage");
                            }
                            else
                            {
                                StopServiceManager.StopServiceManagerInstance.MailingAddress = SelectedAddress.MailingAddressInfo;
                                await this.navigationService.NavigateToAsync("StopServiceSummaryPage");

                            }
                        }

                        return;
                    }
                }
            }
            // If any gating field failed, nothing is stored, and all fields including state are
            // validated so their errors show.
            address1.Validate();
            address2.Validate();
            city.Validate();
            zipcode.Validate();
            stateSelectedItem.Validate();
        }

        /// <summary>
        /// Save For Later Clicked
        /// </summary>
        /// <returns></returns>
        public async Task SaveForLaterAsync()
        {
            IsActivityInProgress = true;
            // The page name is handed to the draft handler. Exceptions are not caught here and
            // reach the caller.
            bool isSucess = await ApplicationDraftsHandler.Instance(this.customerService).SaveForLaterAsync("StartServiceMailingAddressPage");
            IsActivityInProgress = false;

            if (isSucess)
            {
                await this.navigationService.NavigateToAsync("ManageApplicationsPage", true);
            }
            else
            {
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");

            }
        }


        /// <summary>
        /// OnLoadInitializerAsync
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            // The outer finally clears the busy flag on every exit, including the early returns in
            // the catches.
            try
            {
                try
                {
                    string isConnected = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                    if (isConnected == AppResources.NetworkNotConnected)
                    {
                        await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                        return;
                    }
                    // Without an auth token nothing loads, and no defaults are set.
                    if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                    {
                        this.IsActivityInProgress = true;

                        await this.GetCountries(true);
                        // The region is set before the state so the United States rules are in
                        // place; setting it also replaces CountrySelectedItem.
                        DeliverySelectedItem = DeliveryRegions.FirstOrDefault(q => q == AppResources.UnitedStates);
                        // First throws when States has no "WA" entry. GetCountries adds "WA" only
                        // when the list is empty; if it throws, the general catch logs it and
                        // shows an error alert with an empty message.
                        StateSelectedItem.Value = States.Where(x => x.Equals(("WA"))).First().ToString();
                        this.IsActivityInProgress = false;
                    }
                    
                }
                catch (HttpRequestExceptionEx ex)
                {
                    this.IsActivityInProgress = false;
                    string errorMessage = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                    await this.ShowAlertDialog(errorMessage, AppResources.Error, "");
                    return;
                }
                catch (System.Exception ex)
                {
                    App.Telemetry.Error(ex, this.GetType(), "OnLoadInitializerAsync");
                    this.IsActivityInProgress = false;
                    await this.ShowAlertDialog("", AppResources.Error, "");
                    return;
                }
            }
            finally
            {
                this.IsActivityInProgress = false;
            }


        }

        /// <summary>
        /// Binding the countries.
        /// </summary>
        /// <returns>The binding country picker.</returns>
        /// <param name="useCache">If set to <c>true</c> use cache.</param>
        public async Task GetCountries(bool useCache = true)
        {
            // Both lookups pass the stored auth token, and only the dictionary keys are used.
            Dictionary<string, string> countryResponse = await addressService.GetCountry(App.Locator.CredentialsService.AuthToken, useCache);
            Dictionary<string, string> stateResponse = await addressService.GetStates(App.Locator.CredentialsService.AuthToken, useCache);

            // Both lists are cleared before filling, so repeated calls replace the entries instead
            // of appending to them.
            this.States.Clear();
            this.Country.Clear();

            foreach (var item in countryResponse)
            {
                if (item.Key != null)
                {
                    this.Country.Add(item.Key);
                }
            }
            
            foreach (var item in stateResponse)
            {
                this.States.Add(item.Key);
            }

            // These fallbacks keep the pickers non-empty, so the "WA" lookups elsewhere find a
            // match when the service returned no states.
            if (States.Count == 0)
            {
                this.States.Add("WA");
            }

            if (Country.Count == 0)
            {
                this.country.Add("US");
            }
        }

        /// <summary>
        /// Resets the page asynchronous.
        /// </summary>
        public async Task ResetPageAsync()
        {
            // Objects are replaced before rules are added, since the rule methods act on the
            // backing fields these setters just updated.
            this.Line1 = new ValidatableObject<string>();
            this.Line2 = new ValidatableObject<string>();
            this.City = new ValidatableObject<string>();
            this.ZipCode = new ValidatableObject<string>();
            this.StateSelectedItem = new ValidatableObject<string>();
            States = new ObservableCollection<string>();
            Country = new ObservableCollection<string>();
            DeliveryRegions = new List<string>();
            this.CareOf = new ValidatableObject<string>();
            this.CountrySelectedItem = new ValidatableObject<string>();
            this.AddValidationRulesToStreet();
            this.AddValidationRulesToApt();
            this.AddValidationRulesToCity();
            this.AddValidationRuleToSelectedState();
            this.AddValidationRulesToZipCode();
            // The region list is reloaded after being emptied above; GetDeliveryType depends on
            // its order.
            DeliveryRegions = DeliveryRegionLoad.LoadDeliveryRegionTypes();
            this.Isbackground = Color.Transparent;
            this.IsServiceAddressEnabled = false;
            // This assignment runs the setter's unchecked branch even when the value is already
            // false. It re-enables editing, and with no saved mailing address it starts its own
            // unawaited load and replaces the field objects again.
            this.IsSameAsServiceAddress = false;
            // Also re-arms the all-accounts alert if it had already been shown.
            this.IsSameForAllAccounts = false;
           // Reloads the pickers and sets the United States region and "WA" as defaults when an
           // auth token exists.
           await  this.OnLoadInitializerAsync(true);

        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Maps the selected entry's position in DeliveryRegions to a region type: 0 standard US, 1
        /// PO box, 2 PMB, 3 foreign, 4 military, 5 general delivery. A null or unlisted selection
        /// gives IndexOf -1, which keeps the UnitedStatesStandard default, as does any index above
        /// 5.
        /// </summary>
        private DeliveryRegionType GetDeliveryType()
        {
            DeliveryRegionType DeliveryTypes = DeliveryRegionType.UnitedStatesStandard;
            try
            {
                switch (DeliveryRegions.IndexOf(deliverySelectedItem))
                {
                    case 0:
                        DeliveryTypes = DeliveryRegionType.UnitedStatesStandard;
                        break;
                    case 1:
                        DeliveryTypes = DeliveryRegionType.POBox;
                        break;
                    case 2:
                        DeliveryTypes = DeliveryRegionType.PMB;
                        break;
                    case 3:
                        DeliveryTypes = DeliveryRegionType.Foriegn;
                        break;
                    case 4:
                        DeliveryTypes = DeliveryRegionType.Military;
                        break;
                    case 5:
                        DeliveryTypes = DeliveryRegionType.GeneralDelivery;
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "GetDeliveryType");
            }
            return DeliveryTypes;
        }

        // Restores the mailing address of a resumed application
        public async void IsApplicationResumed()
        {
            
            // This is async void, so failures are only logged by the catch below, and a failure
            // stops the remaining restore steps.
            try
            {
                // Restores only when StartServiceManager holds a mailing address; the stop
                // manager's address is not read here.
                if (StartServiceManager.Instance != null && StartServiceManager.Instance.MailingAddress != null)
                {
                    await this.GetCountries(true);
                    // Regions are reloaded before the selection because the saved region is looked
                    // up by value in this list.
                    DeliveryRegions = DeliveryRegionLoad.LoadDeliveryRegionTypes();
                    if (StartServiceManager.Instance.MailingAddress.DeliveryRegion != null)
                    {
                        // First throws when the saved region is missing from the list. Setting the
                        // region here also replaces the state or country object before the values
                        // below are written.
                        DeliverySelectedItem = DeliveryRegions.Where(x => x.Equals(StartServiceManager.Instance.MailingAddress.DeliveryRegion)).First().ToString();
                    }
                    this.CareOf.Value = StartServiceManager.Instance.MailingAddress.care_of;
                    this.Line1.Value = StartServiceManager.Instance.MailingAddress.line_1;
                    this.Line2.Value = StartServiceManager.Instance.MailingAddress.line_2;
                    this.City.Value = StartServiceManager.Instance.MailingAddress.city;
                    this.ZipCode.Value = StartServiceManager.Instance.MailingAddress.postal_code;
                    // The saved state is looked up in States, and a value absent from the list
                    // throws like the region lookup. Without a saved state, "WA" is used.
                    if (StartServiceManager.Instance.MailingAddress.state != null)
                    {
                        StateSelectedItem.Value = States.Where(x => x.Equals(StartServiceManager.Instance.MailingAddress.state)).First().ToString();
                    }
                    else
                    {
                        StateSelectedItem.Value = States.Where(x => x.Equals(("WA"))).First().ToString();
                    }
                    // Flags are applied last. True copies the service address over the restored
                    // lines; false keeps them, because a mailing address exists, and appends the
                    // field rules.
                    this.IsSameAsServiceAddress = StartServiceManager.Instance.MailingAddress.IsSameAsServiceAddress;
                    // This may show the all-accounts alert unless IsScreenLoading is true.
                    this.IsSameForAllAccounts = StartServiceManager.Instance.MailingAddress.IsSameAddressForAllAccounts;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "IsApplicationResumed");
            }
        }

        #endregion
    }
}
