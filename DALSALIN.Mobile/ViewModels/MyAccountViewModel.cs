/*
 * Backs an account overview screen: when it appears it loads the customer's name and contract
 * accounts, restores the last viewed account, and shows that account's address, balance and
 * whether payment is allowed. Control flows from OnAppearingAsync to OnLoadInitializerAsync, which
 * assigns SelectedAccount; a changed selection runs ContractAccountSelectionChanged, which
 * persists the choice and calls GetBalance. GetBalance starts a background fetch and applies its
 * results on the main thread, discarding replies that a newer request has superseded.
 * IsActivityInProgress, the selected account and the request counter are shared across these
 * steps, and relay commands route taps to navigation, payment and sign-out.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.ViewModels
{
    public class MyAccountViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Bound list of accounts for the picker; loading refills this same instance with Clear and
        /// Add, so the setter is not used for reloads.
        /// </summary>
        ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        AccountInfo selectedAccount;
        PartialStartServiceApplicationItem sitecoreContent;

        private IAccountService accountService;
        private IAppManager appManager;
        private ICustomerService customerService;

        /// <summary>
        /// Re-entrancy guard for OnLoadInitializerAsync; it is set only once the device is online
        /// and cleared in that method's finally block.
        /// </summary>
        bool isOnLoadInitilizer;

        /// <summary>
        /// Counter stamped on each GetBalance call; a background result is applied only if its
        /// stamp still equals this value when it reaches the main thread.
        /// </summary>
        int balanceRequestId;

        string accountName;
        public string AccountName
        {
            get
            {
                return accountName;
            }
            set
            {
                Set(ref accountName, value);
            }
        }

        public PartialStartServiceApplicationItem SitecoreContent
        {
            get
            {
                return sitecoreContent;
            }
            set
            {
                Set(ref sitecoreContent, value);
            }
        }

        string accountNumber;
        public string AccountNumber
        {
            get
            {
                return accountNumber;
            }
            set
            {
                Set(ref accountNumber, value);
            }
        }

        string address;
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                Set(ref address, value);
            }
        }

        string unitNumber;
        public string UnitNumber
        {
            get
            {
                return unitNumber;
            }
            set
            {
                Set(ref unitNumber, value);
            }
        }

        double paymentBalance;
        public double PaymentBalance
        {
            get
            {
                return paymentBalance;
            }
            set
            {
                Set(ref paymentBalance, value);
            }
        }

        bool shouldDisplayCreditText;

        public bool ShouldDisplayCreditText
        {
            get
            {
                return shouldDisplayCreditText;
            }
            set
            {
                Set(ref shouldDisplayCreditText, value);
            }
        }

        string balanceTitle;
        public string BalanceTitle
        {
            get
            {
                return balanceTitle;
            }
            set
            {
                Set(ref balanceTitle, value);
            }
        }

        public bool IsContractAccountChangedInProgress { get; set; } // if the flag is true, means that the OnAccountChange is in progress, we don't want another change fired.

        bool isAccountsPickerIconVisible;
        public bool IsAccountsPickerIconVisible
        {
            get
            {
                return isAccountsPickerIconVisible;
            }
            set
            {
                Set(ref isAccountsPickerIconVisible, value);
            }
        }

        string accountFirstName;
        public string AccountFirstName
        {
            get
            {
                return accountFirstName;
            }
            set
            {
                Set(ref accountFirstName, value);
            }
        }

        string dueDate;
        public string DueDate
        {
            get
            {
                return dueDate;
            }
            set
            {
                Set(ref dueDate, value);
            }
        }

        public bool IsEmailVerificationEnabled => FeatureToggle.Features.EmailVerification.Enabled;

        public ObservableCollection<AccountInfo> Accounts
        {
            get { return accounts; }
            set { Set(ref accounts, value); }
        }

        /// <summary>
        /// Payment starts disabled for each balance fetch and is enabled only after account details
        /// arrive; the setter also drives the button opacity, 1 when enabled and 0.5 when disabled.
        /// </summary>
        bool isMakePaymentEnabled;
        public bool IsMakePaymentEnabled
        {
            get { return isMakePaymentEnabled; }
            set
            {
                isMakePaymentEnabled = value;
                if (isMakePaymentEnabled)
                    IsMakePaymentEnabledOpacity = 1;
                else
                    IsMakePaymentEnabledOpacity = 0.5;
            }
        }

        double isMakePaymentEnabledOpacity;
        public double IsMakePaymentEnabledOpacity
        {
            get { return isMakePaymentEnabledOpacity; }
            set
            {
                Set(ref isMakePaymentEnabledOpacity, value);
            }
        }

        /// <summary>
        /// Set returns true only when the value differs from the current one, so re-assigning the
        /// same account does not reload its details or balance.
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get
            {
                return selectedAccount;
            }
            set
            {
                if (Set(ref selectedAccount, value))
                    ContractAccountSelectionChanged(value); // When an account is selected, populate the details and also cache it.
            }
        }

        public RelayCommand TapMyAccountInfoCommand { get; set; }
        public RelayCommand TapContactUsCommand { get; set; }
        public RelayCommand TapAccountSecurityCommand { get; set; }
        public RelayCommand TapNotificationsCommand { get; set; }
        public RelayCommand TapAccountHistoryCommand { get; set; }
        public RelayCommand TapManageMyPremisesCommand { get; set; }
        public RelayCommand TapApplicationManagement { get; set; }
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand TapBillingSettingCommand { get; set; }
        public RelayCommand TapUsageCommand { get; set; }
        public RelayCommand TapAccountInfoControlMakePaymentBtn { get; set; }
        public RelayCommand SignoutCommand { get; set; }

        /// <summary>
        /// Stores the services, wires each command to its handler and subscribes to account-change
        /// messages sent from elsewhere in the app.
        /// </summary>
        public MyAccountViewModel(IDalsalinNavigationService navigationService,
                                  IAccountService accountService,
                                  ICustomerService customerService,
                                  IAppManager appManager,
                                  IAuthenticationService authenticationService,
                                  IDialogService dialogService) : base(navigationService: navigationService, dialogService: dialogService)
        {
            this.accountService = accountService;
            this.appManager = appManager;
            this.customerService = customerService;
            this.authenticationService = authenticationService;

            TapMyAccountInfoCommand = new RelayCommand(async () => await NavigateToAccountInfoAsync());
            TapContactUsCommand = new RelayCommand(async () => await NavigateToContactUsAsync());
            TapAccountSecurityCommand = new RelayCommand(async () => await NavigateToAccountSecurityAsync());
            TapNotificationsCommand = new RelayCommand(async () => await NavigateToPreferencesAsync());
            TapAccountHistoryCommand = new RelayCommand(async () => await NavigateToAccountHistoryAsync());
            TapApplicationManagement = new RelayCommand(async () => await NavigateToManageApplicationsAsync());
            TapManageMyPremisesCommand = new RelayCommand(async () => await NavigateToManageMyPremisesAsync());
            // The command parameter is expected to be the Picker control itself, which is handed
            // to ExecuteTapAccountsDropDownIcon.
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));
            TapBillingSettingCommand = new RelayCommand(async () => await NavigateToBillSettingsAsync());
            TapUsageCommand = new RelayCommand(async () => await NavigateToUsageAsync());
            TapAccountInfoControlMakePaymentBtn = new RelayCommand(async () => await ExecuteTapMakePaymentAsync());
            SignoutCommand = new RelayCommand(async () => await OnSignoutClicked());

            // Maps an account chosen elsewhere onto the matching instance in Accounts by exact
            // account number; if nothing matches, SelectedAccount becomes null and no details are
            // loaded.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", (account) =>
            {
                SelectedAccount = Accounts.FirstOrDefault(x => x.AccountNumber == account.AccountNumber);
            });
        }

        /// <summary>
        /// Every appearance of the page reloads the data, using cached service results by default.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            await OnLoadInitializerAsync();
        }

        /// <summary>
        /// Loads the customer name and account list, then picks the account to show; useCache is
        /// passed to both service calls, so false requests fresh data.
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            // A load already running makes any later call return at once without doing anything.
            if (isOnLoadInitilizer)
                return;
            try
            {
                var networkState = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                // Offline, only an alert is shown, and the page keeps whatever data it already
                // has.
                if (networkState == AppResources.NetworkNotConnected)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null);
                }
                else
                {
                    IsActivityInProgress = true;
                    isOnLoadInitilizer = true;

                    SitecoreContent = sitecoreContent;

                    try
                    {
                        // The full name is fetched only when settings hold none, and is then saved
                        // there, so later loads read it from settings without a service call.
                        if (string.IsNullOrEmpty(Settings.UserFullName))
                        {
                            var customerName = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                            AccountName = customerName?.FullName;
                            Settings.UserFullName = AccountName;
                        }
                        else
                        {
                            AccountName = Settings.UserFullName;
                        }

                        // The first word of the name becomes the first name; for "A B C" it is
                        // "A".
                        if (!string.IsNullOrEmpty(AccountName))
                        {
                            AccountFirstName = AccountName.Split(' ')[0];
                        }
                    }
                    catch (Exception error)
                    {
                        await ShowAlertDialog(string.Empty, AppResources.Error);
                        // Log Telemetry
                        App.Telemetry.Error(error, GetType(), nameof(OnLoadInitializerAsync));
                    }
                    
                    var accounts = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);
                    AppSession.Accounts = accounts.Accounts;
                    AppSession.ServiceNotification = accounts.Notification?.ToString();
                    // When the call returns no accounts, the list and selection are left unchanged
                    // and only the activity indicator is cleared.
                    if (accounts?.Accounts?.Count > 0)
                    {
                        // The dropdown icon is shown only when there is more than one account to
                        // switch between.
                        if (accounts.Accounts.Count > 1)
                            IsAccountsPickerIconVisible = true;
                        else
                            IsAccountsPickerIconVisible = false;

                        Accounts.Clear();
                        foreach (var account in accounts.Accounts)
                        {
                            this.Accounts.Add(account);
                        }

                        var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                        bool lastViewedAccountcontains = false;
                        // Account numbers are compared after trimming both sides, so padding
                        // differences do not hide the stored account.
                        if (lastViewedAccount != null && this.accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                        {
                            lastViewedAccountcontains = true;
                        }

                        // With no stored account, or one that is no longer in the list, the first
                        // account is used and saved as the new last viewed account.
                        if (lastViewedAccount == null || !lastViewedAccountcontains)
                        {
                            lastViewedAccount = Accounts.FirstOrDefault();
                            appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                        }

                        // This assignment triggers ContractAccountSelectionChanged only if it
                        // differs from the current selection, which then fetches address and
                        // balance.
                        this.SelectedAccount = lastViewedAccount;

                        appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                        // Tells subscribers that the account list has been reloaded.
                        MessagingCenter.Send<MyAccountViewModel>(this, "AccountsChanged");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                    }
                }
            }
            catch (HttpRequestExceptionEx e)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(e?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.",
                AppResources.Error);
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;

                await ShowAlertDialog(string.Empty, AppResources.Error);

                // Log Telemetry
                App.Telemetry.Error(error, GetType(), nameof(OnLoadInitializerAsync));
            }
            finally
            {
                IsActivityInProgress = false;
                isOnLoadInitilizer = false;
            }
        }

        /// <summary>
        /// Clears the displayed account data; PaymentBalance is set to double.MinValue rather than
        /// zero, and failures are logged only.
        /// </summary>
        public void ResetPage()
        {
            try
            {
                AccountName = string.Empty;
                AccountNumber = string.Empty;
                Address = string.Empty;
                UnitNumber = string.Empty;
                Accounts.Clear();
                this.PaymentBalance = double.MinValue;
                this.BalanceTitle = string.Empty;
                IsAccountsPickerIconVisible = false;
                ShouldDisplayCreditText = false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ResetPage));
            }
        }

        /// <summary>
        /// Persists the chosen account, fills the address fields and starts the balance fetch; the
        /// in-progress flag makes nested calls return immediately.
        /// </summary>
        public void ContractAccountSelectionChanged(AccountInfo value)
        {
            if (IsContractAccountChangedInProgress)
                return;

            try
            {
                IsContractAccountChangedInProgress = true;

                // A null selection only toggles the guard flag and leaves the displayed fields and
                // the activity indicator untouched.
                if (value != null)
                {
                    IsActivityInProgress = true;

                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                    // The account number is trimmed here, and the trimmed value is what later goes
                    // to the balance fetch and the usage page.
                    AccountNumber = value.AccountNumber.Trim();
                    Address = value.unFormattedAddress?.line_1?.Trim();
                    UnitNumber = value.UnitNumberDescription;
                    // GetBalance returns as soon as its background work is queued, so the finally
                    // block clears the indicator before the balance arrives.
                    GetBalance(AccountNumber.Trim());
                }
            }
            catch (HttpRequestExceptionEx httpEx)
            {
                IsActivityInProgress = false;

                // The alert task is not awaited, because this method is synchronous and is called
                // from the SelectedAccount setter.
                ShowAlertDialog(string.Empty, AppResources.Error).ConfigureAwait(false);

                // Log Telemetry
                App.Telemetry.Error(httpEx, GetType(), nameof(ContractAccountSelectionChanged));
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;

                ShowAlertDialog(string.Empty, AppResources.Error).ConfigureAwait(false);

                // Log Telemetry
                App.Telemetry.Error(ex, GetType(), nameof(ContractAccountSelectionChanged));
            }
            finally
            {
                IsContractAccountChangedInProgress = false;
                if (value != null)
                    IsActivityInProgress = false;
            }

        }

        /// <summary>
        /// Refreshes the balance view for selectedAccount, so a selection must already be set; the
        /// title and credit flag come from the account's cached PayAmount, while the amount due and
        /// payment eligibility come from a background fetch.
        /// </summary>
        public void GetBalance(string accountNumber)
        {
            try
            {
                var networkState = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (networkState == AppResources.NetworkNotConnected)
                {
                    ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null).ConfigureAwait(false);
                }
                else
                {
                    // The due date and payment button are reset before the fetch, so stale values
                    // from the previous account are not shown while it runs.
                    this.DueDate = string.Empty;
                    this.IsMakePaymentEnabled = false;
                    this.BalanceTitle = App.Locator.Helper.GetBalanceTitleString(selectedAccount.PayAmount);
                    // A negative PayAmount means a credit, so for example -12.50 shows the credit
                    // text and 30.00 does not.
                    this.ShouldDisplayCreditText = selectedAccount.PayAmount < 0;
                    
                    // Worked case: selecting account A stamps 1, then selecting B stamps 2; when
                    // A's reply arrives, 1 differs from 2, so it is dropped and B's values stay.
                    var requestId = ++balanceRequestId;
                    var balanceTask =
                    Task.Run(async () =>
                    {
                        // Balance and account details are fetched one after the other on a
                        // thread-pool thread, so the UI is not blocked while they load.
                        var balance = await accountService.GetBalanceDue(accountNumber);
                        BalanceDueResponse balanceDueResponse = balance;
                        var accountDetails = await accountService.GetAccountDetailsAsync(accountNumber, App.Locator.CredentialsService.AuthToken);
                        AccountInfo accountDetailsResponse = accountDetails;
                        // Bound properties are set on the main thread, and the request check runs
                        // there too, so it reads the latest counter value.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (requestId != balanceRequestId)
                                return;
                            if (balanceDueResponse != null)
                            {
                            this.PaymentBalance = balanceDueResponse.amountDue;
                            }
                            if (accountDetailsResponse != null)
                            {
                                // Payment is enabled only when details come back and the account
                                // has no bankruptcy indicator; missing details leave it disabled.
                                if (accountDetailsResponse.BankruptcyIndicator)
                                {
                                    this.IsMakePaymentEnabled = false;
                                }
                                else
                                {
                                    this.IsMakePaymentEnabled = true;
                                }
                            }
                        });
                    });
                    balanceTask.ConfigureAwait(false);
                    // Exceptions thrown inside the background task do not reach the catch blocks
                    // below, so they are logged here from the faulted task.
                    balanceTask.ContinueWith((t) =>
                    {
                        if (t.IsFaulted)
                        {
                            // Log Telemetry
                            App.Telemetry.Error(t.Exception, GetType(), nameof(GetBalance));
                        }
                    });
                }
            }
            catch (HttpRequestExceptionEx e)
            {
                IsActivityInProgress = false;
                ShowAlertDialog(e?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.",
                AppResources.Error).ConfigureAwait(false);
                return;
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                ShowAlertDialog(string.Empty, AppResources.Error).ConfigureAwait(false);

                // Log Telemetry
                App.Telemetry.Error(ex, GetType(), nameof(GetBalance));
            }
        }

        /// <summary>
        /// Focusing the Picker opens its selection list; a parameter that is not a Picker makes the
        /// cast throw, and that error is only logged.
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
        /// The activity indicator covers the sign-out call; "MyAccountPage" is passed to the helper
        /// to name the page starting it.
        /// </summary>
        public async Task OnSignoutClicked()
        {
            this.IsActivityInProgress = true;
            await App.Locator.Helper.PerformSignoutAsync("MyAccountPage");
            this.IsActivityInProgress = false;
        }

        /// <summary>
        /// Taps are ignored while another activity is running; otherwise payment authentication
        /// starts for the selected account's number.
        /// </summary>
        public async Task ExecuteTapMakePaymentAsync()
        {
            try
            {
                if (IsActivityInProgress)
                {
                    return;
                }
                IsActivityInProgress = true;
                await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAuthenticatePayment(selectedAccount.AccountNumber);
                return;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapMakePaymentAsync));
                return;
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public async Task NavigateToAccountInfoAsync()
        {
            await navigationService.NavigateToAsync("AccountInformationPage");
        }
        public async Task NavigateToContactUsAsync()
        {
            await navigationService.NavigateToAsync("ContactUsLandingPage");
        }
        public async Task NavigateToAccountSecurityAsync()
        {
            await navigationService.NavigateToAsync("AccountSecurityPage");
        }
        public async Task NavigateToPreferencesAsync()
        {
            await navigationService.NavigateToAsync("NotificationsPage");
        }
        public async Task NavigateToAccountHistoryAsync()
        {
            await navigationService.NavigateToAsync("BillingAndPaymentPage");
        }
        /// <summary>
        /// Opens the usage web view with an auth request holding the configured destination URL,
        /// the current token and the account number set by the last selection.
        /// </summary>
        public async Task NavigateToUsageAsync()
        {
            this.IsActivityInProgress = true;
            try
            {
                var credentialService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ICredentialsService>();
                var param = new WebViewAuthRequest
                {
                    destination = GlobalSetting.Instance.OPowerAuthenticationUrl,
                    jwtToken = credentialService.AuthToken,                    
                    ContractAccountId = accountNumber
                };

                await navigationService.NavigateToAsync("PowerUsagePage", param);
            }
            catch
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Constants.AlertTitle);
            }
        }

        /// <summary>
        /// Passes false as the navigation parameter to the applications page.
        /// </summary>
        public async Task NavigateToManageApplicationsAsync()
        {
            await navigationService.NavigateToAsync("ManageApplicationsPage", false);
        }

        public async Task NavigateToManageMyPremisesAsync()
        {
            await navigationService.NavigateToAsync("ManageMyPremisesPage");
        }

        public async Task NavigateToBillSettingsAsync()
        {
            await navigationService.NavigateToAsync("BillSettingsPage");
        }
    }
}
