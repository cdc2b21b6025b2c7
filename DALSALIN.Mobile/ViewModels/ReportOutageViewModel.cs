/*
 * Drives the outage report screen. Signed-in users get a picker of their service addresses, and
 * everyone else gets the manual address form inherited from ServiceAddressAutocomplete. On
 * appearing, OnLoadInitializerAsync fills UsageData, the account-to-usage-point mapping and the
 * deduplicated CompleteAddresses list from AppSession. Choosing a picker entry runs
 * ExecuteSelectionAsync, which opens the manual form, shows a gas-meter message, or navigates with
 * the matching electric usage point. The manual path runs OnVerifyClickedAsync, which validates
 * the fields, copies them into OutageInfo, sends them for verification and routes by how many
 * addresses come back, with IsActivityInProgress raised and cleared along each path.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Interfaces.ViewModels;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations;
    using Xamarin.Forms;
    using IOutageService = DALSALIN.Mobile.Interfaces.IOutageService;

    /// <summary>
    /// Class for Report Outage View Model.
    /// </summary>
    public class ReportOutageViewModel : ServiceAddressAutocomplete, IReportOutageViewModel
    {
        /// <summary>
        /// Province code.
        /// </summary>
        private ValidatableObject<string> provinceCode = new ValidatableObject<string>();

        /// <summary>
        /// The selected address item.
        /// </summary>
        private string activitySelectedItem;

        /// <summary>
        /// The account number.
        /// </summary>
        private string accountNo;

        /// <summary>
        /// Outage service.
        /// </summary>
        private IOutageService outageService;

        /// <summary>
        /// AccountService.
        /// </summary>
        private IAccountService accountService;

        /// <summary>
        /// The address service.
        /// </summary>
        private IAddressService addressService;

        /// <summary>
        /// The app manager.
        /// </summary>
        private IAppManager appManager;

        /// <summary>
        /// Is select address visible.
        /// </summary>
        private bool isSelectAddressVisible;

        /// <summary>
        /// Is address filling visible.
        /// </summary>
        private bool isAddressFillingVisible;

        /// <summary>
        /// Complete address.
        /// </summary>
        private ObservableCollection<string> completeAddresses = new ObservableCollection<string>();

        /// <summary>
        /// Outage info.
        /// </summary>
        private LegacyAddressInfo OutageInfo = new LegacyAddressInfo();

        /// <summary>
        /// Gas meter type visible.
        /// </summary>
        private bool isGasMetertypeVisible;

        /// <summary>
        /// Backs IsGasPopUpDetailVisible, the info popup that TapReportInfoIcon opens and
        /// ClosePopup closes.
        /// </summary>
        private bool isGasPopUpDetailVisible;

        /// <summary>
        /// Backs IsGasUnauthenticatedPopUpDetailVisible, which is raised when address verification
        /// returns no usable address; CloseUnPopup and ResetPage hide it.
        /// </summary>
        private bool isGasUnauthenticatedPopUpDetailVisible;

        /// <summary>
        /// Usage points.
        /// </summary>
        private System.Collections.Generic.List<LegacyUsagePoint> usageData;

        /// <summary>
        /// Pairs each loaded usage point with the account number it came from, so
        /// ExecuteSelectionAsync can pass the account along with the chosen electric usage point;
        /// it is cleared and rebuilt on every signed-in load.
        /// </summary>
        private System.Collections.Generic.List<AccountNumberUsagePointMapper> accounNumberUsagePointMapperList = new System.Collections.Generic.List<AccountNumberUsagePointMapper>();

        /// <summary>
        /// VerifyData.
        /// </summary>
        private System.Collections.Generic.List<LegacyVerifyAddressInfo> verifyData;

        /// <summary>
        /// The verified address data.
        /// </summary>
        private LegacyVerifyAddressInfo data1 = new LegacyVerifyAddressInfo();

        /// <summary>
        /// Property OutageNotificationsViewModel.
        /// </summary>
        public IOutageNotificationsViewModel OutageNotificationsViewModel;

        /// <summary>
        /// Reentrancy guard for ExecuteSelectionAsync: while one selection is being handled,
        /// further calls return at once, and the finally block there clears it.
        /// </summary>
        public bool IsSelected;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportOutageViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">The service to handle navigation between pages.</param>
        /// <param name="dialogService">The service to display dialog box.</param>
        /// <param name="accountService">The service to handle account actions for authenticated users.</param>
        /// <param name="addressService">The service to handle address actions.</param>
        /// <param name="outageService">The service to handle outage actions.</param>
        public ReportOutageViewModel(
                                    IDalsalinNavigationService navigationService,
                                    GalaSoft.MvvmLight.Views.IDialogService dialogService,
                                    IAccountService accountService,
                                    IAddressService addressService,
                                    IOutageService outageService,
                                    IOutageNotificationsViewModel outageNotificationsViewModel,
                                    IAppManager appManager)
                                    : base(navigationService, dialogService, addressService)
        {
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.outageService = outageService;
            this.addressService = addressService;
            this.OutageNotificationsViewModel = outageNotificationsViewModel;
            this.appManager = appManager;

            // Verify and Line1 edits run asynchronously; the other field commands only run
            // synchronous validation on their own field.
            this.VerifyCommand = new Command(async () => await this.OnVerifyClickedAsync());
            this.ValidateAddress1EditingCommand = new Command(async () => await this.OnAddress1EditingAsync());
            this.ValidateAddress2EditingCommand = new Command(this.OnAddress2Editing);
            this.ValidateCityEditingCommand = new Command(this.CityEditing);
            this.ValidateZipCodeEditingCommand = new Command(this.ZipCodeEditing);
            this.ClosePopup = new Command(this.ExecutPopupClose);
            this.CloseUnPopup = new Command(this.ExecuteUnauthenticatedPopupClose);
            this.TapReportInfoIcon = new Command(this.TapCreateAccountInfoIcon);
            // Rules attach to the current field objects; ResetPage and ResetEntryPage replace
            // those objects, so they repeat these four calls on the new ones.
            this.AddValidationRulesToStreet();
            this.AddValidationRulesToApt();
            this.AddValidationRulesToCity();
            this.AddValidationRulesToZipCode();
            this.IsGasMetertypeVisible = false;
            // Keeps the busy indicator on from construction until OnAppearingAsync finishes its
            // first load.
            this.IsActivityInProgress = true;
        }

        public ValidatableObject<string> ProvinceCode
        {
            get => this.provinceCode;
            set => this.Set(ref this.provinceCode, value);
        }

        /// <summary>
        /// Gets or sets ActivitySelectedItem.
        /// </summary>
        public string ActivitySelectedItem
        {
            get
            {
                return this.activitySelectedItem;
            }

            set
            {
                // Only a non-null value that differs from the current one starts a selection;
                // picking the same entry again does nothing, while null just clears the field so
                // that the next pick of any entry counts as new.
                if (value != null)
                {
                    if (this.activitySelectedItem == null)
                    {
                        this.Set(ref this.activitySelectedItem, value, false);

                        // The returned task is not awaited, so the setter returns immediately and
                        // ExecuteSelectionAsync continues on its own, logging its own failures.
                        this.ExecuteSelectionAsync(this.activitySelectedItem).ConfigureAwait(false);
                    }
                    else if (!this.activitySelectedItem.Equals(value))
                    {
                        this.Set(ref this.activitySelectedItem, value, false);

                        this.ExecuteSelectionAsync(this.activitySelectedItem).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Null comes from ResetSelectedAddress and never triggers a selection.
                    this.Set(ref this.activitySelectedItem, value, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets CompleteAddress.
        /// </summary>
        public ObservableCollection<string> CompleteAddresses
        {
            get
            {
                return this.completeAddresses;
            }

            set
            {
                this.Set(ref this.completeAddresses, value);
            }
        }

        /// <summary>
        /// Gets or sets AccountNo.
        /// </summary>
        public string AccountNo
        {
            get
            {
                return this.accountNo;
            }

            set
            {
                this.Set(ref this.accountNo, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the sending of Verify Address Request is a success.
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// True for signed-in users, who see the picker of their service addresses;
        /// OnAppearingAsync always sets it opposite to IsAddressFillingVisible.
        /// </summary>
        public bool IsSelectAddressVisible
        {
            get
            {
                return this.isSelectAddressVisible;
            }

            set
            {
                this.Set(ref this.isSelectAddressVisible, value);
            }
        }

        /// <summary>
        /// True when the manual address form should show: for users without an auth token, or after
        /// the manual-entry item is picked.
        /// </summary>
        public bool IsAddressFillingVisible
        {
            get
            {
                return this.isAddressFillingVisible;
            }

            set
            {
                this.Set(ref this.isAddressFillingVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets IsGasMetertypeVisibled.
        /// </summary>
        public bool IsGasMetertypeVisible
        {
            get
            {
                return this.isGasMetertypeVisible;
            }

            set
            {
                this.Set(ref this.isGasMetertypeVisible, value);
            }
        }

        public bool IsGasPopUpDetailVisible
        {
            get
            {
                return this.isGasPopUpDetailVisible;
            }

            set
            {
                this.Set(ref this.isGasPopUpDetailVisible, value);
            }
        }

        public bool IsGasUnauthenticatedPopUpDetailVisible
        {
            get
            {
                return this.isGasUnauthenticatedPopUpDetailVisible;
            }

            set
            {
                this.Set(ref this.isGasUnauthenticatedPopUpDetailVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets UsagePoints.
        /// </summary>
        public System.Collections.Generic.List<LegacyUsagePoint> UsageData
        {
            get
            {
                return this.usageData;
            }

            set
            {
                this.usageData = value;
            }
        }

        /// <summary>
        /// Gets or sets VerifyData.
        /// </summary>
        public System.Collections.Generic.List<LegacyVerifyAddressInfo> VerifyData
        {
            get
            {
                return this.verifyData;
            }

            set
            {
                this.verifyData = value;
            }
        }

        /// <summary>
        /// Gets or sets the verify command.
        /// </summary>
        public Command VerifyCommand { get; set; }

        /// <summary>
        /// On Address Entry completed.
        /// </summary>
        public ICommand ValidateAddress1EditingCommand { get; set; }

        /// <summary>
        /// Runs validation after entry is made.
        /// </summary>
        public ICommand ValidateAddress2EditingCommand { get; set; }

        /// <summary>
        /// On City Entry completed.
        /// </summary>
        public ICommand ValidateCityEditingCommand { get; set; }

        /// <summary>
        /// Runs validation after entry is made.
        /// </summary>
        public ICommand ValidateZipCodeEditingCommand { get; set; }

        /// <summary>
        /// Opens the info popup.
        /// </summary>
        public ICommand TapReportInfoIcon { get; set; }

        /// <summary>
        /// Closes the info popup.
        /// </summary>
        public ICommand ClosePopup { get; set; }

        /// <summary>
        /// Closes Unauthenticated Popup.
        /// </summary>
        public ICommand CloseUnPopup { get; set; }

        public async Task OnVerifyClickedAsync()
        {
            // Start the indicator
            this.IsActivityInProgress = true;

            // All four fields are validated before the check, so each field's messages appear at
            // once rather than only the first failure.
            this.address1.Validate();
            this.address2.Validate();
            this.city.Validate();
            this.zipcode.Validate();

            // Line2 is validated above but left out of this condition, so an empty apartment line
            // doesn't stop the request.
            if (this.address1.IsValid == true && this.city.IsValid == true && this.zipcode.IsValid == true)
            {
                this.OutageInfo.Line1 = this.address1.Value;
                this.OutageInfo.Line2 = this.address2.Value;
                this.OutageInfo.City = this.city.Value;
                this.OutageInfo.ZipOrPostalCode = this.zipcode.Value;
                // Session and transaction IDs are refreshed first and then read back from
                // AppSession, so this await must finish before those values are used; a one-second
                // pause follows before sending.
                await this.appManager.UpdateSessionAndTransactionIDsAsync(false);
                await Task.Delay(1000);
                await this.SendOutageDetailsToServerAsync(AppSession.SessionIDForUnauthenticated, AppSession.TransactionID);
            }
            else
            {
                // On invalid input the indicator stops and the fields are validated again, leaving
                // their error states shown.
                this.IsActivityInProgress = false;
                this.address1.Validate();
                this.address2.Validate();
                this.city.Validate();
                this.zipcode.Validate();
            }
        }

        /// <summary>
        /// Method to check connectivity and call the verify address endpoint.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task SendOutageDetailsToServerAsync(string sessionId, string transactionID)
        {
            try
            {
                // Connectivity is read once from the platform network manager; when offline the
                // user gets an alert, the indicator stops and no request is made.
                var currentConnectionProfile = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ?
                    AppResources.NetworkConnected : AppResources.NetworkNotConnected;

                if (currentConnectionProfile == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null);
                    this.IsActivityInProgress = false;
                    return;
                }

                // The request body is built from OutageInfo, which OnVerifyClickedAsync filled
                // just before this call.
                VerifyOutageAddressResponse result = await this.addressService.VerifyOutageReport(this.VerifyAddressRequestBody(sessionId, transactionID));
                this.IsActivityInProgress = false;

                // Routing by match count: several candidates go to VerifyNearByAddressPage to
                // choose from, exactly one goes straight to ReportPhoneNumberOutagePage, and a
                // null response or an empty list opens the unauthenticated popup instead of
                // navigating.
                if (result != null && result.Addresses?.Count > 0)
                {
                    System.Collections.Generic.List<LegacyVerifyAddressInfo> outageAddresses = result.Addresses;

                    if (outageAddresses == null || outageAddresses.Count == 0)
                    {
                        this.IsGasUnauthenticatedPopUpDetailVisible = true;
                    }
                    else if (outageAddresses.Count > 1)
                    {
                        await this.navigationService.NavigateToAsync("VerifyNearByAddressPage", outageAddresses);
                    }
                    else if (outageAddresses.Count == 1)
                    {
                        // data1 is one reused instance, overwritten on each single-match
                        // verification; the address is copied field by field into a new
                        // LegacyAddressInfo rather than keeping the returned object.
                        this.data1.SessionId = sessionId;
                        LegacyAddressInfo verifiedAddress = outageAddresses.FirstOrDefault().Address;
                        this.data1.TransactionId = transactionID;
                        this.data1.Id = outageAddresses.FirstOrDefault().Id;
                        this.data1.Address = new LegacyAddressInfo
                        {
                            Line1 = verifiedAddress.Line1,
                            Line2 = verifiedAddress.Line2,
                            City = verifiedAddress.City,
                            ZipOrPostalCode = verifiedAddress.ZipOrPostalCode,
                            StateOrProvinceCode = verifiedAddress.StateOrProvinceCode
                        };
                        // IsSuccess is set only on this single-match path, just before navigating.
                        this.IsSuccess = true;
                        await this.navigationService.NavigateToAsync("ReportPhoneNumberOutagePage", this.data1);
                    }
                    else
                    {
                        this.IsGasUnauthenticatedPopUpDetailVisible = true;
                    }
                }
                else
                {
                    this.IsGasUnauthenticatedPopUpDetailVisible = true;
                }
            }
            catch (HttpRequestExceptionEx httpRequestException)
            {
                // Uses the server's error message when the exception carries one, else a generic
                // text.
                var message = httpRequestException?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await this.ShowAlertDialog(message, string.Empty, string.Empty, null);
            }
            catch (Exception ex)
            {
                this.IsActivityInProgress = false;
                await this.ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
                App.Telemetry.Error(ex, this.GetType(), "SendOutageDetailsToServerAsync");
            }

            // Reached after success, after either popup outcome and after both catch blocks, so
            // the indicator is cleared on each of those paths.
            this.IsActivityInProgress = false;
        }

        /// <summary>
        /// Method to reset the page.
        /// </summary>
        public void ResetPage()
        {
            // Hides any leftover verification popup and swaps in fresh field objects and lists, so
            // no input, errors or loaded addresses carry over between visits.
            this.IsGasUnauthenticatedPopUpDetailVisible = false;
            this.Line1 = new ValidatableObject<string>();
            this.Line2 = new ValidatableObject<string>();
            this.City = new ValidatableObject<string>();
            this.ZipCode = new ValidatableObject<string>();
            this.CompleteAddresses = new ObservableCollection<string>();
            // UsageData must be non-null before OnLoadInitializerAsync clears it; this reset
            // supplies an empty list ahead of that load.
            this.usageData = new System.Collections.Generic.List<LegacyUsagePoint>();
            // New ValidatableObjects start without rules, so each gets its rules again here.
            this.AddValidationRulesToStreet();
            this.AddValidationRulesToApt();
            this.AddValidationRulesToCity();
            this.AddValidationRulesToZipCode();
        }

        public void ResetEntryPage()
        {
            // Same field reset as ResetPage, without touching the popup or the address lists;
            // OnAppearingAsync runs it after loading.
            this.Line1 = new ValidatableObject<string>();
            this.Line2 = new ValidatableObject<string>();
            this.City = new ValidatableObject<string>();
            this.ZipCode = new ValidatableObject<string>();
            this.AddValidationRulesToStreet();
            this.AddValidationRulesToApt();
            this.AddValidationRulesToCity();
            this.AddValidationRulesToZipCode();
        }

        public void ResetSelectedAddress()
        {
            try
            {
                // Null goes through the ActivitySelectedItem setter without starting a selection,
                // and it makes the next pick of the same entry count as a change.
                this.ActivitySelectedItem = null; // Set to NULL for picker control to set with placeholder data
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ResetSelectedAddress");
            }
        }

        /// <summary>
        /// Attaches a not-null-or-empty rule carrying the given message to the given field.
        /// </summary>
        private void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new Mobile.Validations.Common.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = validationMessage,
            });
        }

        public override async Task OnAppearingAsync()
        {
            // Order matters: base appearing, register with the notifications view model, choose
            // picker or form, reset, load with cache, then reset the entry fields again and drop
            // the indicator.
            await base.OnAppearingAsync();
            await this.OutageNotificationsViewModel.CurrentPageOnAppearingAsync(this);
            // An auth token marks a signed-in user, who gets the address picker with the manual
            // form hidden; without one it is the reverse.
            if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
            {
                this.IsSelectAddressVisible = true;
                this.IsAddressFillingVisible = false;
            }
            else
            {
                this.IsSelectAddressVisible = false;
                this.IsAddressFillingVisible = true;
            }

            // Must run before OnLoadInitializerAsync, whose first steps clear UsageData and the
            // address lists.
            this.ResetPage();

            // true lets the usage point fetch use cached data; OnRefreshed passes false to bypass
            // it.
            await this.OnLoadInitializerAsync(true);

            this.ResetEntryPage();
            this.RaisePropertyChanged("OnAppearingAsync");
            this.IsActivityInProgress = false;
        }

        public override Task OnDisappearingAsync()
        {
            // Tells the notifications view model this page is leaving before the base disappearing
            // logic runs.
            this.OutageNotificationsViewModel.CurrentPageOnDisappearing();
            return base.OnDisappearingAsync();
        }

        /// <summary>
        /// OnInitializeAsync for Report outage view model.
        /// </summary>
        /// <returns>The task.</returns>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                // The gas-meter message is hidden at the start of every load, so it only reappears
                // after a new selection.
                this.IsGasMetertypeVisible = false;
                var currentConnectionProfile = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ?
                    AppResources.NetworkConnected : AppResources.NetworkNotConnected;

                // Offline: alert and return without loading; the finally block still clears the
                // indicator.
                if (currentConnectionProfile == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null);
                    return;
                }

                // Only signed-in users have accounts to load; without an auth token nothing is
                // fetched and the lists stay as ResetPage left them.
                if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                {
                    this.IsActivityInProgress = true;
                    this.UsageData.Clear();
                    this.accounNumberUsagePointMapperList.Clear();

                    // Fetches usage points for all accounts (cached when useCache is true); the
                    // loop then reads each account's points through GetUsagePointsFromSession.
                    await this.appManager.GetUsagePointsForAllAccountsFromServiceAsync(useCache);
                    this.completeAddresses.Clear();
                    this.CompleteAddresses.Clear();
                    // Each account is handled in its own try, so a failing account is logged and
                    // skipped while the rest still load; accounts with no usage points are skipped
                    // silently.
                    foreach (var account in AppSession.Accounts)
                    {
                        try
                        {
                            var usagePoints = this.appManager.GetUsagePointsFromSession(account.AccountNumber);
                            if (usagePoints == null)
                            {
                                continue;
                            }

                            foreach (var usagePoint in usagePoints)
                            {
                                // Every usage point goes into the mapping and UsageData, even when
                                // its address repeats one already listed.
                                this.accounNumberUsagePointMapperList.Add(new AccountNumberUsagePointMapper { AccountNumber = account.AccountNumber, UsagePointValue = usagePoint });
                                this.UsageData.Add(usagePoint);
                                this.completeAddresses.Add(usagePoint.CompleteAddress);
                                // Replacing the collection with a distinct copy after each add
                                // keeps the addresses unique, and the next Add goes into this new
                                // copy because the setter swaps the backing field. Example:
                                // addresses A, A, B give [A], then [A, A] reduced to [A], then [A,
                                // B].
                                this.CompleteAddresses = new ObservableCollection<string>(this.completeAddresses.Distinct());
                            }
                        }
                        catch (Exception ex)
                        {
                            App.Telemetry.Error(ex, this.GetType(), nameof(this.OnLoadInitializerAsync));
                        }
                    }

                    // The manual-entry item always goes last; ExecuteSelectionAsync compares
                    // against this same literal, so both must change together.
                    this.CompleteAddresses.Add("Enter power outage address");
                    this.IsActivityInProgress = false;
                }
            }
            catch (HttpRequestExceptionEx httpException)
            {
                // HTTP failures show the server's message when available, else a generic text.
                this.IsActivityInProgress = false;
                string message = httpException?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await this.ShowAlertDialog(message, AppResources.Error, string.Empty, null);
                return;
            }
            catch (Exception ex)
            {
                // Other failures are logged and an error alert is shown with an empty message.
                this.IsActivityInProgress = false;
                App.Telemetry.Error(ex, this.GetType(), nameof(this.OnLoadInitializerAsync));
                await this.ShowAlertDialog(string.Empty, AppResources.Error, string.Empty, null);
                return;
            }
            finally
            {
                // Also runs after the early returns above, including the offline one.
                this.IsActivityInProgress = false;
            }
        }

        public async Task ExecuteSelectionAsync(string selectedFilterItem)
        {
            // While a selection is in progress, a new one is dropped rather than queued.
            if (this.IsSelected == true)
            {
                return;
            }

            try
            {
                this.IsSelected = true;
                // An empty item does nothing here but still passes through finally, which resets
                // IsSelected.
                if (!string.IsNullOrEmpty(selectedFilterItem))
                {
                    this.IsActivityInProgress = true;
                    // The manual-entry item, or any pick by a user without an auth token, switches
                    // to the address form; finally clears the indicator raised just above.
                    if (selectedFilterItem == "Enter power outage address" || string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                    {
                        this.IsAddressFillingVisible = true;
                        this.IsGasMetertypeVisible = false;
                        return;
                    }

                    this.IsAddressFillingVisible = false;
                    // Several usage points can share one address, so all matches are gathered and
                    // the first one with an Electric or ElectricWithNetMetering meter is taken.
                    var usagePoints = this.UsageData.FindAll(q => q.CompleteAddress == selectedFilterItem);
                    var electricUsagePoint = usagePoints.Find(q => q.MeterType == Services.DTO.UsagePointMeterType.Electric || q.MeterType == Services.DTO.UsagePointMeterType.ElectricWithNetMetering);

                    // No electric meter at this address: show the gas-meter message and stay on
                    // the page.
                    if (electricUsagePoint == null)
                    {
                        this.IsGasMetertypeVisible = true;
                        this.IsActivityInProgress = false;
                        return;
                    }

                    // Finds the mapping entry holding this usage point, so the next page receives
                    // it together with its account number.
                    var accountNumberusagePointMapObj = this.accounNumberUsagePointMapperList.Find(q => q.UsagePointValue == electricUsagePoint);
                    this.IsGasMetertypeVisible = false;
                    await this.navigationService.NavigateToAsync("ReportPhoneNumberOutagePage", accountNumberusagePointMapObj);
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ExecuteSelectionAsync");
                this.IsActivityInProgress = false;
            }
            finally
            {
                // Mirrors the check above, because the indicator was only raised for a non-empty
                // item.
                if (!string.IsNullOrEmpty(selectedFilterItem))
                {
                    this.IsActivityInProgress = false;
                }

                this.IsSelected = false;
            }
        }

        /// <summary>
        /// Method to navigate to the sign in page.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task NavigateToSigninAsync()
        {
            await this.navigationService.NavigateToAsync("SignInPage");
        }

        /// <summary>
        /// Method to get request body for Verify Address Call.
        /// </summary>
        /// <returns>LegacyVerifyAddressInfo.</returns>
        private LegacyVerifyAddressInfo VerifyAddressRequestBody(string sessionId, string trANSID)
        {
            // The state or province code is always the fixed "WA"; the other address fields come
            // from OutageInfo as copied by OnVerifyClickedAsync.
            return new LegacyVerifyAddressInfo
            {
                SessionId = sessionId,
                TransactionId = trANSID,
                Address = new LegacyAddressInfo
                {
                    Line1 = this.OutageInfo.Line1,
                    Line2 = this.OutageInfo.Line2,
                    City = this.OutageInfo.City,
                    StateOrProvinceCode = "WA",
                    ZipOrPostalCode = this.OutageInfo.ZipOrPostalCode,
                },
            };
        }

        public override async Task OnRefreshed()
        {
            // IsUserRefreshing brackets the whole refresh and is cleared at the end even when a
            // step fails, because the catch does not rethrow.
            IsUserRefreshing = true;

            try
            {
                // Reloads without the cache, then runs the notifications view model's ETR check
                // and reschedules the outage notifications timer, in that order; any failure in
                // these steps is logged and reported with one alert.
                await this.OnLoadInitializerAsync(false);
                await this.OutageNotificationsViewModel.CheckingForUpdatedETRAsync();
                await App.Locator.OutagesNotificationTimerActivity.OnScheduleAsync();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnRefreshed");
                await this.ShowAlertDialog("We had a problem fetching the data. Please try again.", string.Empty, string.Empty, null);
            }

            this.IsUserRefreshing = false;
        }

        /// <summary>
        /// Handler for TapReportInfoIcon; it opens the popup that ExecutPopupClose hides.
        /// </summary>
        public void TapCreateAccountInfoIcon(object obj)
        {
            try
            {
                this.IsGasPopUpDetailVisible = true;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), "TapCreateAccountInfoIcon");
            }
        }

        public void ExecutPopupClose()
        {
            try
            {
                this.IsGasPopUpDetailVisible = false;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), "ExecutPopupClose");
            }
        }

        public void ExecuteUnauthenticatedPopupClose()
        {
            try
            {
                // Hides the popup that SendOutageDetailsToServerAsync opens when verification
                // yields no address.
                this.IsGasUnauthenticatedPopUpDetailVisible = false;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), "ExecuteUnauthenticatedPopupClose");
            }
        }
    }
}
