/*
 * Lets the customer type a service address, checks it against the address service and choose one
 * of up to five matches before continuing the start-service application. OnValidateClickedAsync
 * validates the form fields, copies them into OutageInfo and calls
 * SendValidatedDetailsToServerAsync. That call rebuilds ServiceAddressItems and sizes the list
 * through ListViewHeight. The view binds to SelectedAddress, which ExecuteNextCommandAsync and
 * ExecuteSaveForLaterCommandAsync store in StartServiceManager. When the page appears with a
 * service address already in StartServiceManager, IsApplicationResumed refills the fields from it.
 * The view hooks ResetSelectedCellEvent and ScrollToValidatedVerifyAddressListView to clear its
 * selection and scroll to the results.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Adds validation, match listing, selection and draft saving on top of the
    /// ServiceAddressAutocomplete base.
    /// </summary>
    public class StartServiceServiceAddressViewModel : ServiceAddressAutocomplete
    {
        readonly IAccountService accountService;
        readonly ICustomerService customerService;
        readonly IAddressService addressService;

        bool isApplicationResumed;
        private PartialStartServiceApplicationItem sitecoreContent;
        bool isVerifyNearByAddressVisible;
        FormattedServiceAddress selectedAddress;

        /// <summary>
        /// Created once and filled in place; the setter raises no change notification, so this
        /// class clears and refills this same instance.
        /// </summary>
        private ObservableCollection<FormattedServiceAddress> serviceaddressitems = new ObservableCollection<FormattedServiceAddress>();
        /// <summary>
        /// Height of the match list, derived from the match count; zero collapses it.
        /// </summary>
        private int listViewHeight;

        /// <summary>
        /// Each command wraps an async handler in a lambda; rules for the four fields are added
        /// once here and again whenever ResetFields replaces the field objects.
        /// </summary>
        public StartServiceServiceAddressViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService,IAccountService accountService, ICustomerService customerService, IAddressService addressService) : base(navigationService, dialogService, addressService)
        {
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.dialogService = dialogService;
            this.addressService = addressService;
            this.customerService = customerService;

            ValidateCommand = new Command(async () => await this.OnValidateClickedAsync());
            ValidateStreetEditingCommand = new Command(async () => await this.OnAddress1EditingAsync());
            ValidateAptEditingCommand = new Command(this.OnAddress2Editing);
            ValidateCityEditingCommand = new Command(this.CityEditing);
            ValidateZipCodeEditingCommand = new Command(this.ZipCodeEditing);


            NextButtonCommand = new Command(async () => await this.ExecuteNextCommandAsync());
            SaveForLaterCommand = new Command(async () => await this.ExecuteSaveForLaterCommandAsync());
            this.SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
            AddValidationRulesToStreet();
            AddValidationRulesToApt();
            AddValidationRulesToCity();
            AddValidationRulesToZipCode();
        }

        /// <summary>
        /// Holds the form values that passed validation; SendValidatedDetailsToServerAsync reads
        /// its Line1, Line2, City and ZipOrPostalCode for the service call.
        /// </summary>
        private LegacyAddressInfo OutageInfo = new LegacyAddressInfo();

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // Runs after the base appearing logic so a resumed address written into the fields is
            // not followed by further base work.
            IsApplicationResumed();
        }

        public override async Task OnAddress1EditingAsync()
        {
            await base.OnAddress1EditingAsync();
        }

        /// <summary>
        /// Appends an IsNotNullOrEmptyRule with the given message to the field's rule list.
        /// </summary>
        private void AddIsNullOrEmptyRule(Validations.ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new Validations.Common.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = validationMessage
            });
        }


        /// <summary>
        /// All four fields are validated so every error message shows at once.
        /// </summary>
        public async Task OnValidateClickedAsync()
        {
            IsActivityInProgress = true;
            address1.Validate();
            address2.Validate();
            city.Validate();
            zipcode.Validate();
            IsVerifyNearByAddressVisible = false;
            // Only street, city and zip gate the request; the second line is validated for display
            // but may be invalid or empty without blocking the request.
            if (!address1.IsValid.GetValueOrDefault() || !city.IsValid.GetValueOrDefault() || !zipcode.IsValid.GetValueOrDefault())
            {
                IsActivityInProgress = false;
                // Runs validation again before returning, keeping the messages in view after the
                // early exit.
                address1.Validate();
                address2.Validate();
                city.Validate();
                zipcode.Validate();
                return;
            }
            // Copies the field values into OutageInfo, which SendValidatedDetailsToServerAsync
            // reads.
            OutageInfo.Line1 = address1.Value;
            OutageInfo.Line2 = address2.Value;
            OutageInfo.City = city.Value;
            OutageInfo.ZipOrPostalCode = zipcode.Value;
            await SendValidatedDetailsToServerAsync();
        }
        /// <summary>
        /// Treats the application as resumed only when StartServiceManager holds a service address
        /// with a non-empty street line.
        /// </summary>
        public void IsApplicationResumed()
        {
            if (StartServiceManager.Instance != null)
            {
                if (!string.IsNullOrEmpty(StartServiceManager.Instance.ServiceAddress?.Address))
                {
                    isApplicationResumed = true;
                    // The fields are rebuilt before filling them so the saved values start from
                    // fresh objects with their rules attached, and earlier results are cleared.
                    ResetFields();
                    this.Line1.Value = StartServiceManager.Instance.ServiceAddress.Address;
                    this.Line2.Value = StartServiceManager.Instance.ServiceAddress.Address2;
                    this.City.Value = StartServiceManager.Instance.ServiceAddress.City;
                    this.ZipCode.Value = StartServiceManager.Instance.ServiceAddress.PostalCode;
                    return;
                }
                else
                {
                    isApplicationResumed = false;
                }
            }
            else
            {
                isApplicationResumed = false;
            }
            
        }

        /// <summary>
        /// Replaces the four field objects, re-adds their rules, and clears and hides any earlier
        /// matches.
        /// </summary>
        public void ResetFields()
        {
            this.Line1 = new Validations.ValidatableObject<string>();
            this.Line2 = new Validations.ValidatableObject<string>();
            this.City = new Validations.ValidatableObject<string>();
            this.ZipCode = new Validations.ValidatableObject<string>();
            // New ValidatableObject instances start with no rules, so these calls must follow the
            // replacements or validation would have nothing to check.
            AddValidationRulesToStreet();
            AddValidationRulesToApt();
            AddValidationRulesToCity();
            AddValidationRulesToZipCode();

            ServiceAddressItems.Clear();
            SuggestedAddresses.Clear();
            IsVerifyNearByAddressVisible = false;
        }
        /// <summary>
        /// Replaces the four field objects and empties both lists. Unlike ResetFields, it adds no
        /// rules and leaves the visibility flag as it is.
        /// </summary>
        public void ResetPage()
        {
            this.Line1 = new Validations.ValidatableObject<string>();
            this.Line2 = new Validations.ValidatableObject<string>();
            this.City = new Validations.ValidatableObject<string>();
            this.ZipCode = new Validations.ValidatableObject<string>();
            SuggestedAddresses.Clear();
            ServiceAddressItems.Clear();
        }

        /// <summary>
        /// Callers set IsActivityInProgress first; every exit path here turns it off.
        /// </summary>
        private async Task SendValidatedDetailsToServerAsync()
        {
            try
            {
                // Old matches, suggestions and the selection are dropped first so a failed search
                // cannot leave stale choices selectable.
                ServiceAddressItems.Clear();
                SuggestedAddresses.Clear();
                // Lets the view clear its highlighted row, since SelectedAddress is nulled in
                // code.
                ResetSelectedCellEvent?.Invoke(this,EventArgs.Empty);
                SelectedAddress = null;
                var connectivity = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (connectivity == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    this.ListViewHeight = 0;
                    IsActivityInProgress = false;
                    return;
                }

                // The four values come from OutageInfo, which OnValidateClickedAsync filled.
                var response = await this.addressService.ValidateAddress(OutageInfo.Line1, OutageInfo.Line2, OutageInfo.City, OutageInfo.ZipOrPostalCode);
                List<VerifyAddressResponse> verifyAddressResponse = response?.ServiceAddresses;
                if (verifyAddressResponse != null && verifyAddressResponse.Count > 0)
                {
                    // One to five matches are listed. A larger count only shows a message and
                    // leaves the list empty with zero height.
                    if (verifyAddressResponse.Count <= 5)
                    {
                        foreach (var item in verifyAddressResponse)
                        {
                            ServiceAddress addresses = new ServiceAddress
                            {
                                Address = item.address1.Trim(),
                                Address2 = item.address2?.Trim(),
                                City = item.city,
                                PostalCode = item.postalCode,
                                PremiseId = item.premiseId,
                                DeviceLocationId = item.deviceLocationId
                            };
                            // Display text omits the second line when empty, for example "12 Oak
                            // St, Springfield, 62701" or "12 Oak St Apt 4, Springfield, 62701".
                            string address2 = string.Empty;

                            if (string.IsNullOrEmpty(addresses.Address2))
                            {
                                address2 = addresses.Address + ", " + addresses.City + ", " + addresses.PostalCode;
                            }
                            else
                            {
                                address2 = addresses.Address + " " + addresses.Address2 + ", " + addresses.City + ", " + addresses.PostalCode;
                            }

                            ServiceAddressItems.Add(new FormattedServiceAddress()
                            {
                                ServiceAddressInfo = addresses,
                                FormattedAddress = address2
                            });
                        }
                        // Each row is given 40 units, plus 20 on iOS; three matches give 140 on
                        // iOS and 120 elsewhere.
                        int tempViewHeight = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? 20 : 0;
                        ListViewHeight = (verifyAddressResponse.Count * 40) + tempViewHeight;
                        IsVerifyNearByAddressVisible = true;
                        IsActivityInProgress = false;
                        // Raised after the list is filled and sized so the view can scroll the
                        // matches into sight.
                        ScrollToValidatedVerifyAddressListView?.Invoke(this,EventArgs.Empty);
                    }
                    else
                    {
                        // The section is still made visible, but the list stays collapsed at zero
                        // height.
                        IsVerifyNearByAddressVisible = true;
                        await ShowAlertDialog(AppResources.StartServiceMorethan5AddressesFoundMessage, "", "");
                        this.ListViewHeight = 0;
                        IsActivityInProgress = false;
                    }
                }
                else
                {
                    // An empty or missing result list shows an alert asking the user to check the
                    // entry and try again.
                    IsVerifyNearByAddressVisible = true;
                    await ShowAlertDialog("Not finding the address you're looking for? Please check your entry and try again or call Customer Service at 1-800-555-0100", "", "");
                    this.ListViewHeight = 0;
                    IsActivityInProgress = false;
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                // Service errors show the server message when present. Every exit collapses the
                // list and stops the spinner.
                string message = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await ShowAlertDialog(message, "", "");
                this.ListViewHeight = 0;
                IsActivityInProgress = false;
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                App.Telemetry.Error(ex, this.GetType(), nameof(SendValidatedDetailsToServerAsync));
                this.ListViewHeight = 0;
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Next needs a selected match; the chosen address goes to StartServiceManager before
        /// navigating.
        /// </summary>
        public async Task ExecuteNextCommandAsync()
        {
            if (SelectedAddress != null && SelectedAddress.ServiceAddressInfo != null)
            {
                StartServiceManager.Instance.ServiceAddress = SelectedAddress.ServiceAddressInfo;
                await navigationService.NavigateToAsync("LeasedServicesInstallationPage");
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty);
            }

        }

        /// <summary>
        /// Without a selection, the save stops here with the content texts, falling back to empty
        /// strings when content is absent.
        /// </summary>
        public async Task ExecuteSaveForLaterCommandAsync()
        {
            if (SelectedAddress == null || SelectedAddress.ServiceAddressInfo == null)
            {
                await this.ShowAlertDialog(SitecoreContent?.SelectAddressText ?? string.Empty, SitecoreContent?.SorryText ?? string.Empty, string.Empty);
                return;
            }

            IsActivityInProgress = true;
            // The address is written to the manager before the try block, so it stays there even
            // if the later calls fail.
            StartServiceManager.Instance.ServiceAddress = SelectedAddress.ServiceAddressInfo;
            try
            {
                // Passes true for cached profile data, as the draft needs only the fields
                // GetProfileInfoMicro copies.
                var profileInfo = await this.customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, true);
                var ResidentialProfileInfo = GetProfileInfoMicro(profileInfo);
                StartServiceManager.Instance.ResidentialInformation = ResidentialProfileInfo;

                // The premise id string from the chosen match is parsed as a long for the draft's
                // premise details.
                var premiseInstallation = new PremiseInstallation
                {
                    PremiseId = long.Parse(selectedAddress.ServiceAddressInfo.PremiseId),
                    ServiceAddress = new AddressInfo
                    {
                        city = SelectedAddress.ServiceAddressInfo.City,
                        line_1 = SelectedAddress.ServiceAddressInfo.Address.Trim(),
                        line_2 = SelectedAddress.ServiceAddressInfo.Address2?.Trim(),
                        postal_code = SelectedAddress.ServiceAddressInfo.PostalCode,
                    }
                };

                StartServiceManager.Instance.PremiseDetails = premiseInstallation;

                // The page name is stored with the draft as the step it was saved at. Success
                // leads to the applications list.
                var success = await ApplicationDraftsHandler.Instance(this.customerService).SaveForLaterAsync("StartServiceServiceAddressPage");

                IsActivityInProgress = false;

                if (success)
                {
                    await navigationService.NavigateToAsync("ManageApplicationsPage", true);
                    return;
                }
                else
                {
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty);
                }
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty);
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteSaveForLaterCommandAsync));
            }

        }

        /// <summary>
        /// Copies the name and email fields, and from the mailing address only its postal code,
        /// into the smaller record kept with the draft.
        /// </summary>
        public ProfileInfoMicro GetProfileInfoMicro(ProfileInfo currentProfile)
        {
            var profileInfoMicro = new ProfileInfoMicro
            {
                FirstName = currentProfile.FirstName,
                LastName = currentProfile.LastName,
                MiddleName = currentProfile.MiddleName,
                EmailAddress = currentProfile.EmailAddress,
                MailingAddress = new AddressInfo()
                {
                    postal_code = currentProfile.MailingAddress.ZipOrPostalCode
                }
                
            };
            return profileInfoMicro;

        }

        public PartialStartServiceApplicationItem SitecoreContent
        {
            get
            {
                return this.sitecoreContent;
            }
            set
            {
                Set(ref this.sitecoreContent, value);
            }
        }

        public bool IsVerifyNearByAddressVisible
        {
            set
            {
                Set(ref isVerifyNearByAddressVisible, value);
            }
            get
            {
                return isVerifyNearByAddressVisible;
            }
        }

        /// <summary>
        /// Bound to the row the user picks; SendValidatedDetailsToServerAsync nulls it before each
        /// new search.
        /// </summary>
        public FormattedServiceAddress SelectedAddress
        {
            get
            {
                return selectedAddress;
            }
            set
            {
                Set(ref selectedAddress, value);

            }
        }
        public ObservableCollection<FormattedServiceAddress> ServiceAddressItems
        {
            get
            {
                return this.serviceaddressitems;
            }
            set
            {
                serviceaddressitems = value;
            }

        }

        /// <summary>
        /// Set to the computed row height or to zero; the view binds its list height to it.
        /// </summary>
        public int ListViewHeight
        {
            get
            {
                return listViewHeight;
            }
            set
            {
                Set(ref listViewHeight, value);
            }
        }

        /// <summary>
        /// Raised before each search so the view can clear its selected row.
        /// </summary>
        public EventHandler ResetSelectedCellEvent { get; set; }

        /// <summary>
        /// Raised only after a successful search with one to five matches.
        /// </summary>
        public EventHandler ScrollToValidatedVerifyAddressListView { get; set; }

        /// <summary>
        /// Read from resources on each access; it has no setter and raises no change notification.
        /// </summary>
        public string NextButtonText
        {
            get
            {
                return AppResources.NextBtnText;
            }
        }
        public Command ValidateCommand { get; set; }
        public ICommand ValidateStreetEditingCommand { get; set; }

        public ICommand ValidateAptEditingCommand { get; set; }

        public ICommand ValidateCityEditingCommand { get; set; }

        public ICommand ValidateZipCodeEditingCommand { get; set; }

        public ICommand NextButtonCommand { get; set; }
        public ICommand SaveForLaterCommand { get; set; }
    }
}
