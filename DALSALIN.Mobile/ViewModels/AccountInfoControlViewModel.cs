using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class AccountInfoControlViewModel : ObservableObject, IAccountInfoControlViewModel
    {
        private string customerName;
        private string accountNumber;
        private string serviceAddress;
        private string paymentBalance;
        private bool isAccountsPickerIconVisible;
        private double isMakePaymentEnabledOpacity;
        private AccountInfo selectedAccount;
        private IAppManager appManager;
        private DALSALIN.Mobile.Services.IAccountService accountService;
        private ICustomerService customerService;
        private bool isMakePaymentBalanceControlContentVisible = true;
        private bool isMakePaymentEnabled;
        private bool isAccountInfoControlVisible = true;
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();

        public AccountInfoControlViewModel(IAppManager appManager, DALSALIN.Mobile.Services.IAccountService accountService, ICustomerService customerService)
        {
            this.appManager = appManager;
            this.accountService = accountService;
            this.customerService = customerService;
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));
        }

        /// <summary>
        /// Gets or sets the value of AccountName
        /// </summary>
        public string AccountName { get => customerName; set => Set(ref customerName, value); }

        /// <summary>
        /// Gets or sets the value of the AccountNumber
        /// </summary>
        public string AccountNumber { get => accountNumber; set => Set(ref accountNumber, value); }

        /// <summary>
        /// Gets or sets the value of the Address
        /// </summary>
        public string Address { get => serviceAddress; set => Set(ref serviceAddress, value); }

        /// <summary>
        /// Gets or sets the value of PaymentBalance
        /// </summary>
        public string PaymentBalance
        {
            get => this.paymentBalance;

            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Set(ref paymentBalance, $"{((Convert.ToDouble(value) >= 0) ? string.Empty : "-")}${Math.Abs(Convert.ToDouble(value))}");
                }
                else
                {
                    Set(ref paymentBalance, $"${value}");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value which shows the control
        /// </summary>
        public bool IsAccountInfoControlVisible
        {
            get => isAccountInfoControlVisible;
            set => Set(ref isAccountInfoControlVisible, value);
        }

        /// <summary>
        /// Gets or sets the value which shows the Accounts Picker Icon
        /// </summary>
        public bool IsAccountsPickerIconVisible { get => isAccountsPickerIconVisible; set => Set(ref isAccountsPickerIconVisible, value); }

        /// <summary>
        /// Gets or sets the value which shows the Make Payment balance control
        /// </summary>
        public bool IsMakePaymentBalanceControlContentVisible
        {
            get => isMakePaymentBalanceControlContentVisible;
            set => Set(ref isMakePaymentBalanceControlContentVisible, value);
        }

        /// <summary>
        /// Gets or sets the value which shows the Make Payment Enabled Opacity
        /// </summary>
        public double IsMakePaymentEnabledOpacity { get => isMakePaymentEnabledOpacity; set => Set(ref isMakePaymentEnabledOpacity, value); }

        /// <summary>
        /// Gets or sets the value which shows the Make Payment Enabled
        /// </summary>
        public bool IsMakePaymentEnabled { get => isMakePaymentEnabled; set => Set(ref isMakePaymentEnabled, value); }

        /// <summary>
        /// Gets or sets the value of Accounts
        /// </summary>
        public ObservableCollection<AccountInfo> Accounts { get => accounts; set => Set(ref accounts, value); }

        /// <summary>
        /// Gets or sets the value of SelectedAccount
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get => selectedAccount;

            set
            {
                if (Set(ref selectedAccount, value))
                {
                    _ = ContractAccountSelectionChanged(value).ConfigureAwait(false);
                }
            }
        }

        public bool IsContractAccountChangedInProgress { get; set; }

        public ExtendedViewModelBase CurrentPageViewModel { get; set; }

        public EventHandler<AccountBase> SelectedAccountEvent { get; set; }

        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }

        public void CurrentPageOnAppearing(ExtendedViewModelBase currentPageViewModel)
        {
            this.CurrentPageViewModel = currentPageViewModel;
        }

        public void CurrentPageOnDisappearing()
        {
            this.CurrentPageViewModel = null;
        }

        public async Task InitializeControl(bool useCache, string accountToBeSelected = null)
        {
            var getCustomerNameTask = GetCustomerName(useCache);
            Task getAccountDetailsTask = GetAccountsAndSelectFirstAccount(useCache, accountToBeSelected);
            await getCustomerNameTask;
            await getAccountDetailsTask;
        }

        /// <summary>
        /// Calls API to get the list of user's registered accounts
        /// </summary>
        public async Task GetAccountsAndSelectFirstAccount(bool useCache = true, string previousAccountNumber = null)
        {
            try
            {
                AccountsResponse response = await this.accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);

                if (response != null)
                {
                    if (response.Accounts?.Count > 0)
                    {
                        this.Accounts.Clear();

                        foreach (var account in response.Accounts)
                        {
                            Accounts.Add(account);  // populate picker control
                        }

                        AccountInfo lastViewedAccount = null;

                        // Select the same account as we did for previous page and redirect to the same, for other pages.
                        if (string.IsNullOrEmpty(previousAccountNumber))
                        {
                            lastViewedAccount = this.appManager.GetLastViewedAccountFromLocalDB();
                            bool accountExistInAccountsList = false;

                            if (lastViewedAccount != null && (this.accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim())?.ToList()?.Count > 0))
                            {
                                accountExistInAccountsList = true;
                            }

                            // Last Viewed Account is null or does not belong to the list of accounts then select the first account from the picker
                            if (lastViewedAccount == null || !accountExistInAccountsList)
                            {
                                lastViewedAccount = this.Accounts?.FirstOrDefault();
                                this.appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                            }
                        }
                        else
                        {
                            lastViewedAccount = this.accounts?.FirstOrDefault(q => q.AccountNumber == previousAccountNumber);
                        }

                        this.SelectedAccount = lastViewedAccount;
                        this.appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(GetAccountsAndSelectFirstAccount));
                var alertTask = CurrentPageViewModel?.ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
                if (alertTask != null)
                {
                    await alertTask;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(GetAccountsAndSelectFirstAccount));
                var alertTask = CurrentPageViewModel?.ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
                if (alertTask != null)
                {
                    await alertTask;
                }
            }
        }

        /// <summary>
        /// Calls API to get customer name
        /// </summary>
        public async Task GetCustomerName(bool useCache)
        {
            try
            {
                // If the cache contains the customer name then initialize it
                if (string.IsNullOrEmpty(this.Settings.UserFullName))
                {
                    var customerNameResponse = await this.customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                    AccountName = customerNameResponse?.FullName;
                    this.Settings.UserFullName = AccountName;
                }
                else
                {
                    AccountName = this.Settings.UserFullName;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(GetCustomerName));
            }
        }

        /// <summary>
        /// Executes whenever an account is changed from the account picker
        /// </summary>
        /// <param name="value">Account info in which selection has been changed.</param>
        /// <returns>Task</returns>
        public async Task ContractAccountSelectionChanged(AccountInfo value)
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
                    if (this.CurrentPageViewModel != null)
                    {
                        this.CurrentPageViewModel.IsActivityInProgress = true;
                    }

                    // Empty currently loaded data
                    this.ResetContent("AccountsSelectionChange");

                    // Save the current selected account in the session
                    this.appManager.SaveLastViewedAccountToLocalDB(value);

                    this.appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                    // Set Default Account value to the Account Number which is used across the whole application
                    // Fetch the corresponding Account Info
                    AccountNumber = value.AccountNumber.Trim();
                    Address = value.unFormattedAddress?.line_1?.Trim();

                    this.SelectedAccountEvent?.Invoke(this, value);
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                if (this.CurrentPageViewModel != null)
                {
                    this.CurrentPageViewModel.IsActivityInProgress = false;
                    await CurrentPageViewModel.ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
                }

                App.Telemetry.Error(ex, this.GetType(), nameof(ContractAccountSelectionChanged));
            }
            catch (Exception ex)
            {
                if (this.CurrentPageViewModel != null)
                {
                    this.CurrentPageViewModel.IsActivityInProgress = false;
                    await CurrentPageViewModel.ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
                }

                App.Telemetry.Error(ex, this.GetType(), nameof(ContractAccountSelectionChanged));
            }
            finally
            {
                this.IsContractAccountChangedInProgress = false;

                if (value != null && this.CurrentPageViewModel != null)
                {
                    this.CurrentPageViewModel.IsActivityInProgress = false;
                }
            }
        }

        /// <summary>
        /// Navigates to Account Picker Page
        /// </summary>
        /// <param name="obj">Instance of Picker control</param>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                var picker = (Picker)obj;
                picker.Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapAccountsDropDownIcon));
            }
        }

        /// <summary>
        /// Empty's the content when needed
        /// </summary>
        /// <param name="type">Type of empty action required</param>
        public void ResetContent(string type)
        {
            try
            {
                if (string.Equals(type.Trim(), "AccountsSelectionChange"))
                {
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    PaymentBalance = string.Empty;
                }
                else
                {
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    this.Accounts.Clear();
                    PaymentBalance = string.Empty;
                    IsAccountsPickerIconVisible = false;
                    AccountName = string.Empty;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ResetContent));
            }
        }

        protected IAppSettings Settings => App.Locator.Settings;
    }
}
