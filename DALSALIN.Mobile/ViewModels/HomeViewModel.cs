/*
 * Drives the signed-in home screen. On appearing it re-checks a remembered login, then loads the
 * customer's name, contract accounts and the selected account's balance, and it exposes commands
 * for payment, autopay, outage and help pages. Control flows from OnAppearingAsync or OnRefreshed
 * into OnLoadInitializer, which fills Accounts and assigns SelectedAccount. That setter starts
 * ContractAccountSelectionChanged, which calls GetBalance to work out the due date, credit text
 * and late-payment card. The chosen account is shared with other screens through MessagingCenter
 * messages and saved through IAppManager, and the busy flags IsActivityInProgress, isLoadingData
 * and IsContractAccountChangedInProgress keep taps, resets and overlapping account loads from
 * interleaving.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.Utilities;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Authentication;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Constants = DALSALIN.Mobile.Utilities.Constants;
using HttpRequestExceptionEx = DALSALIN.Mobile.Services.HttpRequestExceptionEx;

namespace DALSALIN.Mobile.ViewModels
{
    public class HomeViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Injected services: accounts and balances, app-wide state including the last viewed
        /// account, outage notification polling, and customer profile and name lookups.
        /// </summary>
        private IAccountService accountService;
        private IAppManager appManager;
        private IOutagesNotificationTimerActivity outagesNotificationTimerActivity;
        private ICustomerService customerService;
        /// <summary>
        /// Bound to the account picker; OnLoadInitializer replaces the whole collection instead of
        /// editing it, so bindings see a single Accounts change.
        /// </summary>
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        private bool shouldDisplayCreditText;
        private string accountNumber;
        private string accountName;
        private string greetingLabel;
        /// <summary>
        /// Starts at zero. GetBalance and ResetContent store double.MinValue here to mean "no
        /// balance available", which GetBalance excludes when deciding to show credit text.
        /// </summary>
        private double? paymentBalance = 0;
        private double? latePaymentBalance = 0;
        private string address;
        private string unitNumber;
        /// <summary>
        /// Becomes true only when the account list has more than one entry.
        /// </summary>
        private bool isAccountsPickerIconVisible = false;
        public HomeViewModel(IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountService accountService,
            ICustomerService customerService,
            IOutageNotificationsViewModel outageNotificationsViewModel,
            IAppManager appManager,
            IOutagesNotificationTimerActivity outagesNotificationTimerActivity,
            IPushNotificationDevice pushNotificationDevice,
            IBiometricAuthenticationService biometricAuthentication)
            : base(navigationService, dialogService)
        {
            // Both busy-flag assignments run synchronously inside the constructor, so the flag is
            // false again by the time the constructor returns.
            IsActivityInProgress = true;
            OutageNotificationsViewModel = outageNotificationsViewModel;
            this.pushNotificationDevice = pushNotificationDevice;
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.outagesNotificationTimerActivity = outagesNotificationTimerActivity;
            _biometricAuthentication = biometricAuthentication;
            // Each async handler is wrapped in an async lambda, so the command returns at the
            // first await; the handlers catch their own exceptions where shown.
            TapMakePayment = new RelayCommand(async () => await ExecuteTapMakePaymentAsync());
            TapAutoPay = new RelayCommand(async () => await ExecuteTapAutoPayAsync());
            // The command parameter is expected to be the Picker itself; see
            // ExecuteTapAccountsDropDownIcon.
            TapAccountsDropDownIcon = new RelayCommand<object>(obj => ExecuteTapAccountsDropDownIcon(obj));
            ViewOutageMapCommand = new RelayCommand(async () => await NavigateToViewOutageAsync());
            ReportElectricOutageCommand = new RelayCommand(async () => await NavigateToReportOutageAsync());
            ViewFAQCommand = new RelayCommand(async () => await NavigateToFAQPageAsync());
            ViewContactUsCommand = new RelayCommand(async () => await NavigateToContactUsAsync());
            OnLatePaymentCardDeleteCommand = new RelayCommand(() => CloseLatePaymentCardView());
            OutageMapCommand = new RelayCommand(async () => await NavigateToViewOutageAsync());
            FetchAppVersion();
            // Any AccountInfo published under "SelectedAccountChanged" becomes the selection here.
            // ContractAccountSelectionChanged publishes the same message, but the value is
            // unchanged at that point, so Set returns false and no second load starts.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", (account) =>
            {
                SelectedAccount = account;
            });
            IsActivityInProgress = false;
        }
        /// <summary>
        /// A plain auto-property: assigning it raises no PropertyChanged, so a bound view will not
        /// update after the first read.
        /// </summary>
        public bool IsMakePaymentBalanceControlContentVisible { get; set; }
        /// <summary>
        /// Public field that is true while OnLoadInitializer rebuilds the account list;
        /// ResetContent returns without clearing anything while it is set.
        /// </summary>
        public bool isLoadingData;
        public RelayCommand TapMakePayment { get; set; }
        public RelayCommand TapAutoPay { get; set; }
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand ViewOutageMapCommand { get; set; }
        public RelayCommand ReportElectricOutageCommand { get; set; }
        public RelayCommand ViewFAQCommand { get; set; }
        public RelayCommand ViewContactUsCommand { get; set; }
        public RelayCommand OnLatePaymentCardDeleteCommand { get; set; }
        public RelayCommand OutageMapCommand { get; set; }

        /// <summary>
        /// Formatted due date text, set by GetBalance only when there is an amount due, and cleared
        /// by ResetContent.
        /// </summary>
        public string DueDate
        {
            get { return dueDate; }
            set { Set(ref dueDate, value); }
        }

        public ObservableCollection<AccountInfo> Accounts
        {
            get { return accounts; }
            set
            {
                Set(ref accounts, value);
            }
        }

        public string AccountNumber
        {
            get { return accountNumber; }
            set { Set(ref accountNumber, value); }
        }

        public string AccountName
        {
            get { return accountName; }
            set { Set(ref accountName, value); }
        }

        public string GreetingLabel
        {
            get { return greetingLabel; }
            set { Set(ref greetingLabel, value); }
        }

        public string Address
        {
            get { return address; }
            set { Set(ref address, value); }
        }

        public string UnitNumber
        {
            get { return unitNumber; }
            set { Set(ref unitNumber, value); }
        }

        public double? PaymentBalance
        {
            get { return paymentBalance; }
            set { Set(ref paymentBalance, value); }
        }

        public bool ShouldDisplayCreditText
        {
            get { return shouldDisplayCreditText; }
            set { Set(ref shouldDisplayCreditText, value); }
        }

        public double? LatePaymentBalance
        {
            get { return latePaymentBalance; }
            set { Set(ref latePaymentBalance, value); }
        }

        public bool IsAccountsPickerIconVisible
        {
            get { return isAccountsPickerIconVisible; }
            set { Set(ref isAccountsPickerIconVisible, value); }
        }

        private AccountInfo selectedAccount;
        /// <summary>
        /// Setting a different account starts the account load without awaiting it. During a user
        /// refresh the cache is bypassed (useCache is !IsUserRefreshing). Assigning the same
        /// instance starts nothing.
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get => selectedAccount;
            set
            {
                if (Set(ref selectedAccount, value))
                    ContractAccountSelectionChanged(value, !IsUserRefreshing).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Re-entry guard for ContractAccountSelectionChanged; a selection made while it is true is
        /// picked up in that method's finally block.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; }
        private bool isMakePaymentEnabled = true;
        /// <summary>
        /// These two flags are always written as opposites by GetBalance; before the first balance
        /// load the view starts in the not-enrolled state.
        /// </summary>
        private bool isEnrolledToAutoPay;
        private bool isUnEnrolledToAutoPay = true;
        private string dueDate;
        private bool isPaymentAmountPositive;
        private string latePaymentAlert1;
        private string latePaymentAlert2;
        private bool isLatePaymentCardVisible;
        private HomePageItem sitecoreContent;

        public bool IsMakePaymentEnabled
        {
            get => isMakePaymentEnabled;
            set => Set(ref isMakePaymentEnabled, value);
        }

        public bool IsEnrolledAutoPay
        {
            get => isEnrolledToAutoPay;
            set => Set(ref isEnrolledToAutoPay, value);
        }
        public bool IsUnEnrolledAutoPay
        {
            get => isUnEnrolledToAutoPay;
            set => Set(ref isUnEnrolledToAutoPay, value);
        }

        /// <summary>
        /// The outer comparison only skips calling Set when the value is unchanged, which Set would
        /// also detect.
        /// </summary>
        public bool IsPaymentAmountPositive
        {
            get { return isPaymentAmountPositive; }
            set
            {
                if (isPaymentAmountPositive != value)
                {
                    Set(ref isPaymentAmountPositive, value);
                }
            }
        }

        public string LatePaymentAlert1
        {
            get { return latePaymentAlert1; }
            set { Set(ref latePaymentAlert1, value); }
        }

        public string LatePaymentAlert2
        {
            get { return latePaymentAlert2; }
            set { Set(ref latePaymentAlert2, value); }
        }

        /// <summary>
        /// Shown only when GetBalance finds an overdue past-due amount and the user has not closed
        /// the card this session.
        /// </summary>
        public bool IsLatePaymentCardVisible
        {
            get { return isLatePaymentCardVisible; }
            set
            {
                if (isLatePaymentCardVisible != value)
                {
                    Set(ref isLatePaymentCardVisible, value);
                }
            }
        }

        public HomePageItem SitecoreContent
        {
            get { return sitecoreContent; }
            set { Set(ref sitecoreContent, value); }
        }
        /// <summary>
        /// Public field shared with the outage notification logic; this view model forwards its
        /// appearing and disappearing events to it.
        /// </summary>
        public IOutageNotificationsViewModel OutageNotificationsViewModel;
        #region Lifecycle

        /// <summary>
        /// The finally block runs on every path, including the early returns after navigating to
        /// the landing page, so the network and API reachability check always follows.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            try
            {
                await base.OnAppearingAsync();
                // When isRedirected is set, all loading is skipped and only the finally block
                // runs.
                if (!isRedirected)
                {
                    SitecoreContent = App.SitecoreContent?.HomePageItem;
                    if (Settings.IsOptedForRememberMe)
                    {
                        try
                        {
                            // An expired remembered session is first renewed silently. If renewal
                            // fails the user is sent to sign in again, and nothing below runs.
                            if (App.Locator.AuthenticationService.isSessionExpired)
                            {
                                if (!await App.Locator.AppManager.RefreshLoginAsync())
                                {
                                    await navigationService.NavigateToAsync("LandingPage");
                                    return;
                                }
                                // This re-fetches accounts without the cache. Only MoreThanFive
                                // stops the flow; Unknown, returned when the request fails, lets
                                // loading continue.
                                MoreFiveAccountsStatus hasMoreThanFiveContractAccounts = await CheckForMoreThanFiveContractAccounts();

                                if (hasMoreThanFiveContractAccounts == MoreFiveAccountsStatus.MoreThanFive)
                                {
                                    // The dialog's callback logs out and navigates based on the
                                    // button chosen. Credentials are deleted right away, so the
                                    // next launch cannot restore this login automatically.
                                    await ShowAlertDialog(Constants.MoreThanFiveContractAccountsMessage, Constants.VisitDALSALINWebSiteButtonText, Constants.CancelButtonText, Constants.AlertTitle, async (x) => { await MoreThanFiveContractAccountsCallbackAsync(x); });
                                    App.Locator.CredentialsService.DeleteCredentials();
                                    return;
                                }
                                // If the OS has notifications turned off but a push token is still
                                // stored, the device is unenrolled. The token and the registration
                                // flag are cleared only when the unenroll call reports success, so
                                // a failed call is retried on a later expired-session appearance.
                                bool notificationsEnabled = Xamarin.Forms.DependencyService.Get<IDeviceNotifications>().AreNotificationsEnabled();
                                if (!notificationsEnabled && !string.IsNullOrWhiteSpace(GlobalSetting.Instance.DeviceTokenForPush))
                                {
                                    bool unEnrolled = await pushNotificationDevice.Unenroll(GlobalSetting.Instance.DeviceTokenForPush);
                                    if (unEnrolled)
                                    {
                                        Settings.IsDeviceRegisteredForPush = false;
                                        GlobalSetting.Instance.DeviceTokenForPush = null;
                                    }
                                }
                            }
                            if (Settings.IsBiometricAuthEnabled && !Settings.BiometricAuthComplete)
                            {
                                // only execute biometrics once since we don't need to do so continuously like we do for session timeouts
                                Settings.BiometricAuthComplete = true;
                                // BiometricAuthComplete is set before the prompt, so a failed,
                                // cancelled or throwing prompt is not shown again on later
                                // appearances.
                                var biometricResult = await _biometricAuthentication?.AuthenticateAsync(System.Threading.CancellationToken.None);
                                // Only an explicit false counts as failure; a null result falls
                                // through to SetupAfterAuthentication.
                                if (biometricResult?.Authenticated == false)
                                {
                                    // if biometrics fails they will have to log in with password instead so we'll disable it and delete stored credentials
                                    Settings.IsOptedForRememberMe = false;
                                    Settings.IsBiometricAuthEnabled = false;
                                    App.Locator.CredentialsService.DeleteCredentials();
                                    await navigationService.NavigateToAsync("LandingPage");
                                    return;
                                }
                            }
                            // Runs after every successful remembered-login check, whether or not
                            // the session had expired or biometrics ran.
                            App.Locator.AppManager.SetupAfterAuthentication();
                        }
                        catch (Exception e)
                        {
                            // Any exception in the remembered-login checks is treated as a failed
                            // login: the user goes to the landing page before the error is logged.
                            await navigationService.NavigateToAsync("LandingPage");
                            App.Telemetry.Error(e, GetType(), nameof(OnAppearingAsync));
                            return;
                        }
                    }
                    // The outage notification logic is told about the appearance before account
                    // data loads.
                    await OutageNotificationsViewModel.CurrentPageOnAppearingAsync(this);
                    await OnLoadInitializer();

                    return;
                }
            }
            finally
            {
                IsActivityInProgress = false;
                INetworkStateManager networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();
                // Captured on every appearance, including redirected ones; CheckIfAPIReachable
                // returns null when the API answers, and otherwise an error whose message is
                // shown.
                IsNetworkConnected = networkStateManager.IsConnected;
                if (IsNetworkConnected)
                {
                    ErrorResponse errorResponse = await CheckIfAPIReachable(App.Locator.GeneralInfoService);
                    if (errorResponse != null)
                    {
                        await ShowAlertDialog(errorResponse.Message, AppResources.Alert, DALSALIN.Mobile.Resx.AppResources.OKParameter);
                    }
                }
            }
        }

        public override Task OnDisappearingAsync()
        {
            // Stops the outage notification work tied to this page before the base class handles
            // the disappearance.
            OutageNotificationsViewModel.CurrentPageOnDisappearing();
            return base.OnDisappearingAsync();
        }
        #endregion

        /// <summary>
        /// Loads profile, name and accounts in sequence. Failures in the profile or name steps show
        /// a generic error and continue, but a failure fetching accounts goes to the outer catch
        /// blocks. useCache is false on a pull-to-refresh.
        /// </summary>
        public async Task OnLoadInitializer(bool useCache = true)
        {
            try
            {
                // Turns the connectivity state into a resource string and compares it with the
                // not-connected one; when offline it shows the connectivity alert and makes no
                // service calls.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == DALSALIN.Mobile.Resx.AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(DALSALIN.Mobile.Resx.AppResources.InternetConnectivity, DALSALIN.Mobile.Resx.AppResources.Alert, DALSALIN.Mobile.Resx.AppResources.OKParameter);
                    return;
                }
                bool isBusinessCustomer = false;
                try
                {
                    var responseCustomerObject = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                    // If the profile call throws, isBusinessCustomer stays false, so the greeting
                    // below uses only the first name.
                    isBusinessCustomer = responseCustomerObject.IsBusinessCustomer;
                }
                catch(Exception ex)
                {
                    await ShowAlertDialog(string.Empty, AppResources.Error);
                    App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitializer));
                }
                try
                {
                    // The customer name is fetched once and cached in Settings; later loads reuse
                    // it even when useCache is false.
                    if (string.IsNullOrEmpty(Settings.UserFullName))
                    {
                        CustomerNameResponse response = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                        AccountName = response?.FullName;
                        Settings.UserFullName = AccountName;
                    }
                    else
                    {
                        AccountName = Settings.UserFullName;
                    }
                    if (isBusinessCustomer)
                    {
                        // Business customers are greeted with the full name. For other customers,
                        // a name like "First Middle Last" is split on spaces and only "First"
                        // follows the greeting label. An empty name leaves the previous greeting
                        // in place.
                        GreetingLabel = $"{SitecoreContent.LoggedInMyAccountLbl1} {AccountName}";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(AccountName))
                            GreetingLabel = $"{SitecoreContent.LoggedInMyAccountLbl1} {AccountName.Split(' ')[0]}";
                    }
                }
                catch(Exception ex)
                {
                    await ShowAlertDialog(string.Empty, AppResources.Error);
                    App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitializer));
                }
                // Not wrapped in its own try: an HttpRequestExceptionEx here shows the server's
                // message, and any other exception shows a generic error.
                var accountsResponse = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);
                // The raw account list and service notice are saved in the session before the view
                // is updated, so other screens read the same data.
                AppSession.Accounts = accountsResponse.Accounts;
                AppSession.ServiceNotification = accountsResponse.Notification?.ToString();
                //render accounts
                if (accountsResponse?.Accounts?.Count > 0)
                {
                    isLoadingData = true;
                    IsAccountsPickerIconVisible = accountsResponse.Accounts.Count > 1;
                    var newAcounts = new ObservableCollection<AccountInfo>();
                    foreach (var account in accountsResponse.Accounts)
                    {
                        newAcounts.Add(account);
                    }

                    Accounts = newAcounts;

                    var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                    bool doesAccountExist = false;
                    if (lastViewedAccount != null)
                    {
                        // Accounts are matched by trimmed account number, so padding differences
                        // between stored and fetched numbers do not hide a saved selection.
                        var specificAccount = accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList();
                        if (specificAccount.Count > 0)
                        {
                            doesAccountExist = true;
                        }
                    }

                    // With no saved account, or one no longer returned by the service, the first
                    // account is selected and saved as the new last viewed account.
                    if (lastViewedAccount == null || !doesAccountExist)
                    {
                        lastViewedAccount = Accounts.FirstOrDefault();
                        appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                    }
                    // Assigning the selection starts ContractAccountSelectionChanged, which loads
                    // the balance for this account without being awaited here.
                    SelectedAccount = lastViewedAccount;
                    // The user's outage map events are loaded once per session, when the session
                    // list is still empty; this runs on a pool thread and is awaited before
                    // "AccountsChanged" is sent.
                    if (AppSession.UserOutageMapEvents.Count == 0)
                    {
                        await Task.Run(async () =>
                        {
                            await SetAuthenticatedUserOutageEvents();
                        });
                    }
                    // Other subscribers learn the account list is ready only after the selection
                    // has been set.
                    MessagingCenter.Send(this, "AccountsChanged");
                    isLoadingData = false;
                }
                else
                {
                    isLoadingData = false;
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                isLoadingData = false;
                IsActivityInProgress = false;
                // Uses the server's error message when there is one, otherwise a fixed fallback
                // text.
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
            }
            catch (Exception ex)
            {
                isLoadingData = false;
                IsActivityInProgress = false;
                await ShowAlertDialog(String.Empty, AppResources.Error);
                App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitializer));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Loads the signed-in user's outage map events through the shared outage timer activity,
        /// then sends "AddUserOutages" so listeners can add them to the map.
        /// </summary>
        public async Task SetAuthenticatedUserOutageEvents()
        {
            IOutagesTimerActivity outagesTimerActivity = App.Locator.OutagesTimerActivity;
            OutagesViewModel outagesViewModel = App.Locator.OutagesViewModel;
            await outagesTimerActivity.SetAuthenticatedUserOutageMapEventsAsync();

            MessagingCenter.Send(this, "AddUserOutages");
        }

        /// <summary>
        /// IsActivityInProgress doubles as a tap guard. The early return still passes through
        /// finally, so the flag ends up false either way. The current autopay state and the
        /// selected account's number are passed on, and any failure, including no selected account,
        /// is only logged.
        /// </summary>
        public async Task ExecuteTapAutoPayAsync()
        {
            try
            {
                if (IsActivityInProgress)
                    return;
                IsActivityInProgress = true;
                await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAutoPayments(isEnrolledToAutoPay, selectedAccount.AccountNumber);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapAutoPayAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Same busy-flag guard as the autopay handler; the payment flow receives the selected
        /// account's number and a failure is only logged.
        /// </summary>
        public async Task ExecuteTapMakePaymentAsync()
        {
            try
            {
                if (IsActivityInProgress)
                    return;

                IsActivityInProgress = true;
                await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAuthenticatePayment(selectedAccount.AccountNumber);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapMakePaymentAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public async Task NavigateToViewOutageAsync()
        {
            await navigationService.NavigateToAsync("OutagesPage");
        }

        /// <summary>
        /// Loads and stores the outage-reporting content first; when it is available the OmsOutage
        /// page is used, otherwise ReportOutagePage.
        /// </summary>
        public async Task NavigateToReportOutageAsync()
        {
            var content = await App.Locator.SitecoreContentService.LoadAndStoreOmsOutageContentAsync();
            if (content != null)
            {
                await navigationService.NavigateToAsync("OmsOutage");
            }
            else
            {
                await navigationService.NavigateToAsync("ReportOutagePage");
            }
        }
        public async Task NavigateToFAQPageAsync()
        {
            await navigationService.NavigateToAsync("FAQPage");
        }

        public async Task NavigateToContactUsAsync()
        {
            await navigationService.NavigateToAsync("ContactUsLandingPage");
        }

        /// <summary>
        /// Fills balance, due date, credit, late-payment and autopay state for one account. The
        /// balance and the account details are requested together and awaited one after the other,
        /// so the two calls overlap.
        /// </summary>
        public async Task GetBalance(string accountNumber, bool useCache)
        {

            try
            {
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == DALSALIN.Mobile.Resx.AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(DALSALIN.Mobile.Resx.AppResources.InternetConnectivity, DALSALIN.Mobile.Resx.AppResources.Alert, DALSALIN.Mobile.Resx.AppResources.OKParameter);
                    return;
                }

                var balanceTask = accountService.GetBalanceDue(accountNumber);
                Task<AccountInfo> accountDetailsTask = accountService.GetAccountDetailsAsync(accountNumber, App.Locator.CredentialsService.AuthToken, useCache);

                var balance = await balanceTask;
                // With no balance data both amounts get the double.MinValue marker, so neither the
                // due text nor the credit text is shown below.
                if (balance != null)
                {
                    this.PaymentBalance = balance.amountDue;
                    this.LatePaymentBalance = balance.pastDue;
                }
                else
                {
                    this.PaymentBalance = double.MinValue;
                    this.LatePaymentBalance = double.MinValue;
                }

                var account = await accountDetailsTask;
                if (account != null)
                {
                    DateTime dueDateTemp = account.DueDate;
                    // When the account's due date holds a boundary value (DateTime.MaxValue or
                    // MinValue), the last statement's due date is used instead.
                    if (dueDateTemp == DateTime.MaxValue || dueDateTemp == DateTime.MinValue)
                        dueDateTemp = account.LastStatementDueDate;

                    // result is greater than zero only when the current time is past the due date.
                    int result = DateTime.Compare(DateTime.Now, dueDateTemp);

                    // All display flags are cleared first so nothing from the previously selected
                    // account carries over.
                    IsLatePaymentCardVisible = false;
                    IsPaymentAmountPositive = false;
                    ShouldDisplayCreditText = false;

                    LatePaymentAlert1 = string.Empty;
                    // The nullable comparisons are false for null. For example, an amount due of
                    // 120 shows the due text, an amount of -15 shows the credit text, and 0 or the
                    // double.MinValue marker shows neither.
                    if (paymentBalance > 0)
                    {
                        DueDate = dueDateTemp.ToString("M/dd/yyyy", new CultureInfo("en-US"));
                        LatePaymentAlert1 += AppResources.DueText + " " + DueDate;
                    }
                    else if (paymentBalance < 0 && paymentBalance != double.MinValue)
                    {
                        ShouldDisplayCreditText = true;
                    }

                    // Past-due handling needs a positive past-due amount, a due date already
                    // passed and a real date. For example, a past-due amount of 40 after the due
                    // date replaces the due text with the "as of" text and sets
                    // IsPaymentAmountPositive. The card itself is shown only if the user has not
                    // closed it this session.
                    if (latePaymentBalance > 0 && result > 0 && dueDateTemp != DateTime.MaxValue && dueDateTemp != DateTime.MinValue)
                    {
                        IsPaymentAmountPositive = true;
                        LatePaymentAlert1 = AppResources.AsOfText + dueDateTemp.ToString("M/dd/yyyy", new CultureInfo("en-US"));

                        if (!AppSession.IsUserDeletedLatePaymentAlert)
                        {
                            IsLatePaymentCardVisible = true;
                            LatePaymentAlert2 = AppResources.LatePaymentAlertBoxContent;
                        }
                    }

                    // Payment is disabled for accounts flagged with the bankruptcy indicator and
                    // enabled again for any other account.
                    if (account.BankruptcyIndicator)
                    {
                        IsMakePaymentEnabled = false;
                    }
                    else
                    {
                        IsMakePaymentEnabled = true;
                    }

                    if (account.IsAutoPayEnabled)
                    {
                        IsEnrolledAutoPay = true;
                        IsUnEnrolledAutoPay = false;
                    }
                    else
                    {
                        IsEnrolledAutoPay = false;
                        IsUnEnrolledAutoPay = true;
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                // On failure the alert text is cleared but the balances already set above are
                // kept.
                App.Telemetry.Error(ex, GetType(), nameof(GetBalance));
                IsActivityInProgress = false;
                LatePaymentAlert1 = string.Empty;
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(GetBalance));
                IsActivityInProgress = false;
                LatePaymentAlert1 = string.Empty;
                await ShowAlertDialog(string.Empty, AppResources.Error);
            }
        }

        /// <summary>
        /// Focusing the Picker opens its selection list. Any other parameter type throws, and the
        /// exception is only logged.
        /// </summary>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapAccountsDropDownIcon));
            }
        }

        /// <summary>
        /// Loads everything shown for the chosen account. A call made while another is running
        /// returns at once; the running call's finally block then reloads the newest selection, so
        /// rapid changes end on the last account chosen.
        /// </summary>
        public async Task ContractAccountSelectionChanged(AccountInfo value, bool useCache = true)
        {
            if (IsContractAccountChangedInProgress)
                return;
            try
            {
                IsContractAccountChangedInProgress = true;

                //selection changed
                if (value != null)
                {
                    IsActivityInProgress = true;
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    // The account is saved as last viewed before its balance loads, so it is
                    // reselected even if the load fails.
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = value.AccountNumber?.Trim();
                    Address = value.unFormattedAddress?.line_1;
                    UnitNumber = value.UnitNumberDescription;

                    await GetBalance(AccountNumber, useCache);
                    // Two messages go out: one from this view model carrying the trimmed number,
                    // and one with the AccountInfo as sender, which this class's own constructor
                    // subscription receives without starting another load.
                    MessagingCenter.Send(this, "SelectedAccountChanged", AccountNumber);
                    MessagingCenter.Send(value, "SelectedAccountChanged");
                    // Outage notification polling is rescheduled for the new account without
                    // awaiting it.
                    outagesNotificationTimerActivity.OnScheduleAsync();
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ContractAccountSelectionChanged));
                IsActivityInProgress = false;
                await ShowAlertDialog(string.Empty, AppResources.Error);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ContractAccountSelectionChanged));
                IsActivityInProgress = false;
                await ShowAlertDialog(string.Empty, AppResources.Error);
            }
            finally
            {
                IsContractAccountChangedInProgress = false;
                if (value != null)
                {
                    IsActivityInProgress = false;
                }
                // Compares with the field, not the argument, to catch a selection made while this
                // call was running, and starts the load again for it without awaiting.
                if (selectedAccount != value)
                    ContractAccountSelectionChanged(selectedAccount, !IsUserRefreshing).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Clears all account and balance display state, for example when the signed-in user
        /// changes. It does nothing while OnLoadInitializer is rebuilding accounts. PaymentBalance
        /// gets the double.MinValue "no balance" marker, and clearing SelectedAccount sends no
        /// account messages.
        /// </summary>
        public async Task ResetContent()
        {
            try
            {
                if (isLoadingData)
                    return;

                Accounts.Clear();
                AccountNumber = string.Empty;
                AccountName = string.Empty;
                GreetingLabel = string.Empty;
                LatePaymentBalance = 0;
                PaymentBalance = double.MinValue;
                Address = string.Empty;
                UnitNumber = string.Empty;
                DueDate = string.Empty;
                IsAccountsPickerIconVisible = false;
                IsLatePaymentCardVisible = false;
                IsPaymentAmountPositive = false;
                LatePaymentAlert1 = string.Empty;
                ShouldDisplayCreditText = false;
                SelectedAccount = null;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ResetContent));
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty);
            }
        }

        #region Refresh Toolbar Logic

        /// <summary>
        /// Pull-to-refresh. IsUserRefreshing makes selection loads bypass the cache. The uncached
        /// data load, the ETR check and the outage notification check start together and are
        /// awaited in order; an exception from an earlier task skips awaiting the later ones and
        /// shows one generic message.
        /// </summary>
        public override async Task OnRefreshed()
        {
            IsUserRefreshing = true;

            try
            {
                Task loadingDataTask = OnLoadInitializer(false);
                Task etrRefreshingTask = OutageNotificationsViewModel.CheckingForUpdatedETRAsync();
                Task checkForOutageNotificationsTask = Task.Run(async () => await App.Locator.OutagesNotificationTimerActivity.OnScheduleAsync());
                await loadingDataTask;
                await etrRefreshingTask;
                await checkForOutageNotificationsTask;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OnRefreshed));
                await ShowAlertDialog("We had a problem fetching the data. Please try again.", string.Empty);
            }

            IsUserRefreshing = false;
        }

        #endregion

        public async Task NavigateToSigninAsync()
        {
            await navigationService.NavigateToAsync("SignInPage");
        }

        /// <summary>
        /// The session flag makes every later GetBalance call in this session keep the late-payment
        /// card hidden, for any account.
        /// </summary>
        private void CloseLatePaymentCardView()
        {
            this.IsLatePaymentCardVisible = false;
            AppSession.IsUserDeletedLatePaymentAlert = true;
        }
        private string appVersion;
        private IPushNotificationDevice pushNotificationDevice;
        private IBiometricAuthenticationService _biometricAuthentication;

        /// <summary>
        /// If the platform's version string cannot be parsed, "1.0.0" is shown instead. The result
        /// looks like "&lt;AppVersionText&gt; 1.0.0 (&lt;environment type&gt;)".
        /// </summary>
        public void FetchAppVersion()
        {
            try
            {
                if (!Version.TryParse(Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion(), out Version appVersion))
                {
                    appVersion = new Version("1.0.0");
                }
                var Environment = Services.ApiEnvironment.EnvironmentService.Instance.Settings;
                AppVersion = AppResources.AppVersionText + " " + appVersion?.ToString() + string.Format(" ({0})", Environment.Type);
            }
            catch(Exception ex)
            {
                AppVersion = string.Empty;
                App.Telemetry.Error(ex, GetType(), nameof(FetchAppVersion));
            }
        }

        /// <summary>
        /// Returns MoreThanFive when the service sends its five-accounts notice or returns more
        /// than five accounts, and Unknown when the request throws. The session account list and
        /// notice are refreshed either way; a null response leaves an empty list.
        /// </summary>
        public async Task<MoreFiveAccountsStatus> CheckForMoreThanFiveContractAccounts()
        {
            try
            {
                var accountsResponse = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, false);
                AppSession.Accounts = accountsResponse != null ? accountsResponse.Accounts : new List<AccountInfo>();
                AppSession.ServiceNotification = accountsResponse?.Notification?.ToString();
                if (string.Equals(AppSession.ServiceNotification, "Please note: this app is optimized for five accounts or fewer. Only your oldest five accounts will be displayed.") || AppSession.Accounts.Count > 5)
                {
                    return MoreFiveAccountsStatus.MoreThanFive;
                }
                else
                {
                    return MoreFiveAccountsStatus.LessThanOrEqualToFive;
                }
            }
            catch (Exception)
            {
                return MoreFiveAccountsStatus.Unknown;//API HTTP call failed. Network or server issue.
            }
        }


        /// <summary>
        /// The user is logged out before any navigation. Choosing to visit opens the website first,
        /// and both choices end on the landing page. The cast requires the injected navigation
        /// service to be the concrete NavigationService.
        /// </summary>
        public async Task MoreThanFiveContractAccountsCallbackAsync(bool isChooseToVisit)
        {
            App.Locator.AuthenticationService.LogOut();
            if (isChooseToVisit)
            {
                await App.Locator.Helper.OpenUrlAsync(GlobalSetting.Instance.DALSALINWebSiteUrl);
                await ((NavigationService)navigationService).NavigateToLandingPage();
            }
            else
            {
                await ((NavigationService)navigationService).NavigateToLandingPage();
            }
        }
        /// <summary>
        /// Text for the version label, set once by FetchAppVersion in the constructor; it is empty
        /// if building the text threw.
        /// </summary>
        public string AppVersion { get => appVersion; set => Set(ref appVersion, value); }
    }
}
