/*
 * Drives the paperless billing opt-out screen. OnLoadInitializer clears the page, then fills the
 * name, the profile email, the account list and the current account, and choosing an account
 * copies its trimmed number and first address line into bound properties. Accepting opt-out sends
 * AccountNumber to the un-enrollment service; on success it shows the confirmation pop-up and
 * records an un-enroll interaction, while cancelling or confirming navigates back.
 * IsActivityInProgress tells the view that service work is running, and
 * IsContractAccountChangedInProgress stops the selection handler from re-entering. The last chosen
 * account is kept in local storage through the app manager.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class EbillUnenrollViewModel : ExtendedViewModelBase
    {
        IAppManager appManager;
        IAccountService accountService;
        ICustomerService customerService;
        private IInteractionRecord interactionRecord;

        private string popUpEmailConcatString;
        private string email;
        private string accountNumber;
        private string accountName;
        private string address;
        private string paymentBalance;
        private bool isAccountsPickerIconVisible;
        /// <summary>
        /// Assigning this field directly skips the property change notification and the selection
        /// handler that the SelectedAccount setter triggers.
        /// </summary>
        public AccountInfo selectedAccount;
        private bool isMakePaymentBalanceControlContentVisible;
        private bool isConfirmationPopUpVisible;

        /// <summary>
        /// Initialized empty so that Clear and Add in OnLoadInitializer always have an instance to
        /// work on.
        /// </summary>
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref=" EbillUnenrollViewModel"/> class.
        /// </summary>
        public EbillUnenrollViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, ICustomerService customerService, IAppManager appManager, IInteractionRecord interactionRecord) 
            : base(navigationService, dialogService)
        {
            this.appManager = appManager;
            this.accountService = accountService;
            this.customerService = customerService;
            this.interactionRecord = interactionRecord;

            IsConfirmationPopUpVisible = false;

            // The view passes the Picker control as the command parameter.
            TapAccountsDropDownIcon = new RelayCommand<object>(obj => ExecuteTapAccountsDropDownIcon(obj));

            // The opt-out request is sent as soon as the accept command runs; the confirmation
            // pop-up follows only a successful response.
            OptOutAcceptCommand = new RelayCommand(async () => await OpenOptOutConfirmationPopUp());

            // Cancel and the confirmation OK both only navigate back one page.
            OptOutCancelCommand = new RelayCommand(async () => await GoBackToBillSettingPageAsync());

            ConfirmationOkCommand = new RelayCommand(async () => await GoBackToBillSettingPageOnConfirmAsync());
        }

        private async Task GoBackToBillSettingPageAsync()
        {
            await navigationService.GoBackAsync();
        }

        private async Task GoBackToBillSettingPageOnConfirmAsync()
        {
            await navigationService.GoBackAsync();
        }

        public async Task OpenOptOutConfirmationPopUp()
        {
            try
            {
                // If the flag is already set, the service call is skipped; the finally block still
                // runs on this return and sets the flag to false.
                if (IsActivityInProgress)
                {
                    return;
                }

                IsActivityInProgress = true;

                // The un-enrollment call returns the same response type as enrollment;
                // AccountNumber is empty until an account has been selected.
                EnrollEBillResponse response = await accountService.UnEnrollEBill(AccountNumber);

                if (response != null)
                {
                    if (response.successful)
                    {
                        // The pop-up becomes visible before the interaction record is written, so
                        // an exception from CreateAsync reaches the general catch with the pop-up
                        // already showing.
                        IsConfirmationPopUpVisible = true;
                        await interactionRecord.CreateAsync(new AccountInteractionRecord()
                        {
                            InteractionType = DALSALIN.Mobile.Utilities.Constants.InteractionRecord.InteractionType.UnEnrollPaperlessBilling
                        });
                    }
                    else
                    {
                        // An unsuccessful response and a null response show the same generic alert
                        // with no title.
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                    }
                }
                else
                {
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                // Unlike enrollment, no HTTP status gets its own message here: every HTTP error
                // shows the server's message, or the generic text when it is absent, and none is
                // logged.
                var message = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";

                await ShowAlertDialog(message, AppResources.Error, "", null);
            }
            catch (Exception e)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                App.Telemetry.Error(e, this.GetType(), nameof(OpenOptOutConfirmationPopUp));
            }
            finally
            {
                // Runs on every exit path, so the flag ends false after each attempt.
                IsActivityInProgress = false;
            }
        }



        #region Properties

        /// <summary>
        /// Gets or sets the CurrentProfile property.
        /// </summary>
        public ProfileInfo CurrentProfile { get; set; }

        /// <summary>
        /// Gets or sets the IsContractAccountChangedInProgress property.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; }

        /// <summary>
        /// Gets or sets the PopUpEmailConcatString property.
        /// </summary>
        public string PopUpEmailConcatString
        {
            get
            {
                return popUpEmailConcatString;
            }
            set
            {
                Set(ref popUpEmailConcatString, value, propertyName: nameof(PopUpEmailConcatString));
            }
        }

        /// <summary>
        /// Gets or sets the Email property.
        /// </summary>
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                Set(ref email, value, propertyName: nameof(Email));
            }
        }

        /// <summary>
        /// Gets or sets the AccountName property.
        /// </summary>
        public string AccountName
        {
            get
            {
                return accountName;
            }
            set
            {
                Set(ref accountName, value, propertyName: nameof(AccountName));
            }
        }

        /// <summary>
        /// Gets or sets the AccountNumber property.
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return accountNumber;
            }
            set
            {
                Set(ref accountNumber, value, propertyName: nameof(AccountNumber));
            }
        }

        /// <summary>
        /// Gets or sets the Address property.
        /// </summary>
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                Set(ref address, value, propertyName: nameof(Address));
            }
        }


        /// <summary>
        /// Gets or sets the PaymentBalance property.
        /// </summary>
        public string PaymentBalance
        {
            get
            {
                return paymentBalance;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Set(ref paymentBalance, $"{((Convert.ToDouble(value) >= 0.00) ? string.Empty : "-")}${Math.Abs(Convert.ToDouble(value))}", propertyName: nameof(PaymentBalance));
                }
                else
                {
                    // An empty or null value becomes "$", which is the value ResetPage leaves
                    // behind.
                    Set(ref paymentBalance, $"${value}", propertyName: nameof(PaymentBalance));
                }
            }
        }

        /// <summary>
        /// Gets or sets the IsMakePaymentBalanceControlContentVisible property.
        /// </summary>
        public bool IsMakePaymentBalanceControlContentVisible
        {
            get
            {
                return isMakePaymentBalanceControlContentVisible;
            }
            set
            {
                Set(ref isMakePaymentBalanceControlContentVisible, value, propertyName: nameof(IsMakePaymentBalanceControlContentVisible));
            }
        }


        /// <summary>
        /// Gets or sets the IsAccountsPickerIconVisible property.
        /// </summary>
        public bool IsAccountsPickerIconVisible
        {
            get
            {
                return isAccountsPickerIconVisible;
            }
            set
            {
                Set(ref isAccountsPickerIconVisible, value, propertyName: nameof(IsAccountsPickerIconVisible));
            }
        }

        public ObservableCollection<AccountInfo> Accounts
        {
            get => accounts;
            set
            {
                Set(ref accounts, value, propertyName: nameof(Accounts));
            }
        }

        public AccountInfo SelectedAccount
        {
            get
            {
                return this.selectedAccount;
            }
            set
            {
                // The handler runs only when Set reports a change under the default equality
                // comparer, so assigning the already-stored account does nothing more.
                if (Set(ref selectedAccount, value, propertyName: nameof(SelectedAccount)))
                {
                    // Started without awaiting, so the setter does not wait for the handler, which
                    // catches its own exceptions.
                    ContractAccountSelectionChanged(value).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Tap Accounts DropDownIcon command.
        /// </summary>
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }


        /// <summary>
        /// Gets or sets the Opt Out Cancel command.
        /// </summary>
        public RelayCommand OptOutCancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the Opt Out Accept command.
        /// </summary>
        public RelayCommand OptOutAcceptCommand { get; set; }

     
        /// <summary>
        /// Gets or sets the Confirmation Ok command.
        /// </summary>
        public RelayCommand ConfirmationOkCommand { get; set; }

        /// <summary>
        /// Gets or sets the IsConfirmationPopUpVisible property.
        /// </summary>
        public bool IsConfirmationPopUpVisible
        {
            get
            {
                return isConfirmationPopUpVisible;
            }

            set
            {
                Set(ref isConfirmationPopUpVisible, value, propertyName: nameof(IsConfirmationPopUpVisible));
            }
        }
        #endregion

        /// <summary>
        /// method to load all entry screen initial data
        /// </summary>
        public async Task OnLoadInitializer(bool useCache = true)
        {
            try
            {
                IsActivityInProgress = true;
                // Every load starts from a full reset: name, number, address, balance and the
                // account list are cleared before any service call.
                ResetPage(string.Empty);

                try
                {
                    // The name comes from the Settings cache when present; otherwise it is fetched
                    // and cached, including a null name when the response is null.
                    if (string.IsNullOrEmpty(Settings.UserFullName))
                    {
                        var customerNameResponse =
                            await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);

                        this.AccountName = customerNameResponse?.FullName;

                        Settings.UserFullName = this.AccountName;
                    }
                    else
                    {
                        this.AccountName = Settings.UserFullName;
                    }

                }
                catch (Exception e)
                {
                    // A failure to get the name is only logged, and the load carries on with the
                    // empty name left by ResetPage.
                    App.Telemetry.Error(e, this.GetType(), nameof(this.OnLoadInitializer));
                }

                var response = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);

                CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);

                // A null profile throws NullReferenceException here, which ends the load with the
                // generic error alert.
                Email = CurrentProfile.EmailAddress;

                PopUpEmailConcatString = AppResources.OptOutPopUpText1 + " " + Email;

                /* Hide the Accounts picker icon if there is only one account (no need to switch account). */
                if (response?.Accounts?.Count > 0)
                {
                    // The picker icon is shown for two or more accounts and hidden for a single
                    // one.
                    if (response?.Accounts?.Count > 1)
                    {
                        IsAccountsPickerIconVisible = true;
                    }
                    else
                    {
                        IsAccountsPickerIconVisible = false;
                    }

                    // The bound collection is emptied and refilled in place rather than replaced,
                    // so the view keeps the same instance.
                    Accounts.Clear();

                    foreach (var account in response.Accounts)
                    {
                        Accounts.Add(account);
                    }

                    var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();

                    var contractAccountExist = false;

                    if (lastViewedAccount != null)
                    {
                        // Account numbers are matched after trimming on both sides.
                        if (accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                        {
                            contractAccountExist = true;
                        }

                    }

                    // Falls back to the first account when nothing is stored or the stored account
                    // is gone, and saves that choice.
                    if (lastViewedAccount == null || contractAccountExist == false)
                    {
                        lastViewedAccount = Accounts?.FirstOrDefault();                      

                        appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                    }

                    // Always assigned, but the setter only reruns the handler when the account
                    // differs from the one already held; ResetPage does not clear SelectedAccount.
                    SelectedAccount = lastViewedAccount;
                    
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                }

            }
            catch (HttpRequestExceptionEx ex)
            {
                // The flag is cleared before the alert so the busy state does not sit behind the
                // dialog; finally clears it again.
                IsActivityInProgress = false;

                var message = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";

                await ShowAlertDialog(message, AppResources.Error, "", null);
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;

                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error, "", null);
                App.Telemetry.Error(error, GetType(), nameof(OnLoadInitializer));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public void ResetPage(string type)
        {
            try
            {
                // Exact, case-sensitive comparison after trimming; the empty string passed by
                // OnLoadInitializer takes the full-reset branch. A null type throws inside the try
                // and is only logged.
                if (string.Equals(type.Trim(), "AccountsSelectionChange"))
                {
                    this.AccountNumber = string.Empty;
                    this.PaymentBalance = string.Empty;
                }
                else
                {
                    this.AccountName = string.Empty;
                    this.AccountNumber = string.Empty;
                    this.Address = string.Empty;
                    // Clears the bound collection in place, so views bound to Accounts see the
                    // removal.
                    this.Accounts.Clear();
                    this.PaymentBalance = string.Empty;
                }
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), nameof(ResetPage));
            }
        }

        public async Task ContractAccountSelectionChanged(AccountInfo value)
        {
            // Re-entrant calls return immediately while a change is still being processed.
            if (IsContractAccountChangedInProgress)
            {
                return;
            }

            try
            {
                IsContractAccountChangedInProgress = true;

                if (value != null)
                {
                    // The activity flag is set only for a non-null account; the finally block
                    // clears it under the same condition.
                    IsActivityInProgress = true;

                    ResetPage(type: "AccountsSelectionChange");

                    appManager.SaveLastViewedAccountToLocalDB(value);

                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                    // Throws for a listed account with a null number; the general catch then
                    // alerts and logs.
                    AccountNumber = value.AccountNumber.Trim();

                    // Null when the account has no unformatted address or no first line.
                    Address = value.unFormattedAddress?.line_1?.Trim();
                }
            }
            catch (HttpRequestExceptionEx)
            {
                IsActivityInProgress = false;

                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error, "", null);
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;

                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error, "", null);
                App.Telemetry.Error(error, GetType(), nameof(ContractAccountSelectionChanged));
            }
            finally
            {
                // Reset on every path so the next selection is handled again.
                IsContractAccountChangedInProgress = false;

                if (value != null)
                {
                    IsActivityInProgress = false;
                }
            }
        }

        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                // A non-Picker parameter throws InvalidCastException and a null one fails at
                // Focus; both are only logged.
                var picker = ((Picker)obj);
                
                picker.Focus();
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), nameof(ExecuteTapAccountsDropDownIcon));
            }
        }
    }
}
