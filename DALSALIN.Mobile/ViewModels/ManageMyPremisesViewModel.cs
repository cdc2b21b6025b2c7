/*
 * Drives the page that lists a signed-in customer's service premises and accounts and starts the
 * stop, move, change-start, cancel-start and mailing-address flows. OnLoadInitializer fetches the
 * customer's name, profile, accounts and premises. It builds one Premises row per complete service
 * address, with the actions allowed by that contract's dates, and restores the last viewed
 * account. When the user taps Go on a row, OnGoClickAsync routes the ManagePremises parameter to a
 * flow, and for stop, move and change-start it checks contract items first. Stop and move then
 * fill StopServiceManager.StopServiceManagerInstance through InitializeStopServiceManager, which
 * reads ObjmanagePremises and PremiseInstallations that the Go handler has just set. ResetPage and
 * the static reset helpers clear other flows' view models through App.Locator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.Services;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using System.Net.Http;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// View model behind the manage-premises page. Shared state ties its methods together: the
    /// field CustomerProfileInfo is loaded by OnLoadInitializer and gates the stop and move
    /// actions. ObjmanagePremises and PremiseInstallations are written by the Go handler and then
    /// read by InitializeStopServiceManager.
    /// </summary>
    public class ManageMyPremisesViewModel : ExtendedViewModelBase
    {
        private const string Yes = "Y";

        #region Services
        private IAccountService accountService;
        private ICredentialsService credentialsService;
        private IAppManager appManager;
        private ICustomerService customerService;
        private IInstallationService installationService;
        private IIntoLightPageValidation intoLightPageValidation;
        private ILeasedServiceAvailabilityValidation leasedServiceAvailabilityValidation;
        private IPremiseCheck premiseCheck;
        #endregion
        #region Properties

        /// <summary>
        /// Row parameter from the most recent Go tap. It is read later by
        /// InitializeStopServiceManager, so that method must only run after OnGoClickAsync has
        /// assigned it.
        /// </summary>
        private Models.ManagePremises objmanagePremises;
        private AccountInfo selectedAccount;
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        private PartialStartServiceApplicationItem sitecoreContent;
        private ObservableCollection<Premises> premisesModel = new ObservableCollection<Premises>();
        private bool isAccountsPickerIconVisible;
        private bool isManageApplicationMessageVisible;
        private bool isMakePaymentEnabled;
        private bool isOnLoadInitilizer;
        /// <summary>
        /// Action labels, with two roles. GetAllowedActionsForPremise picks entries by index (0
        /// stop, 1 move, 2 change start, 3 cancel start, 4 edit mailing address). OnGoClickAsync
        /// switches on the same literal strings, so renaming or reordering an entry here breaks one
        /// side or the other.
        /// </summary>
        public List<string> ActionItems = new List<string> { "Stop Service", "Move Service", "Change Start Service Request", "Cancel Start Service Request" , "Edit Mailing Address" };

        private string accountName;
        private string accountNumber;
        private string address;
        private string unitNumber;
        private string accountFirstName;
        private string dueDate;
        private double paymentBalance;
        private double isMakePaymentEnabledOpacity;
        private bool isServiceLocationEnable = true;
        /// <summary>
        /// Prefix put in front of a future move-in date on a row. InitializeStopServiceManager
        /// searches for this exact text and strips it before parsing the date, so both places
        /// depend on it staying the same.
        /// </summary>
        private string moveInDateText = "Move in Date: ";
        /// <summary>
        /// Profile fetched without cache during OnLoadInitializer. The stop and move branches
        /// refuse to continue while it is null or its FraudCheck flag is set.
        /// </summary>
        private ProfileInfo CustomerProfileInfo;
        #endregion
        private int listViewHeight;
        /// <summary>
        /// Count of active accounts from the last load. It is reset to zero before each count, and
        /// values above five disable IsServiceLocationEnable.
        /// </summary>
        public int activeAccountCount = 0;
        /// <summary>
        /// Stores the injected services and wires the commands to their async handlers. It also
        /// subscribes to the "SelectedAccountChanged" message, so other pages can change the
        /// account shown here.
        /// </summary>
        public ManageMyPremisesViewModel(IDalsalinNavigationService navigationService, IAccountService accountService, ICredentialsService credentialsService, ICustomerService customerService, IAppManager appManager, IDialogService dialogService, IInstallationService installationService, IIntoLightPageValidation intoLightPageValidation, ILeasedServiceAvailabilityValidation leasedServiceAvailabilityValidation, IPremiseCheck premiseCheck)
           : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.credentialsService = credentialsService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.installationService = installationService;
            this.intoLightPageValidation = intoLightPageValidation;
            this.leasedServiceAvailabilityValidation = leasedServiceAvailabilityValidation;
            this.premiseCheck = premiseCheck;
            // Each command wraps an awaited handler in an async lambda, so exceptions that the
            // handlers do not catch escape through the command's void delegate and are not
            // returned to the view.
            GoCommand = new RelayCommand<object>(async obj => await OnGoClickAsync(obj));
            TapStartServiceCommand = new RelayCommand(async () => await NavigateToTenantOwnerScreenAsync());
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));

            NavigateToManageApplicationsCommand = new RelayCommand(async () => await NavigateToManageApplicationsPage());
            // Assigns through the SelectedAccount property and not the field. A changed value
            // therefore runs the same ContractAccountSelectionChanged path as a selection made on
            // this page.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", (account) =>
            {
                SelectedAccount = account;
            });
        }

        #region property

        #region ICommand
        public ICommand GoCommand { get; set; }

        public ICommand SelectedIndexChanged { get; set; }
        #endregion

        #region ICommand Properties
        public RelayCommand TapStartServiceCommand { get; set; }
        public RelayCommand NavigateToManageApplicationsCommand { get; set; }

        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        #endregion

        #region properties

        public PartialStartServiceApplicationItem SitecoreContent
        {
            get { return sitecoreContent; }
            set
            { Set(ref sitecoreContent, value); }
        }
        public string AccountName
        {
            get => accountName;
            set => Set(ref accountName, value);
        }

        public ManagePremises ObjmanagePremises { get => objmanagePremises; set => Set(ref objmanagePremises, value); }

        public int ListViewHeight { get => listViewHeight; set => Set(ref listViewHeight, value); }

        public ObservableCollection<Premises> PremisesModels { get => premisesModel; set => Set(ref premisesModel, value); }

        public string AccountNumber
        {
            get => accountNumber;
            set => Set(ref accountNumber, value);
        }
        public string Address
        {
            get => address;
            set => Set(ref address, value);
        }
        public string UnitNumber
        {
            get => unitNumber;
            set => Set(ref unitNumber, value);
        }

        public ObservableCollection<AccountInfo> Accounts { get => accounts; set => Set(ref accounts, value); }

        public double PaymentBalance
        {
            get => paymentBalance;
            set => Set(ref paymentBalance, value);
        }

        public string AccountFirstName
        {
            get => accountFirstName;
            set => Set(ref accountFirstName, value);
        }

        public string DueDate { get => dueDate; set => Set(ref dueDate, value); }

        public bool IsContractAccountChangedInProgress { get; set; }

        public bool IsMakePaymentBalanceControlContentVisible { get; set; } = false;

        public double IsMakePaymentEnabledOpacity
        {
            get => isMakePaymentEnabledOpacity;
            set => Set(ref isMakePaymentEnabledOpacity, value);
        }
        /// <summary>
        /// Only the opacity raises a change notification. A true value gives 1.0 and false gives
        /// 0.5, so a binding to the opacity dims the payment control without disabling it.
        /// </summary>
        public bool IsMakePaymentEnabled
        {
            get => isMakePaymentEnabled;
            set
            {
                isMakePaymentEnabled = value;

                if (isMakePaymentEnabled)
                {
                    IsMakePaymentEnabledOpacity = 1.0;
                }
                else
                {
                    IsMakePaymentEnabledOpacity = 0.5;
                }
            }
        }
        public bool IsServiceLocationEnable
        {
            get => isServiceLocationEnable;
            set => Set(ref isServiceLocationEnable, value);
        }
        /// <summary>
        /// Set returns true only when the value really differs, so reassigning the current account
        /// does not rerun ContractAccountSelectionChanged. The returned task is not awaited, so the
        /// setter returns before that method finishes any awaits.
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get => selectedAccount;
            set
            {
                if (Set(ref selectedAccount, value))
                {
                    ContractAccountSelectionChanged(value).ConfigureAwait(false);
                }
            }
        }

        private bool canHideBackButton;
        public bool CanHideBackButton
        {
            get => canHideBackButton;
            set => Set(ref canHideBackButton, value);
        }
        public bool IsAccountsPickerIconVisible
        {
            get => isAccountsPickerIconVisible;
            set => Set(ref isAccountsPickerIconVisible, value);
        }

        public bool IsManageApplicationMessageVisible
        {
            get => isManageApplicationMessageVisible;
            set => Set(ref isManageApplicationMessageVisible, value);
        }
        #endregion

        public PremiseInstallation PremiseInstallations { get; private set; }
        #endregion

        /// <summary>
        /// Bindable row for one premise in the list. Each setter raises PropertyChanged by explicit
        /// name or by the caller's member name, so the row's template updates when
        /// OnLoadInitializer fills it.
        /// </summary>
        public class Premises : INotifyPropertyChanged
        {
            private string premisesaddress;
            private string cityandzip;
            private string installaccountNumber;
            private string installaccountNumberWithHash;
            private string moveInDate;
            private string moveOutDate;
            private string selectedAction;
            private bool isMoveInDateVisible;
            private bool isMoveOutDateVisible;
            private bool isGoEnable;
            private List<string> startActionItem;
            public string Premisesaddress
            {
                get { return premisesaddress; }
                set
                {
                    premisesaddress = value;
                    NotifyPropertyChanged("Premisesaddress");
                }
            }
            public string CityandZip
            {
                get { return cityandzip; }
                set
                {
                    cityandzip = value;
                    NotifyPropertyChanged("CityandZip");
                }
            }
            /// <summary>
            /// Null and repeated values are ignored. Any new action turns IsGoEnable on, and
            /// nothing in this class turns it back off, so Go stays enabled once an action has been
            /// chosen.
            /// </summary>
            public string SelectedAction
            {
                get { return selectedAction; }
                set
                {
                    if (value != null && value != selectedAction)
                    {
                        IsGoEnable = true;
                        SetObservableProperty(ref selectedAction, value);
                    }
                }
            }
            public bool IsGoEnable
            {
                get { return isGoEnable; }
                set
                {
                    isGoEnable = value;
                    NotifyPropertyChanged("IsGoEnable");
                }
            }
            public string InstallaccountNumberWithHash
            {
                get
                { return installaccountNumberWithHash; }
                set
                {
                    installaccountNumberWithHash = value;
                    NotifyPropertyChanged("InstallaccountNumberWithHash");
                }
            }
            public string InstallaccountNumber
            {
                get { return installaccountNumber; }
                set
                {
                    installaccountNumber = value;
                    NotifyPropertyChanged("InstallaccountNumber");
                }
            }
            public List<string> StartActionItem
            {
                get => startActionItem;
                set => this.SetObservableProperty(ref startActionItem, value);
            }

            public bool IsMoveInDateVisible
            {
                get => isMoveInDateVisible;
                set => this.SetObservableProperty(ref isMoveInDateVisible, value);
            }

            public bool IsMoveOutDateVisible
            {
                get => isMoveOutDateVisible;
                set => this.SetObservableProperty(ref isMoveOutDateVisible, value);
            }

            public string MoveInDate
            {
                get => moveInDate;
                set => this.SetObservableProperty(ref moveInDate, value);
            }

            public string MoveOutDate
            {
                get => moveOutDate;
                set => this.SetObservableProperty(ref moveOutDate, value);
            }

            public ServiceAddress ServiceAddress { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Skips both the assignment and the event when the default equality comparer finds the
            /// values equal, so setting a row's date to the same text raises nothing.
            /// </summary>
            protected void SetObservableProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                if (EqualityComparer<T>.Default.Equals(field, value)) return;
                field = value;
                NotifyPropertyChanged(propertyName);
            }
            private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        #region Actions

        /// <summary>
        /// Loads the page from the services, with an early network check. The useCache argument
        /// only affects the name lookup, while the profile, accounts and premises are always
        /// fetched without cache. The isOnLoadInitilizer flag stops a second call while one is
        /// running, and the finally block clears that flag together with the activity indicator.
        /// </summary>
        public async Task OnLoadInitializer(bool useCache = true)
        {
            // Clears the start-service state on every call, including the calls that return at
            // once because a load is already running.
            StartServiceManager.Clear();
            // The early return comes before the try block, so a call that is turned away here
            // leaves the flag set by the running load untouched.
            if (isOnLoadInitilizer)
                return;

            try
            {
                // Maps the connection state to a resource string and then compares it. When
                // offline, only an alert is shown, but execution still falls through to the
                // unfinished-applications fetch after the else block.
                var networkState = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (networkState == AppResources.NetworkNotConnected)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                }
                else
                {
                    IsActivityInProgress = true;
                    SitecoreContent = sitecoreContent;
                    // The flag is raised before ResetPage and the fetches, so any call that
                    // arrives during those awaits returns at the guard above.
                    isOnLoadInitilizer = true;
                    // Clears the page fields, collections and both flow view models before new
                    // data arrives, so a failed fetch leaves an empty page and not the previous
                    // account's data.
                    await ResetPage();
                    try
                    {
                        // The full name is cached in Settings. After the first successful fetch,
                        // later loads read it from there and skip the service call.
                        if (string.IsNullOrEmpty(Settings.UserFullName))
                        {
                            var response = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                            AccountName = response?.FullName;
                            Settings.UserFullName = AccountName;
                        }
                        else { AccountName = Settings.UserFullName; }
                        if (!string.IsNullOrEmpty(AccountName))
                        {
                            // The first name is the text before the first space. For example, a
                            // full name of "Ana Maria Ruiz" gives "Ana", and a name without spaces
                            // is used whole.
                            AccountFirstName = AccountName.Split(' ')[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        await ShowAlertDialog("", AppResources.Error);
                        App.Telemetry.Error(ex, GetType(), "OnLoadInitializer");
                    }
                    CustomerProfileInfo = await Task.Run(() => customerService.GetProfileInfoAsync(credentialsService.AuthToken, false));

                    var accountsResponse = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, false);
                    // Builds today's date at midnight by formatting it as en-US "M/dd/yyyy" and
                    // parsing it back with the same pattern. The result is what premise dates,
                    // parsed with that pattern, are compared against.
                    var currentDate = DateTime.Now;
                    currentDate = Convert.ToDateTime(currentDate.Date);
                    var currentDateString = currentDate.ToString("M/dd/yyyy", new System.Globalization.CultureInfo("en-US"));

                    DateTime currentDateFormated = DateTime.ParseExact(currentDateString, "M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                    var premisesResponse = await customerService.GetPremisesAsync(App.Locator.CredentialsService.AuthToken, App.Locator.CredentialsService.BPID, false);

                    activeAccountCount = 0;
                    PremisesModels.Clear();
                    // Only accounts flagged active are counted. A null response or a null account
                    // list leaves activeAccountCount at zero.
                    List<AccountInfo> activeAccounts = accountsResponse?.Accounts?.Where(x => x.IsAccountActive)?.ToList();
                    if (activeAccounts != null)
                        activeAccountCount = activeAccounts.Count();

                    // The premise rows and the service-location flag are built only when at least
                    // one of the two responses arrived. Inside, premises are still skipped if
                    // their own response or list is null or empty.
                    if (premisesResponse != null || activeAccounts != null)
                    {
                        if (premisesResponse != null && premisesResponse.premises != null && premisesResponse.premises.Count > 0)
                        {
                            foreach (var premise in premisesResponse.premises)
                            {
                                if (premise.serviceAddress != null)
                                {
                                    if (!string.IsNullOrEmpty(premise.serviceAddress.line_1) && !string.IsNullOrEmpty(premise.serviceAddress.postal_code) && !string.IsNullOrEmpty(premise.serviceAddress.state) && !string.IsNullOrEmpty(premise.serviceAddress.city))
                                    {
                                        // The try covers one premise at a time. A date that does
                                        // not match "M/dd/yyyy" is logged, and only that row is
                                        // skipped while the loop goes on.
                                        try
                                        {
                                            DateTime? contractAccountStartDate = null;
                                            DateTime? contractAccountEndDate = null;

                                            if (premise.contractAccountStartDate != null)
                                            {
                                                contractAccountStartDate = DateTime.ParseExact(premise.contractAccountStartDate, "M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            if (premise.contractAccountEndDate != null)
                                            {
                                                contractAccountEndDate = DateTime.ParseExact(premise.contractAccountEndDate, "M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                            }

                                            // Computed before the date branch, so both kinds of
                                            // row carry the same list. It is null for combinations
                                            // GetAllowedActionsForPremise does not cover, such as
                                            // a future start that also has an end date.
                                            List<string> actionItems = GetAllowedActionsForPremise(contractAccountStartDate, contractAccountEndDate);

                                            // Chooses a future-start row. A null start date makes
                                            // the lifted ">" false, so premises without a start
                                            // date fall to the else branch. In this branch, the
                                            // move-in line is shown with its prefix, for example
                                            // "Move in Date: " followed by the raw start string.
                                            if (contractAccountStartDate != currentDateFormated && contractAccountStartDate > currentDateFormated)
                                            {
                                                Premises premises = new Premises
                                                {
                                                    Premisesaddress = premise.serviceAddress?.line_1 + ", " + premise.serviceAddress?.line_2,
                                                    CityandZip = premise.serviceAddress?.city + ", " + premise.serviceAddress?.state + " " + premise.serviceAddress?.postal_code,
                                                    ServiceAddress = new ServiceAddress()
                                                    {
                                                        Address = premise.serviceAddress?.line_1,
                                                        Address2 = premise.serviceAddress?.line_2,
                                                        City = premise.serviceAddress?.city,
                                                        PostalCode = premise.serviceAddress?.postal_code
                                                    },
                                                    InstallaccountNumber = premise.installationAccountNumber,
                                                    InstallaccountNumberWithHash = "#" + premise.installationAccountNumber,
                                                    IsMoveInDateVisible = true,
                                                    MoveInDate = moveInDateText + premise.contractAccountStartDate,
                                                    StartActionItem = actionItems
                                                };

                                                // For a future start, the move-out line is shown
                                                // only when the end date is also after today. An end
                                                // date of today or earlier, or no end date, hides
                                                // it.
                                                if (contractAccountEndDate != null && contractAccountEndDate > currentDateFormated)
                                                {
                                                    premises.IsMoveOutDateVisible = true;
                                                    premises.MoveOutDate = "Move out Date: " + premise.contractAccountEndDate;
                                                }
                                                else
                                                {
                                                    premises.IsMoveOutDateVisible = false;
                                                }
                                                // De-duplicates by installation account number. The
                                                // first premise seen with a number wins, and later
                                                // premises with the same number are dropped.
                                                if (!PremisesModels.Any(x => x.InstallaccountNumber == premises.InstallaccountNumber))
                                                { PremisesModels.Add(premises); }
                                            }
                                            else
                                            {
                                                // Row for a start on or before today, or with no
                                                // start date. The move-in text is kept without the
                                                // prefix and its line is hidden, which is why
                                                // InitializeStopServiceManager parses the text with
                                                // or without the prefix.
                                                Premises premises = new Premises
                                                {
                                                    Premisesaddress = premise.serviceAddress?.line_1 + ", " + premise.serviceAddress?.line_2,
                                                    CityandZip = premise.serviceAddress?.city + ", " + premise.serviceAddress?.state + " " + premise.serviceAddress?.postal_code,
                                                    ServiceAddress = new ServiceAddress()
                                                    {
                                                        Address = premise.serviceAddress?.line_1,
                                                        Address2 = premise.serviceAddress?.line_2,
                                                        City = premise.serviceAddress?.city,
                                                        PostalCode = premise.serviceAddress?.postal_code
                                                    },
                                                    InstallaccountNumber = premise.installationAccountNumber,
                                                    InstallaccountNumberWithHash = "#" + premise.installationAccountNumber,
                                                    IsMoveInDateVisible = false,
                                                    MoveInDate = premise.contractAccountStartDate,
                                                    StartActionItem = actionItems
                                                };

                                                // Here the move-out line is shown whenever the
                                                // service sent an end date, whether that date is
                                                // past or future.
                                                if (premise.contractAccountEndDate != null)
                                                {
                                                    premises.IsMoveOutDateVisible = true;
                                                    premises.MoveOutDate = "Move out Date: " + premise.contractAccountEndDate;
                                                }
                                                else
                                                {
                                                    premises.IsMoveOutDateVisible = false;
                                                }

                                                if (!PremisesModels.Any(x => x.InstallaccountNumber == premises.InstallaccountNumber))
                                                { PremisesModels.Add(premises); }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            App.Telemetry.Error(ex, GetType(), "OnLoadInitializer");
                                        }
                                    }
                                }
                            }
                        }

                        // Up to five active accounts keep service location enabled. With six or
                        // more it is disabled, and this runs even when no premise rows were built.
                        if (activeAccountCount <= 5)
                        {
                            IsServiceLocationEnable = true;
                        }
                        else
                        {
                            IsServiceLocationEnable = false;
                        }

                        // Sorts rows numerically by installation account number and replaces the
                        // collection, so the binding sees a new instance. For example, "1000"
                        // sorts after "999". A number that is not numeric makes Convert.ToInt64
                        // throw, which the outer generic catch reports.
                        PremisesModels = new ObservableCollection<Premises>(PremisesModels.OrderBy(x => Convert.ToInt64(x.InstallaccountNumber)).ToList());
                    }
                    // The session copy is written even when the response is null, so other pages
                    // see null rather than the previous user's accounts.
                    AppSession.Accounts = accountsResponse?.Accounts;
                    AppSession.ServiceNotification = accountsResponse?.Notification?.ToString();
                    // The picker icon appears only with more than one account. With no accounts,
                    // the indicator is cleared and SelectedAccount keeps whatever value it had.
                    if (accountsResponse?.Accounts?.Count > 0)
                    {
                        if (accountsResponse.Accounts.Count > 1)
                        {
                            IsAccountsPickerIconVisible = true;
                        }
                        else
                        {
                            IsAccountsPickerIconVisible = false;
                        }
                        Accounts.Clear();

                        foreach (var account in accountsResponse.Accounts)
                        {
                            Accounts.Add(account);
                        }
                        // The stored account is restored only if an account with the same trimmed
                        // number is still in the list. Otherwise, the first account is used and
                        // saved back as the last viewed account.
                        AccountInfo lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                        bool acc = false;
                        if (lastViewedAccount != null && Accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                            acc = true;

                        if (lastViewedAccount == null || acc == false)
                        {
                            lastViewedAccount = Accounts.FirstOrDefault();
                            appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                        }

                        // Setting the property runs ContractAccountSelectionChanged when the value
                        // changed. That method's finally block turns off the activity indicator
                        // before the drafts fetch below completes.
                        SelectedAccount = lastViewedAccount;
                        // Sent after Accounts is filled and an account is selected, so subscribers
                        // that read this view model see the final state.
                        MessagingCenter.Send(this, "AccountsChanged");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                    }
                    accountsResponse = null;
                }

                // Get Unfinished Applications
                var handlder = ApplicationDraftsHandler.Instance(customerService);

                // Runs whether or not the device was online. A non-empty list of unfinished
                // applications shows the message that links to the manage-applications page.
                await handlder.FetchApplicationsAsync();
                IsManageApplicationMessageVisible = handlder.Applications.Count > 0 ? true : false;
                handlder = default;
            }
            catch (HttpRequestExceptionEx ex)
            {
                // Service errors show the server's message when one is present and a fixed
                // system-issue text otherwise. These errors are not sent to telemetry, while the
                // generic catch below does log them.
                IsActivityInProgress = false;
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), "OnLoadInitializer");
                await ShowAlertDialog("", AppResources.Error);
            }
            finally
            {
                // Always clears the indicator and the reentry flag. This includes the offline
                // path, where the flag was never raised.
                IsActivityInProgress = false;
                isOnLoadInitilizer = false;
            }
        }

        /// <summary>
        /// Writes the chosen account to local storage and copies its number, trimmed first address
        /// line and unit description into the header fields. The IsContractAccountChangedInProgress
        /// flag makes a nested call return at once. A null account skips the work, but the finally
        /// block still clears the refresh and activity flags.
        /// </summary>
        public async Task ContractAccountSelectionChanged(AccountInfo value)
        {
            if (IsContractAccountChangedInProgress)
                return;

            try
            {
                IsContractAccountChangedInProgress = true;

                if (value != null)
                {
                    IsActivityInProgress = true;
                    // Saving here keeps the stored last viewed account in step with every
                    // selection. OnLoadInitializer reads it back on the next load.
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = value.AccountNumber.Trim();
                    Address = value.unFormattedAddress?.line_1?.Trim();
                    UnitNumber = value.UnitNumberDescription;
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, GetType(), "ContractAccountSelectionChanged");
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, GetType(), "ContractAccountSelectionChanged");
            }
            finally
            {
                // The finally block resets IsUserRefreshing and IsActivityInProgress, so selecting
                // an account also stops a pull-to-refresh spinner or a load indicator started
                // elsewhere.
                IsContractAccountChangedInProgress = false;
                IsUserRefreshing = false;
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// On Go Click
        /// </summary>
        private async Task OnGoClickAsync(object parameter)
        {
            // The tapped row arrives as the command parameter. A parameter that is not a
            // ManagePremises gives null, and nothing happens.
            ObjmanagePremises = parameter as ManagePremises;

            if (objmanagePremises != null)
            {
                // The case labels must equal the ActionItems strings exactly. An action with no
                // matching label falls through the switch without doing anything.
                switch (objmanagePremises.SelectedPickerItem)
                {
                    case "Stop Service":
                        try
                        {
                            IsActivityInProgress = true;

                            // First throws when no loaded account has the row's account number.
                            // The catch then shows the system-issues alert.
                            AccountInfo lastViewedAccountStop = Accounts.First(x => x.AccountNumber == objmanagePremises.AccountNumber);

                            // Stop service requires the profile loaded at page load, with
                            // FraudCheck false. Otherwise, the user is told to call customer
                            // service.
                            if (CustomerProfileInfo != null && !CustomerProfileInfo.FraudCheck)
                            {
                                var contractItemsResponse = await accountService.GetContractItems(objmanagePremises.AccountNumber, credentialsService.AuthToken, false);

                                var contractItemList = contractItemsResponse?.contractItems?.ToList();

                                if (contractItemList != null && contractItemList.Count > 0)
                                {
                                    // Installations are looked up for the premise of the first
                                    // contract item only. The response is kept in
                                    // PremiseInstallations for InitializeStopServiceManager.
                                    var response = await installationService.GetPremiseInstallations(contractItemList.FirstOrDefault().PremiseID, false);
                                    PremiseInstallations = response;

                                    // A non-empty result from the premise check blocks the
                                    // request. Only an empty list lets the flow continue.
                                    var stopServiceEligibleDays = premiseCheck.PerformMoveOutPremiseCheck(lastViewedAccountStop, PremiseInstallations.Installations, contractItemList);

                                    if (stopServiceEligibleDays.Count > 0)
                                    {
                                        await dialogService.ShowError("We're unable to complete your request. Please call Customer Service at 1-800-555-0100.", Constants.AlertTitle, AppResources.OKParameter, null);
                                    }
                                    else
                                    {
                                        // Fills the shared stop-service state on a background task
                                        // before navigating, so the next page reads complete
                                        // values. Passing true marks the stop workflow.
                                        await Task.Run(() => InitializeStopServiceManager(contractItemList, true));
                                        await navigationService.NavigateToAsync("StopServiceLeasedServiceInstallationPage");
                                    }
                                }
                                else
                                {
                                    await dialogService.ShowError("Not eligible to make a stop service request", "Error", AppResources.OKParameter, null);
                                }
                            }
                            else
                            {
                                await dialogService.ShowError("We're unable to complete your request. Please call Customer Service at 1-800-555-0100.", "We're Sorry", AppResources.OKParameter, null);
                            }
                        }

                        catch (Exception ex)
                        {
                            IsActivityInProgress = false;
                            await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                            App.Telemetry.Error(ex, GetType(), "OnGoClickAsync");
                        }
                        IsActivityInProgress = false;

                        break;

                    case "Move Service":
                        try
                        {
                            IsActivityInProgress = true;

                            // The start-service workflow is set to Move before any checks, so it
                            // stays set even when a check below rejects the request.
                            StartServiceManager.Instance.Workflow = WorkflowType.Move;
                            AccountInfo lastViewedAccountMove = Accounts.First(x => x.AccountNumber == objmanagePremises.AccountNumber);

                            if (CustomerProfileInfo != null && !CustomerProfileInfo.FraudCheck)
                            {
                                var contractItemsResponse = await accountService.GetContractItems(objmanagePremises.AccountNumber, credentialsService.AuthToken, false);
                                var contractItemList = contractItemsResponse?.contractItems?.ToList();
                                if (contractItemList != null && contractItemList.Count > 0)
                                {
                                    var response = await installationService.GetPremiseInstallations(contractItemList.FirstOrDefault().PremiseID, false);
                                    PremiseInstallations = response;

                                    var stopServiceEligibleDays = premiseCheck.PerformMoveOutPremiseCheck(lastViewedAccountMove, PremiseInstallations.Installations, contractItemList);

                                    if (stopServiceEligibleDays.Count > 0)
                                    {
                                        await dialogService.ShowError("We're unable to complete your request. Please call Customer Service at 1-800-555-0100.", Constants.AlertTitle, AppResources.OKParameter, null);
                                    }
                                    else
                                    {
                                        // The move flow uses the same stop-service page and setup,
                                        // with false so that StopServiceManager's workflow becomes
                                        // Move.
                                        await Task.Run(() => InitializeStopServiceManager(contractItemList, false));
                                        await navigationService.NavigateToAsync("StopServiceLeasedServiceInstallationPage");
                                    }
                                }
                                else
                                {
                                    // Unlike stop service, an empty contract-item list here shows
                                    // the system-issues alert and not a not-eligible message.
                                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                                }
                            }
                            else
                            {
                                await dialogService.ShowError("We're unable to complete your request. Please call Customer Service at 1-800-555-0100.", "We're Sorry", AppResources.OKParameter, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            IsActivityInProgress = false;
                            await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                            App.Telemetry.Error(ex, GetType(), "OnGoClickAsync");
                        }
                        IsActivityInProgress = false;

                        break;

                    case "Cancel Start Service Request":
                        {
                            // Cancelling needs no checks here. The row goes straight to the cancel
                            // page as its navigation parameter.
                            await navigationService.NavigateToAsync("CancelStartServicePage", objmanagePremises);
                            break;
                        }
                    case "Change Start Service Request":
                        {
                            try
                            {
                                IsActivityInProgress = true;

                                var contractItemsResponse = await accountService.GetContractItems(objmanagePremises.AccountNumber, credentialsService.AuthToken, false);
                                var contractItemList = contractItemsResponse?.contractItems?.ToList();
                                if (contractItemList != null && contractItemList.Count > 0)
                                {
                                    // Gets the intersection of all items' allowed move-in windows.
                                    // DateTime.MinValue on either end marks a window that could
                                    // not be formed.
                                    Dictionary<string, DateTime> startDateRange = GetRestrictiveMoveInDateRange(contractItemList);

                                    // An empty dictionary, which only happens after an exception
                                    // inside GetRestrictiveMoveInDateRange, passes this test. The
                                    // lookups below then throw, and the catch shows the
                                    // system-issues alert.
                                    if (startDateRange != null && startDateRange.Count > 0 && (startDateRange["From"] == DateTime.MinValue || startDateRange["To"] == DateTime.MinValue))
                                    {
                                        IsActivityInProgress = false;
                                        await ShowAlertDialog("Not eligible to change start date.");
                                    }
                                    else
                                    {
                                        // The window start is raised to today's UTC date when it
                                        // lies in the past. The raised value is used only for the
                                        // check, and the page still receives the original From.
                                        DateTime lastMoveInDate = startDateRange["From"];
                                        if (lastMoveInDate < DateTime.UtcNow)
                                            lastMoveInDate = DateTime.UtcNow.Date;

                                        DateTime maxMoveInDate = startDateRange["To"];

                                        // The window must end on or after the raised start and at
                                        // or after the current UTC moment. Because To is a date at
                                        // midnight, a window ending today fails once the UTC day
                                        // has begun.
                                        if (maxMoveInDate >= lastMoveInDate && maxMoveInDate >= DateTime.UtcNow)
                                        {
                                            IsActivityInProgress = false;
                                            // The page receives the unclamped range and the first
                                            // contract item's premise ID through the row
                                            // parameter.
                                            objmanagePremises.ChangeStartDateFrom = startDateRange["From"];
                                            objmanagePremises.ChangeStartDateTo = startDateRange["To"];
                                            objmanagePremises.PremiseID = contractItemList.FirstOrDefault().PremiseID;
                                            await navigationService.NavigateToAsync("StartDateChangePage", objmanagePremises);
                                        }
                                        else
                                        {
                                            IsActivityInProgress = false;
                                            await ShowAlertDialog("Not eligible to change start date.");
                                        }
                                    }
                                }
                                else
                                {
                                    IsActivityInProgress = false;
                                    await ShowAlertDialog("Not eligible to change start date.");
                                }
                            }
                            catch (Exception ex)
                            {
                                IsActivityInProgress = false;
                                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                                App.Telemetry.Error(ex, GetType(), "OnGoClickAsync");
                            }

                            break;
                        }
                    case "Edit Mailing Address":
                        {
                            // Selecting the row's account first runs
                            // ContractAccountSelectionChanged, so the account page opens on that
                            // account. First throws if the account is not loaded, and nothing here
                            // catches that.
                            SelectedAccount = Accounts.First(x => x.AccountNumber == objmanagePremises.AccountNumber);
                            await navigationService.NavigateToAsync("AccountInformationPage", objmanagePremises);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Copies the tapped premise's address, installations, date range, deposit total, agreement
        /// IDs, workflow and move-in date into the shared stop-service state. It relies on
        /// OnGoClickAsync having set objmanagePremises and PremiseInstallations. Any exception is
        /// logged only, which leaves the values assigned before the failure in place.
        /// </summary>
        private void InitializeStopServiceManager(List<ContractItem> contractItemList, bool isStopFlow)
        {
            try
            {
                // Rows are matched on their installation account number against the row
                // parameter's account number. The first match supplies the service address.
                var premise = PremisesModels.Where(x => x.InstallaccountNumber == objmanagePremises.AccountNumber).FirstOrDefault();
                StopServiceManager.StopServiceManagerInstance.ServiceAddress = premise.ServiceAddress;
                StopServiceManager.StopServiceManagerInstance.PremiseDetails = PremiseInstallations;
                StopServiceManager.StopServiceManagerInstance.ManagePremises = objmanagePremises;
                StopServiceManager.StopServiceManagerInstance.Installations = PremiseInstallations.Installations;

                var stopServiceMoveOutDateRange = GetRestrictiveMoveOutDateRange(contractItemList);

                // An empty range, which the helper returns after an exception, gives
                // DateTime.MinValue for both bounds.
                StopServiceManager.StopServiceManagerInstance.StopDateFrom = stopServiceMoveOutDateRange.ContainsKey("From") == true ? stopServiceMoveOutDateRange["From"] : DateTime.MinValue;
                StopServiceManager.StopServiceManagerInstance.StopDateTo = stopServiceMoveOutDateRange.ContainsKey("To") == true ? stopServiceMoveOutDateRange["To"] : DateTime.MinValue;
                // The deposit is the sum over all contract items. For example, deposits of 50 and
                // 75 give 125.
                StopServiceManager.StopServiceManagerInstance.SecurityDepositAmount = contractItemList.Sum(contractac => contractac.SecDepositAmt);
                StopServiceManager.StopServiceManagerInstance.BusinessAgreementID = contractItemList?.FirstOrDefault()?.BusinessAgreementID;
                StopServiceManager.StopServiceManagerInstance.ContractAccountID = contractItemList?.First().BusinessAgreementID.ToString();

                if (isStopFlow)
                {
                    StopServiceManager.StopServiceManagerInstance.Workflow = WorkflowType.Stop;
                }
                else
                {
                    StopServiceManager.StopServiceManagerInstance.Workflow = WorkflowType.Move;
                }

                // Ensuring that the move-in date used for validation is the same as the one being displayed on the confirmation page.
                var requestMoveInDateString = ObjmanagePremises.MoveInDate;
                // Rows with a future start carry the prefixed text. It is stripped and normalised
                // to "MM/dd/yyyy" before parsing. Rows without the prefix must already match
                // "MM/dd/yyyy" or "M/dd/yyyy".
                if (requestMoveInDateString.Contains(moveInDateText))
                {
                    requestMoveInDateString = requestMoveInDateString.Replace(moveInDateText, "");
                    requestMoveInDateString = Convert.ToDateTime(requestMoveInDateString).ToString("MM/dd/yyyy");
                }
                // Either form parses, so "3/05/2025" and "03/05/2025" give the same date. Text
                // that matches neither makes ParseExact throw, and the catch logs it.
                StopServiceManager.StopServiceManagerInstance.MoveInDate = DateTime.ParseExact(requestMoveInDateString.Trim(), new[] { "MM/dd/yyyy", "M/dd/yyyy" }, new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.None);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "InitializeStopServiceManager");
            }
        }

        /// <summary>
        /// Builds the stop window shared by all contract items: the latest allowed start and the
        /// earliest allowed end. For example, starts on days 3 and 5 with ends on days 20 and 15
        /// give days 5 to 15. An empty list makes Max throw, and the method then returns an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, DateTime> GetRestrictiveMoveOutDateRange(List<ContractItem> contractItems)
        {
            List<DateTime> allowedMoveOutStartDates = new List<DateTime>();
            List<DateTime> allowedMoveOutEndDates = new List<DateTime>();
            Dictionary<string, DateTime> MoveOutDateRange = new Dictionary<string, DateTime>();
            try
            {
                foreach (var contractac in contractItems)
                {
                    allowedMoveOutStartDates.Add(contractac.AllowMODteFrom);
                    allowedMoveOutEndDates.Add(contractac.AllowMODteTo);
                }
                // Unlike the move-in helper, MinValue dates are not filtered out here. A MinValue
                // start loses to any real start in Max, but a MinValue end wins Min.
                DateTime from = allowedMoveOutStartDates.Max(r => r.Date);
                // A window start in the past is moved up to today's local date, so the stop page
                // never offers past days.
                if (from < DateTime.Now)
                {
                    from = DateTime.Now.Date;
                }
                DateTime? to = (allowedMoveOutEndDates.Min(r => r.Date));
                MoveOutDateRange.Add("From", from);
                MoveOutDateRange.Add("To", Convert.ToDateTime(to));
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "GetRestrictiveMoveOutDateRange");
            }
            // Holds both keys after success and neither key after an exception. Callers check with
            // ContainsKey before reading.
            return MoveOutDateRange;
        }

        /// <summary>
        /// Builds the move-in window shared by all contract items: the latest allowed start and the
        /// earliest allowed end, ignoring items that carry DateTime.MinValue. If no item supplies a
        /// start or an end, that bound stays MinValue, which the change-start branch treats as not
        /// eligible.
        /// </summary>
        private Dictionary<string, DateTime> GetRestrictiveMoveInDateRange(List<ContractItem> contractItems)
        {
            List<DateTime> allowedMoveInStartDates = new List<DateTime>();
            List<DateTime> allowedMoveInEndDates = new List<DateTime>();
            DateTime from = DateTime.MinValue;
            DateTime to = DateTime.MinValue;
            Dictionary<string, DateTime> MoveInDateRange = new Dictionary<string, DateTime>();
            try
            {
                foreach (var contractac in contractItems)
                {
                    // Start and end dates are filtered separately, so an item can add its end date
                    // even when its start date is missing.
                    if (contractac.AllowMIDteFrom != DateTime.MinValue)
                    {
                        allowedMoveInStartDates.Add(contractac.AllowMIDteFrom);
                    }
                    if (contractac.AllowMIDteTo != DateTime.MinValue)
                    {
                        allowedMoveInEndDates.Add(contractac.AllowMIDteTo);
                    }
                }
                if (allowedMoveInStartDates.Count > 0)
                {
                    from = allowedMoveInStartDates.Max(r => r.Date);
                }
                if (allowedMoveInEndDates.Count > 0)
                {
                    to = allowedMoveInEndDates.Min(r => r.Date);
                }
                // Both keys are always written unless an exception occurs first, so a normal
                // return never yields an empty dictionary.
                MoveInDateRange.Add("From", from);
                MoveInDateRange.Add("To", to);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "GetRestrictiveMoveInDateRange");
            }
            return MoveInDateRange;
        }

        /// <summary>
        ///  Picker SelectedIndexChanged handler
        /// </summary>
        /// <param name="sender"></param>
        private void OnClickSelectedIndexChanged(object sender)
        {
            Picker btnDynamic = sender as Picker;
            if (btnDynamic != null)
            {
                var selecteditem = btnDynamic.SelectedItem;
            }
        }

        /// <summary>
        /// Blanks the header fields, empties both collections and hides the picker icon. It then
        /// clears both flow view models. Errors are logged and not rethrown, so OnLoadInitializer
        /// goes on loading after a failed reset.
        /// </summary>
        public async Task ResetPage()
        {
            try
            {
                AccountName = string.Empty;
                AccountNumber = string.Empty;
                Address = string.Empty;
                UnitNumber = string.Empty;
                Accounts.Clear();
                PaymentBalance = 0.0;
                PremisesModels.Clear();
                IsAccountsPickerIconVisible = false;

                // Stop is reset before start. Both helpers reset the mailing navigation and
                // mailing address view models and the back-button flag, so those are cleared
                // twice.
                await ResetStopServiceFlowPageContent();
                await ResetStartServiceFlowPageContent();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ResetPage");
            }
        }

        /// <summary>
        /// Clears StartServiceManager and each start-flow view model resolved through App.Locator,
        /// so a new start request begins empty. It also clears CanHideBackButton on the locator's
        /// ManageMyPremises instance, not necessarily on this instance.
        /// </summary>
        private static async Task ResetStartServiceFlowPageContent()
        {
            StartServiceManager.Clear();
            App.Locator.StartServiceMailingServiceNavigationPageVM.ResetContent();
            await App.Locator.StartServiceMailingAddressViewModel.ResetPageAsync();
            App.Locator.StartServiceServiceAddressViewModel.ResetFields();
            App.Locator.StartServiceAccountAdditionsViewModel.ResetContents();
            App.Locator.StartServiceSummaryViewModel.ResetContent();
            App.Locator.StartServiceLeasedServicesCustomerInformationViewModel.ResetContents();
            App.Locator.StartServiceCreatePersonalIdentifierViewModel.ResetContent();
            App.Locator.StartServiceDateRenewableViewModel.ResetContent();
            App.Locator.ManageMyPremises.CanHideBackButton = false;
        }

        /// <summary>
        /// Clears StopServiceManager and each stop-flow view model resolved through App.Locator
        /// before a new load. Like the start helper, it resets the locator's ManageMyPremises
        /// back-button flag.
        /// </summary>
        private static async Task ResetStopServiceFlowPageContent()
        {
            StopServiceManager.Clear();
            App.Locator.StartServiceMailingServiceNavigationPageVM.ResetContent();
            await App.Locator.StartServiceMailingAddressViewModel.ResetPageAsync();
            App.Locator.StopServiceLeasedServiceInstallationViewModel.ResetContent();
            App.Locator.stopServiceLeasedEquipmentViewModel.ResetContent();
            App.Locator.StopServiceDateSelectionViewModel.ResetContent();
            App.Locator.StopServiceSummaryViewModel.ResetContent();
            App.Locator.StopServiceConfirmSummaryViewModel.ResetContent();
            App.Locator.StartServiceLeasedServicesCustomerInformationViewModel.ResetContents();
            App.Locator.ManageMyPremises.CanHideBackButton = false;
        }

        /// <summary>
        /// Chooses the actions for a row from its contract dates compared with today at midnight. A
        /// start on or before today gives stop, move and edit when there is no end date, and only
        /// edit when there is an end date, past or future. A future start with no end gives change,
        /// cancel and edit. Any other combination, including a null start date, returns null.
        /// </summary>
        private List<string> GetAllowedActionsForPremise(DateTime? contractStartDate, DateTime? contractEndDate)
        {
            var currentDate = DateTime.Now;
            currentDate = Convert.ToDateTime(currentDate.Date);
            var currentDateString = currentDate.ToString("M/dd/yyyy", new System.Globalization.CultureInfo("en-US"));

            DateTime currentDateFormated = DateTime.ParseExact(currentDateString, "M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            // Lifted comparisons with a null date are false, so the explicit end-date null checks
            // decide between the first two branches.
            if (contractStartDate <= currentDateFormated && contractEndDate <= currentDateFormated && contractEndDate != null)
            {
                return new List<string> { ActionItems[4] };
            }
            else if (contractStartDate <= currentDateFormated && contractEndDate == null)
            {
                return new List<string> { ActionItems[0], ActionItems[1], ActionItems[4] };
            }
            else if (contractStartDate <= currentDateFormated && contractEndDate > currentDateFormated)
            {
                return new List<string> { ActionItems[4] };
            }
            else if (contractStartDate > currentDateFormated && contractEndDate == null)
            {
                return new List<string> { ActionItems[2], ActionItems[3], ActionItems[4] };
            }

            return null;
        }
        /// <summary>
        /// Starts a new service application from a freshly fetched profile. Business customers go
        /// to the web application page, and other customers continue only when FraudCheck is false.
        /// A null profile does nothing, and the finally block always clears the indicator,
        /// including after the web navigation.
        /// </summary>
        public async Task NavigateToTenantOwnerScreenAsync()
        {
            try
            {
                IsActivityInProgress = true;

                // Fetched again without cache instead of reusing CustomerProfileInfo, so the
                // checks use the current profile.
                ProfileInfo customerProfileInfo = await customerService.GetProfileInfoAsync(credentialsService.AuthToken, false);

                if (customerProfileInfo != null)
                {
                    if (customerProfileInfo.IsBusinessCustomer)
                    {
                        await NavigateToApplicationWebAsync();
                    }
                    else
                    if (customerProfileInfo.FraudCheck == false)
                    {
                        // The start flow is cleared before the workflow is set to Start. Reversing
                        // the order would let Clear discard the workflow that was just set.
                        await ResetStartServiceFlowPageContent();
                        StartServiceManager.Instance.Workflow = WorkflowType.Start;
                        await navigationService.NavigateToAsync("TenantOwnerPage");
                    }
                    else
                    {
                        await dialogService.ShowError("We're unable to complete your request. Please call Customer Service at 1-800-555-0100.", "We're Sorry", AppResources.OKParameter, null);
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(ex, GetType(), "NavigateToTenantOwnerScreenAsync");
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(ex, GetType(), "NavigateToTenantOwnerScreenAsync");
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }
        /// <summary>
        /// Opens the business application in a web page, authenticated with the current token. On
        /// success, the indicator stays on for the caller to clear. Any exception clears it and
        /// shows the system-issues alert.
        /// </summary>
        public async Task NavigateToApplicationWebAsync()
        {
            IsActivityInProgress = true;

            try
            {
                // The token comes from a credentials service resolved from the container. This
                // local variable hides the injected field of the same name.
                ICredentialsService credentialsService = SimpleIoc.Default.GetInstance<ICredentialsService>();
                // The contract account is the accountNumber field, which
                // ContractAccountSelectionChanged set from the selected account. It is empty if no
                // account has been selected since the last reset.
                WebViewAuthRequest requestDto = new WebViewAuthRequest
                {
                    destination = GlobalSetting.Instance.JwtAuthRedirectUri,
                    jwtToken = credentialsService.AuthToken,
                    ContractAccountId = accountNumber,
                    relativePath = string.Format(GlobalSetting.Instance.SitecoreStartApplicationBusinessCustomerRelativePath)
                };
                await navigationService.NavigateToAsync("OpenSavedApplicationWebPage", requestDto);
            }
            catch
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Utilities.Constants.AlertTitle);
            }
        }

        /// <summary>
        /// The manage-applications page receives false as its navigation parameter.
        /// </summary>
        public async Task NavigateToManageApplicationsPage()
        {
            await navigationService.NavigateToAsync("ManageApplicationsPage", false);
        }

        /// <summary>
        /// Execute TapAccountsDropDownIcon
        /// </summary>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            // Focusing the picker passed as the command parameter opens its list. A parameter that
            // is not a Picker throws InvalidCastException, which is logged only.
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ExecuteTapAccountsDropDownIcon");
            }
        }
        #endregion
    }
}
