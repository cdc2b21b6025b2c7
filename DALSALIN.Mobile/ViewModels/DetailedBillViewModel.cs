/*
 * Drives a bill detail screen: it picks the account stored as last viewed, fetches that account's
 * bill summary, and spreads the result over many bindable strings, amounts, flags and list heights
 * that the view shows. Loading runs OnAppearingAsync, then OnLoadInitializer, which resets the
 * page and calls ContractAccountSelectionChangedAsync. That method fetches through
 * UpdateBillSummary and renders through UpdatePageView, which in turn calls the four section
 * builders. The selectedAccount and billSummary fields are the shared state: the section builders
 * read billSummary without null checks, so they rely on UpdatePageView's guard having run first.
 * Commands handle the account picker, the payment button, quick links such as payment arrangements
 * and the PDF view, and a help link.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Holds every value the bill screen binds to; most properties raise change notification
    /// through Set, so assigning the property rather than its backing field is what updates the
    /// view.
    /// </summary>
    public class DetailedBillViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Services supplied by the constructor: accounts and statements, customer name, the stored
        /// last-viewed account, URL opening, and installment arrangement calls.
        /// </summary>
        IAccountService accountService;
        IAppManager appManager;
        ICustomerService customerService;
        IHelper helper;
        IInstallmentService installmentService;
        ISitecoreContentService sitecoreContentService;
        /// <summary>
        /// Label text for the page; UpdatePageView fills it from App.SitecoreContent while it is
        /// still null, and without it the page refuses to render and the help link cannot open.
        /// </summary>
        BillingDetailPageItem sitecoreContent;
        /// <summary>
        /// Summary of the account being shown, set by ContractAccountSelectionChangedAsync and
        /// nulled by ClearBillSummary; PreviousCharges, PaymentsReceived, CurrentCharges and
        /// BudgetPaymentPlan dereference it directly, so they must only run after UpdatePageView
        /// has checked it.
        /// </summary>
        public BillSummary billSummary;
        private double paymentBalance;
        private string balanceTitle;
        private string accountNumber;
        private string accountName;
        private string address;
        private string unitNumber;
        ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        /// <summary>
        /// Several methods write this field directly rather than through SelectedAccount, which
        /// skips that setter's change notification and its automatic reload.
        /// </summary>
        private AccountInfo selectedAccount;
        private bool isAccountsPickerIconVisible;
        private double isMakePaymentEnabledOpacity;
        private bool isMakePaymentEnabled = true;
        private string paymentDueDate;
        private string lastBillDate;
        private string issuedDate;
        private string totalPreviousChargesKey;
        private string paymentReceivedKey;
        private string paymentDueKey;
        private string pastDueString;
        private string totalCurrentBillPaymentsReceivedString;
        private string totalCurrentChargesString;
        private string previousPaymentReceivedString;
        private double? amountOfLastBillValue;
        private double? totalPreviousChargesValue;
        private double? pastDueAmountValue;
        private double? totalDueAmountValue;
        private double? budgetPaymentPlanAmountValue;
        private StatementDetail statementDetail;
        private bool isNoBillGeneratedContVisible;
        private bool isRecentActivitySectionVisible;
        private bool isPreviousChargesVisible;
        private bool isCurrentChargesVisible;
        private bool isNoPaymentReceivedVisible;
        private bool isBudgetPaymentPlanSectionVisible;
        private ObservableCollection<StatementCurrentCharges> currentChargesList = new ObservableCollection<StatementCurrentCharges>();
        private ObservableCollection<Payment> paymentReceivedList = new ObservableCollection<Payment>();
        private bool isPaymentRecivedVisible;
        private bool isCreditTextVisible;
        private bool isBillSummaryVisible = true;
        private bool isPaymentAlertTextVisible;
        private bool isTotalDueDateAlertTextVisible;
        private int billChargesListViewHeight;
        private int paymentsListViewHeight;

        /// <summary>
        /// Stores the services, builds the four commands, and subscribes to the
        /// "SelectedAccountChanged" message so another part of the app can switch the account this
        /// page shows.
        /// </summary>
        public DetailedBillViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService,
                                    IAccountService accountService, IAppManager appManager, ICustomerService customerService,
                                    IHelper helper, IInstallmentService installmentService, ISitecoreContentService sitecoreContentService) : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.helper = helper;
            this.installmentService = installmentService;
            this.sitecoreContentService = sitecoreContentService;

            //Initialize Commands
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));
            // The async lambdas become async void actions, so the handlers catch their own
            // exceptions rather than leaving them to the command.
            TapAccountInfoControlMakePaymentBtn = new RelayCommand(async () => await ExecuteTapMakePaymentAsync());
            TapQuickLinksCommand = new RelayCommand<object>(async (obj) => await ExecuteTapQuickLinksCommandAsync(obj));
            TapHelpLink = new RelayCommand(async () => await ExecuteTapHelpLinkAsync());
            // The subscription is keyed on this instance as subscriber; the outer busy flag covers
            // the whole reload, and the finally block resets it even though
            // ContractAccountSelectionChangedAsync also clears it.
            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", async (account) =>
            {
                IsActivityInProgress = true;
                try
                {
                    // Writing the field instead of the property avoids the SelectedAccount setter,
                    // which would otherwise start a second, unawaited reload of the same account.
                    this.selectedAccount = account;
                    await this.ContractAccountSelectionChangedAsync(this.selectedAccount);
                }
                finally
                {
                    IsActivityInProgress = false;
                }
        });
        }

        public BillingDetailPageItem SitecoreContent
        {
            get { return sitecoreContent; }
            set { Set(ref sitecoreContent, value); }
        }

        /// <summary>
        /// Calls no Set of its own; the visible effect comes through IsMakePaymentEnabledOpacity,
        /// which becomes 1 when enabled and 0.5 when disabled, for example 0.5 for an account whose
        /// BankruptcyIndicator is set in UpdatePageView.
        /// </summary>
        public bool IsMakePaymentEnabled
        {
            get { return isMakePaymentEnabled; }
            set
            {
                isMakePaymentEnabled = value;
                if (isMakePaymentEnabled)
                {
                    IsMakePaymentEnabledOpacity = 1;
                }
                else
                {
                    IsMakePaymentEnabledOpacity = 0.5;
                }

            }
        }

        public double IsMakePaymentEnabledOpacity
        {
            get { return isMakePaymentEnabledOpacity; }
            set
            {
                Set(ref isMakePaymentEnabledOpacity, value);
            }
        }

        public ObservableCollection<AccountInfo> Accounts
        {
            get { return accounts; }
            set { Set(ref accounts, value); }
        }

        public StatementDetail StatementDetail
        {
            get { return statementDetail; }
            set { Set(ref statementDetail, value); }
        }

        public ObservableCollection<StatementCurrentCharges> CurrentChargesList
        {
            get { return currentChargesList; }
            set { Set(ref currentChargesList, value); }
        }

        public ObservableCollection<Payment> PaymentReceivedList
        {
            get { return paymentReceivedList; }
            set { Set(ref paymentReceivedList, value); }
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

        public AccountInfo SelectedAccount
        {
            get
            {
                return selectedAccount;
            }
            set
            {
                // Set returns true only when the value actually changed, and only then is a reload
                // started; it is not awaited, so callers continue before the summary arrives.
                // Setting null, as ResetPage does, reaches ContractAccountSelectionChangedAsync,
                // which returns at once.
                if (Set(ref selectedAccount, value))
                {
                    ContractAccountSelectionChangedAsync(value).ConfigureAwait(false);
                }
            }
        }
        public bool IsContractAccountChangedInProgress { get; set; }



        public double PaymentBalance
        {
            get { return paymentBalance; }
            set { Set(ref paymentBalance, value); }
        }
        public double? TotalDueAmountValue
        {
            get { return totalDueAmountValue; }
            set { Set(ref totalDueAmountValue, value); }
        }
        public double? PastDueAmountValue
        {
            get { return pastDueAmountValue; }
            set { Set(ref pastDueAmountValue, value); }
        }
        public double? BudgetPaymentPlanAmountValue
        {
            get { return budgetPaymentPlanAmountValue; }
            set { Set(ref budgetPaymentPlanAmountValue, value); }
        }
        public double? TotalPreviousChargesValue
        {
            get { return totalPreviousChargesValue; }
            set { Set(ref totalPreviousChargesValue, value); }
        }
        public double? AmountOfLastBillValue
        {
            get { return amountOfLastBillValue; }
            set { Set(ref amountOfLastBillValue, value); }
        }
        public string BalanceTitle
        {
            get { return balanceTitle; }
            set { Set(ref balanceTitle, value); }
        }
        public string TotalCurrentBillPaymentsReceivedString
        {
            get { return totalCurrentBillPaymentsReceivedString; }
            set { Set(ref totalCurrentBillPaymentsReceivedString, value); }
        }
        public string PreviousPaymentReceivedString
        {
            get { return previousPaymentReceivedString; }
            set { Set(ref previousPaymentReceivedString, value); }
        }
        public string TotalCurrentChargesString
        {
            get { return totalCurrentChargesString; }
            set { Set(ref totalCurrentChargesString, value); }
        }

        public string PastDueString
        {
            get { return pastDueString; }
            set { Set(ref pastDueString, value); }
        }

        public string TotalPreviousChargesKey
        {
            get { return totalPreviousChargesKey; }
            set { Set(ref totalPreviousChargesKey, value); }
        }
        public string PaymentReceivedKey
        {
            get { return paymentReceivedKey; }
            set { Set(ref paymentReceivedKey, value); }
        }
        public string PaymentDueKey
        {
            get { return paymentDueKey; }
            set { Set(ref paymentDueKey, value); }
        }
        public string IssuedDate
        {
            get { return issuedDate; }
            set { Set(ref issuedDate, value); }
        }
        public string LastBillDate
        {
            get { return lastBillDate; }
            set { Set(ref lastBillDate, value); }
        }
        public string PaymentDueDate
        {
            get { return paymentDueDate; }
            set { Set(ref paymentDueDate, value); }
        }
        public int BillChargesListViewHeight
        {
            get
            {
                return billChargesListViewHeight;
            }
            set
            {
                Set(ref billChargesListViewHeight, value);
            }
        }

        /// <summary>
        /// Set in PaymentsReceived as 20 per payment, so three payments give 60 and no payments
        /// give 0, which also turns on the no-payment message.
        /// </summary>
        public int PaymentsListViewHeight
        {
            get
            {
                return paymentsListViewHeight;
            }
            set
            {
                Set(ref paymentsListViewHeight, value);
            }
        }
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

        public bool IsBillSummaryVisible
        {
            get
            {
                return isBillSummaryVisible;
            }
            set
            {
                Set(ref isBillSummaryVisible, value);
            }
        }
        public bool IsCurrentChargesVisible
        {
            get
            {
                return isCurrentChargesVisible;
            }
            set
            {
                Set(ref isCurrentChargesVisible, value);
            }
        }
        public bool IsPreviousChargesVisible
        {
            get
            {
                return isPreviousChargesVisible;
            }
            set
            {
                Set(ref isPreviousChargesVisible, value);
            }
        }
        public bool IsNoBillGeneratedContVisible
        {
            get
            {
                return isNoBillGeneratedContVisible;
            }
            set
            {
                Set(ref isNoBillGeneratedContVisible, value);
            }
        }
        public bool IsRecentActivitySectionVisible
        {
            get
            {
                return isRecentActivitySectionVisible;
            }
            set
            {
                Set(ref isRecentActivitySectionVisible, value);
            }
        }
        public bool IsNoPaymentReceivedVisible
        {
            get
            {
                return isNoPaymentReceivedVisible;
            }
            set
            {
                Set(ref isNoPaymentReceivedVisible, value);
            }
        }
        public bool IsBudgetPaymentPlanSectionVisible
        {
            get
            {
                return isBudgetPaymentPlanSectionVisible;
            }
            set
            {
                Set(ref isBudgetPaymentPlanSectionVisible, value);
            }
        }
        public bool IsPaymentRecivedVisible
        {
            get
            {
                return isPaymentRecivedVisible;
            }
            set
            {
                Set(ref isPaymentRecivedVisible, value);
            }
        }
        public bool IsCreditTextVisible
        {
            get
            {
                return isCreditTextVisible;
            }
            set
            {
                Set(ref isCreditTextVisible, value);
            }
        }

        public bool IsPaymentAlertTextVisible
        {
            get
            {
                return isPaymentAlertTextVisible;
            }
            set
            {
                Set(ref isPaymentAlertTextVisible, value);
            }
        }
        public bool IsTotalDueDateAlertTextVisible
        {
            get
            {
                return isTotalDueDateAlertTextVisible;
            }
            set
            {
                Set(ref isTotalDueDateAlertTextVisible, value);
            }
        }
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand TapAccountInfoControlMakePaymentBtn { get; set; }
        public RelayCommand<object> TapQuickLinksCommand { get; set; }
        public RelayCommand TapHelpLink { get; set; }

        #region Commands

        /// <summary>
        /// Executes the tap Accounts drop down icon
        /// </summary>
        /// <param name="obj">The object.</param>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            // The command parameter must be the Picker itself; focusing it opens its list. A null
            // or non-Picker parameter throws, and the exception is only logged.
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapAccountsDropDownIcon));
            }

        }
        #endregion

        /// <summary>
        /// isRedirected comes from the base class; when it is set the page keeps its current
        /// contents instead of reloading, otherwise a full reload runs with caching allowed.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            if (isRedirected)
                return;
            await this.OnLoadInitializer(true);
        }

        /// <summary>
        /// Are the network connected.
        /// </summary>
        /// <returns><c>true</c>, if connected, <c>false</c> otherwise.</returns>
        public bool IsNetworkConnected()
        {
            return App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected;
        }

        /// <summary>
        /// Blanks the account header, picker and all bill data before a reload. Setting
        /// SelectedAccount to null goes through its setter; if an account was selected, the reload
        /// it triggers receives null and returns at once. Any exception is logged, not rethrown.
        /// </summary>
        public void ResetPage()
        {
            try
            {
                AccountName = string.Empty;
                AccountNumber = string.Empty;
                Address = string.Empty;
                UnitNumber = string.Empty;
                // Clears the collection in place, so a view bound to the current instance empties
                // immediately; UpdatePickerView later swaps in a new one.
                Accounts.Clear();
                PaymentBalance = 0;
                BalanceTitle = string.Empty;
                IsAccountsPickerIconVisible = false;
                SelectedAccount = null;
                ClearBillSummary();
            }

            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ResetPage));
            }
        }

        public void ClearBillSummary()
        {
            // Nulled outside the try so that, whatever the later resets do, UpdatePageView's guard
            // rejects rendering until a new summary is fetched.
            billSummary = null;
            try
            {
                IssuedDate = String.Empty;
                TotalPreviousChargesKey = string.Empty;
                TotalCurrentChargesString = string.Empty;
                LastBillDate = string.Empty;
                PaymentDueDate = string.Empty;
                PaymentReceivedKey = string.Empty;
                PaymentDueKey = string.Empty;
                TotalCurrentBillPaymentsReceivedString = string.Empty;
                PreviousPaymentReceivedString = string.Empty;
                TotalPreviousChargesValue = null;
                TotalDueAmountValue = null;
                AmountOfLastBillValue = 0.0;

                // Clearing the old collections first empties any view still bound to them;
                // assigning fresh ones below raises property changes for the new instances.
                currentChargesList.Clear();
                paymentReceivedList.Clear();
                IsBillSummaryVisible = false;
                IsPreviousChargesVisible = false;
                IsNoBillGeneratedContVisible = false;

                IsCreditTextVisible = false;
                IsPaymentAlertTextVisible = false;
                IsTotalDueDateAlertTextVisible = false;

                CurrentChargesList = new ObservableCollection<StatementCurrentCharges>();
                PaymentReceivedList = new ObservableCollection<Payment>();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ClearBillSummary));
            }
        }

        /// <summary>
        /// Full reload in a fixed order: reset, choose the account, check the network, hide the
        /// sections, fill the name, fetch and render the summary, then fill the picker and
        /// broadcast. The useCache argument reaches only the customer name fetch.
        /// </summary>
        public async Task OnLoadInitializer(bool useCache = true)
        {
            ResetPage();

            var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
            // ResetPage has just set SelectedAccount to null, so the left side is null here;
            // caching stays on only when there is no stored account or it has no number, and any
            // stored account number turns it off.
            if (SelectedAccount?.AccountNumber != lastViewedAccount?.AccountNumber)
            {
                useCache = false;
            }
            // Written to the field, so no setter reload runs; the explicit call below does the
            // loading.
            selectedAccount = lastViewedAccount;

            // Offline, the page stays in its reset state after the alert and nothing is fetched.
            if (IsNetworkConnected())
            {
                IsActivityInProgress = true;
            }
            else
            {
                await base.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                IsActivityInProgress = false;
                return;
            }

            IsBillSummaryVisible = false;
            IsPreviousChargesVisible = false;
            IsCurrentChargesVisible = false;
            IsPaymentRecivedVisible = false;
            IsNoBillGeneratedContVisible = false;

            // The method is async void, so it is not awaited: when the name has to be fetched,
            // AccountName can be set after the bill summary below has loaded.
            UpdateUserNameIfNeeded(useCache);

            // With no stored account this call does nothing, so only the name and the picker get
            // filled.
            await this.ContractAccountSelectionChangedAsync(SelectedAccount);

            // Runs after the load; if the stored account is missing from AppSession.Accounts, the
            // first account saved as a fallback is only read on the next OnLoadInitializer call.
            UpdatePickerView();
            IsBillSummaryVisible = true;

            // Sets the app-wide flag and broadcasts "AccountsChanged" with this view model as
            // sender, so subscribers elsewhere can react to the refreshed account list.
            this.appManager.IsUserNavigatingThroughSpecificContractAccount = true;
            MessagingCenter.Send<DetailedBillViewModel>(this, "AccountsChanged");
            this.IsActivityInProgress = false;
        }


        /// <summary>
        /// A new BillSummaryFetcher is built for each call from the given service and account. On
        /// failure it shows an error alert with an empty message, logs, and returns null;
        /// ContractAccountSelectionChangedAsync then stores that null and UpdatePageView shows its
        /// own BillSummaryErrorText alert as well.
        /// </summary>
        public async Task<BillSummary> UpdateBillSummary(IAccountService accountService, AccountInfo accountInfo)
        {
            try
            {
                BillSummaryFetcher _billSummaryFetcher = new BillSummaryFetcher(accountService, accountInfo);
                return await _billSummaryFetcher.FetchBillSummary();
            }
            catch (Exception ex)
            {
                await base.ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdateBillSummary));
                return null;
            }
        }

        /// <summary>
        /// Copies the fetched summary into the bindable properties, then builds the four bill
        /// sections. It is async void and is called without awaiting from
        /// ContractAccountSelectionChangedAsync.
        /// </summary>
        public async void UpdatePageView()
        {
            // Loads the labels from the app-wide content only once; an existing SitecoreContent is
            // kept.
            if (SitecoreContent == null)
            {
                if (App.SitecoreContent?.BillingDetailPageItem != null)
                {
                    SitecoreContent = App.SitecoreContent?.BillingDetailPageItem;
                }
            }

            // All three are required because the lines below read the account, the summary and the
            // labels without further checks; if any is missing, the properties keep their previous
            // values.
            if (selectedAccount == null || billSummary == null || SitecoreContent == null)
            {
                await base.ShowAlertDialog(AppResources.BillSummaryErrorText, AppResources.Error);
                return;
            }

            // AccountNumber must not be null here since it is trimmed directly; the address
            // becomes null when the unformatted address or its first line is missing.
            AccountNumber = selectedAccount.AccountNumber.Trim();
            Address = selectedAccount.unFormattedAddress?.line_1?.Trim();
            UnitNumber = selectedAccount.UnitNumberDescription;
            IsBillSummaryVisible = true;

            IsRecentActivitySectionVisible = true;
            IsPaymentRecivedVisible = true;

            IsPaymentAlertTextVisible = true;
            IsTotalDueDateAlertTextVisible = true;
            IsMakePaymentEnabled = !billSummary.accountInfo.BankruptcyIndicator;
            statementDetail = billSummary.currentStatement;

            // Missing balance data counts as 0. A negative balance is a credit: for -12.50 the
            // credit text shows, PaymentDueKey uses RecentActivityLabel4 and the due date is
            // cleared; for 80 the key is RecentActivityLabel2 and the due date appears if one is
            // set.
            PaymentBalance = billSummary.balanceDueResponse != null ? billSummary.balanceDueResponse.amountDue : 0;
            IsCreditTextVisible = PaymentBalance < 0;
            BalanceTitle = App.Locator.Helper.GetBalanceTitleString(PaymentBalance);

            PaymentDueKey = PaymentBalance > 0
                ? SitecoreContent.RecentActivityLabel2
                : SitecoreContent.RecentActivityLabel4;

            UpdatePaymentDueDate(billSummary.accountInfo.LastStatementDueDate, PaymentBalance);

            // Received payments are negated so they display as credits: a total of 50 becomes -50
            // and formats as "-$50.00 CR".
            PreviousPaymentReceivedString = GetAmountString(-billSummary.totalPreviousPaymentsReceivedAmount);
            PastDueString = GetAmountString(billSummary.pastDueAmount);

            TotalDueAmountValue = PaymentBalance;

            // IssuedDate stays empty when there is no statement date; otherwise it is "Issued "
            // followed by the en-US formatted date.
            LastBillDate = GenerateLastBillDate(billSummary.currentStatement.statementDate);
            IssuedDate = LastBillDate == string.Empty ? string.Empty : "Issued " + LastBillDate;

            // The order only decides which properties change first; each builder reads billSummary
            // and SitecoreContent, which the guard above has checked.
            PreviousCharges();
            PaymentsReceived();
            CurrentCharges();
            BudgetPaymentPlan();
        }

        /// <summary>
        /// Formats an amount with two decimals in the current culture: null gives an empty string,
        /// 12.5 gives "$12.50", and -7 gives "-$7.00 CR", with the sign placed before the dollar
        /// sign and the magnitude printed positive.
        /// </summary>
        public string GetAmountString(double? amount)
        {
            if (!amount.HasValue)
            {
                return "";
            }

            if (amount < 0)
            {
                var amountString = "-${0:0.00} CR";
                return string.Format(amountString, -amount);
            }

            return string.Format("${0:0.00}", amount);
        }
        /// <summary>
        /// Clears the due date for a default date or for a zero or negative balance. The "/" in the
        /// format is the current culture's date separator, unlike GenerateLastBillDate, which fixes
        /// en-US.
        /// </summary>
        public void UpdatePaymentDueDate(DateTime date, double paymentBalance)
        {
            if (date.IsDefaultDate() || paymentBalance <= 0)
            {
                PaymentDueDate = string.Empty;
                return;
            }

            PaymentDueDate = date.ToString("M/dd/yy");
        }



        /// <summary>
        /// Returns an empty string for a default date. The date is converted to UTC before
        /// formatting, so a value held as local or unspecified time can move to a neighbouring day;
        /// en-US culture keeps the separator a slash, and the format prints month and day without
        /// leading zeros.
        /// </summary>
        public string GenerateLastBillDate(DateTime date)
        {
            if (date.IsDefaultDate())
            {
                return string.Empty;
            }
            CultureInfo enUS = new CultureInfo("en-US");
            const string stringFormat = "M/d/yy";
            return Convert.ToDateTime(date.ToUniversalTime()).ToString(stringFormat, enUS);
        }

        /// <summary>
        /// Builds the nonzero charge rows, sizes the list to them, shows the section only when at
        /// least one row remains, and formats the statement's total current charges.
        /// </summary>
        void CurrentCharges()
        {
            UpdateCurrentCharges();
            BillChargesListViewHeight = CurrentChargesList.Count * Constants.BillSummaryChargesListViewCellHeight;
            IsCurrentChargesVisible = CurrentChargesList.Count > 0;

            TotalCurrentChargesString = GetAmountString(billSummary.totalCurrentChargesAmount);
        }

        /// <summary>
        /// Always shown once a summary exists. The key is the label plus the previous statement
        /// date in parentheses, or the label followed by a single space when that date is the
        /// default.
        /// </summary>
        void PreviousCharges()
        {
            IsPreviousChargesVisible = true;

            string formattedDate = string.Empty;
            if (!billSummary.currentStatement.previousStatementDate.IsDefaultDate())
            {
                formattedDate = billSummary.currentStatement.previousStatementDate.ToString("(MM/dd/yyyy)");
            }

            TotalPreviousChargesKey = SitecoreContent.PreviousChargesLabel1 + " " + formattedDate;
            TotalPreviousChargesValue = billSummary.currentStatement.previousStatementAmount;


        }

        /// <summary>
        /// billSummary.paymentsReceived must not be null, since the ObservableCollection
        /// constructor throws on a null source. The total is negated like the previous payments so
        /// it reads as a credit.
        /// </summary>
        public void PaymentsReceived()
        {
            PaymentReceivedList = new ObservableCollection<Payment>(billSummary.paymentsReceived);
            PaymentsListViewHeight = PaymentReceivedList.Count * 20;
            IsNoPaymentReceivedVisible = PaymentsListViewHeight == 0;
            TotalCurrentBillPaymentsReceivedString = GetAmountString(-billSummary.totalPaymentsReceivedAmount);
        }

        /// <summary>
        /// The section shows when the statement's budget balance is positive or the account is
        /// enrolled in budget billing; a balance of 30 shows it with 30 even without enrollment.
        /// The amount is only assigned while the section is visible.
        /// </summary>
        public void BudgetPaymentPlan()
        {
            var amountDue = billSummary.currentStatement.budgetBillCurrentBudgetBal;
            IsBudgetPaymentPlanSectionVisible = amountDue > 0 || billSummary.IsEnrolledToBudgetBilling;
            if (IsBudgetPaymentPlanSectionVisible)
            {
                BudgetPaymentPlanAmountValue = billSummary.currentStatement.budgetBillCurrentBudgetBal;
            }
        }



        /// <summary>
        /// Passes the stored auth token and the cache flag to the customer service; any failure
        /// shows an error alert, is logged, and yields null.
        /// </summary>
        public async Task<CustomerNameResponse> FetchingUserName(bool useCache = true)
        {
            try
            {
                return await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
            }
            catch (Exception ex)
            {
                await base.ShowAlertDialog("", AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), nameof(FetchingUserName));
                return null;
            }
        }

        /// <summary>
        /// Uses the name saved in Settings when present and fetches only otherwise; the fetched
        /// name, even null, is written back to Settings, and a non-empty value stops later fetches.
        /// </summary>
        private async void UpdateUserNameIfNeeded(bool useCache = true)
        {
            if (!string.IsNullOrEmpty(Settings.UserFullName))
            {
                AccountName = Settings.UserFullName;
            }
            else
            {
                var response = await FetchingUserName(useCache);
                AccountName = response?.FullName;
                Settings.UserFullName = AccountName;
            }
        }

        /// <summary>
        /// Keeps the stored last-viewed account when its trimmed number matches an account in the
        /// list; otherwise stores the list's first account. Each account in the list must have a
        /// non-null number, since it is trimmed without a check.
        /// </summary>
        private void UpdatingLastViewedAccount(ObservableCollection<AccountInfo> accounts)
        {
            var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
            var found = false;
            if (lastViewedAccount != null)
            {
                var results = accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList();
                if (results.Count > 0)
                {
                    found = true;
                }
            }
            if (lastViewedAccount == null || !found)
            {
                lastViewedAccount = accounts.FirstOrDefault();
                appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
            }
        }

        /// <summary>
        /// Fills the picker from AppSession.Accounts. An empty session list leaves the picker as
        /// ResetPage cleared it; one account hides the dropdown icon, and more than one shows it.
        /// The accounts are copied into a new collection so the view sees a single Accounts change.
        /// </summary>
        private void UpdatePickerView()
        {
            var accounts = AppSession.Accounts;
            if (accounts.Count == 0)
            {
                return;
            }

            if (accounts.Count > 1)
            {
                IsAccountsPickerIconVisible = true;
            }
            else
            {
                IsAccountsPickerIconVisible = false;
            }
            var observableAccounts = new ObservableCollection<AccountInfo>();
            foreach (AccountInfo account in accounts)
            {
                observableAccounts.Add(account);
            }
            this.Accounts = observableAccounts;
            UpdatingLastViewedAccount(this.Accounts);
        }

        /// <summary>
        /// Ignores null. The account is saved as last viewed before the fetch, so it stays the
        /// stored choice even if loading fails. The finally block clears the busy flag, including a
        /// flag set earlier by OnLoadInitializer.
        /// </summary>
        public async Task ContractAccountSelectionChangedAsync(AccountInfo accountInfo)
        {
            if (accountInfo == null)
                return;
            IsActivityInProgress = true;
            appManager.SaveLastViewedAccountToLocalDB(accountInfo);
            appManager.IsUserNavigatingThroughSpecificContractAccount = true;
            selectedAccount = accountInfo;
            try
            {
                this.billSummary = await UpdateBillSummary(this.accountService, this.selectedAccount);
                UpdatePageView();
            }
            catch (Exception ex)
            {
                await ShowAlertDialog(AppResources.BillSummaryErrorText, AppResources.Error);
                App.Telemetry.Error(ex, this.GetType(), nameof(ContractAccountSelectionChangedAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }
        /// <summary>
        /// Builds one row per total on the current statement, labelled from the content item, in a
        /// fixed order. With no content or no summary the list ends up empty.
        /// </summary>
        public void UpdateCurrentCharges()
        {
            this.SitecoreContent = sitecoreContent;
            var charges = new List<StatementCurrentCharges>();
            if (this.SitecoreContent != null && billSummary != null)
            {
                charges.Add(new StatementCurrentCharges()
                {
                    ChargeType = this.SitecoreContent.CurrentChargesLabel3,
                    Amount = billSummary.currentStatement.totalElecCharges,
                });
                charges.Add(new StatementCurrentCharges()
                {
                    ChargeType = this.SitecoreContent.CurrentChargesLabel2,
                    Amount = billSummary.currentStatement.totalGasCharges,
                });
                charges.Add(new StatementCurrentCharges()
                {
                    ChargeType = this.SitecoreContent.BillCurrLabel4,
                    Amount = billSummary.currentStatement.totalLeaseCharges,
                });
                charges.Add(new StatementCurrentCharges()
                {
                    ChargeType = this.SitecoreContent.CurrentChargesLabel4,
                    Amount = billSummary.currentStatement.totalOtherCharges,
                });
                charges.Add(new StatementCurrentCharges()
                {
                    ChargeType = this.SitecoreContent.BillCurrLabel6,
                    Amount = billSummary.currentStatement.totalPledges,
                });

                // Iterates over a copy because removing from a List while enumerating that same
                // List throws. For totals of 40, 0, 0, 0 and 0 only the first row survives, and
                // CurrentCharges then sizes the list for one row.
                foreach (var item in charges.ToList())
                {
                    if (item.Amount == 0)
                    {
                        charges.Remove(item);
                    }
                }
            }

            CurrentChargesList = new ObservableCollection<StatementCurrentCharges>(charges);
        }

        public async Task ExecuteTapMakePaymentAsync()
        {
            // Ignores taps while any load or earlier payment tap is in progress, which also blocks
            // double taps.
            if (this.IsActivityInProgress)
                return;
            try
            {
                this.IsActivityInProgress = true;
                // A null SelectedAccount throws here; the exception is logged and the busy flag
                // still resets.
                await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAuthenticatePayment(SelectedAccount.AccountNumber);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapMakePaymentAsync));
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// The command parameter is cast to string, so a non-string parameter throws and is caught
        /// by the outer handler, which shows the generic alert. An unmatched string does nothing.
        /// </summary>
        public async Task ExecuteTapQuickLinksCommandAsync(object obj)
        {
            try
            {
                switch ((string)obj)
                {
                    case "AccountHistory":
                        await navigationService.NavigateToAsync("BillingAndPaymentPage");
                        break;
                    case "MakePaymentArrangement":
                        {
                            IsActivityInProgress = true;
                            try
                            {
                                // AccountNumber is filled only by UpdatePageView, so an empty
                                // value means no summary has been rendered yet.
                                if (string.IsNullOrEmpty(AccountNumber))
                                {
                                    await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                                    IsActivityInProgress = false;
                                    return;
                                }

                                var result = await installmentService.GetPaymentArrangement(AccountNumber, false);
                                await accountService.GetStatementDetailAsync(accountNumber.Trim(), true);
                                var balanceDueResponse = await accountService.GetBalanceDue(accountNumber.Trim());
                            if (result?.FirstOrDefault()?.ArrangementDetails.Installments.Count > 0)
                            {
                                ArrangementModel arrangementModelParams = new ArrangementModel()
                                {
                                    AccountNumber = AccountNumber,
                                    PaymentArrangement = result.FirstOrDefault(),
                                    StatementDetails = this.StatementDetail,
                                    BalanceDue = balanceDueResponse,
                                };

                                    await navigationService.NavigateToAsync("PaymentArrangementPage", arrangementModelParams);
                                }

                                // Only a null or empty result leads to the eligibility check; a
                                // non-empty result whose first arrangement has no installments
                                // takes neither branch, so the tap ends without navigating.
                                if (result == null || result.Count == 0)
                            {
                                    await CheckPaymentArrangementEligibilityAndProceedAsync();
                                }
                            }
                            catch (HttpRequestExceptionEx ex)
                            {
                                // Shows the server's error message when the exception carries one,
                                // and the generic text otherwise.
                                await base.ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "");
                                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapQuickLinksCommandAsync));
                            }
                            catch (Exception ex)
                            {
                                await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapQuickLinksCommandAsync));
                            }
                            finally
                            {                            
                                IsActivityInProgress = false;
                            }

                            break;
                        }
                    case "ViewFullPDF":
                        var model = new BillInfoMapper();
                        model.AccountNumber = AccountNumber;
                        model.BillType = BillViewType.None;
                        await navigationService.NavigateToAsync("PDFView",model);
                        break;
                    case "HowToReadYourBill":
                    case "MeterReadFAQs":
                        break;
                }
            }
            catch (Exception ex)
            {
                await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapQuickLinksCommandAsync));
            }
        }

        /// <summary>
        /// Asks whether the account may create an arrangement. "Y" leads to the create page, "N" to
        /// the ineligible page with a reason message, and any other answer to the generic alert; a
        /// null response does nothing.
        /// </summary>
        public async Task CheckPaymentArrangementEligibilityAndProceedAsync()
        {
            try
            {
                var eligibilityResponse = await installmentService.GetEligibility(AccountNumber, InstallmentPlanType.EnergyStandard_PA1, "M", 6, false);
                if (eligibilityResponse != null)
                {
                    // Eligibility is compared with the enum names, so the response must carry
                    // exactly "Y" or "N".
                    if (eligibilityResponse.Eligibility == Eligibility.Y.ToString())
                    {
                        var statementDetailResponse = await accountService.GetStatementDetailAsync(accountNumber.Trim(), true);
                        var balanceDueResponse = await accountService.GetBalanceDue(accountNumber.Trim());
                        // Navigation requires a statement detail response, although the model
                        // itself carries the page's StatementDetail.
                        if (statementDetailResponse == null)
                        {
                            await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                            return;
                        }

                        ArrangementModel arrangementModelParams = new ArrangementModel()
                        {
                            AccountNumber = AccountNumber,
                            StatementDetails = this.StatementDetail,
                            InstallmentEligibility = eligibilityResponse,
                            BalanceDue = balanceDueResponse,
                        };
                        await navigationService.NavigateToAsync("CreatePaymentArrangementPage", arrangementModelParams);

                    }
                    else if (eligibilityResponse.Eligibility == Eligibility.N.ToString())
                    {
                        var message = eligibilityResponse.Reason;
                        // The response's own Reason is the default, replaced by the text mapped to
                        // ReasonCode when Constants.PaymentArrangementEligiblityCodes has an entry
                        // for it.
                        if (Constants.PaymentArrangementEligiblityCodes.TryGetValue(eligibilityResponse.ReasonCode, out var reason))
                        {
                            message = reason;
                        }

                        await navigationService.NavigateToAsync("PaymentArrangementIneligiblePage", message);
                    }
                    else
                    {
                        await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                await base.ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "");
            }
            catch (Exception ex)
            {
                await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                App.Telemetry.Error(ex, this.GetType(), nameof(CheckPaymentArrangementEligibilityAndProceedAsync));
            }
        }

        public async Task ExecuteTapHelpLinkAsync()
        {
            try
            {
                var helpUrl = SitecoreContent.BillHelpSectionUrl;
                if (!helpUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    helpUrl = "https://" + helpUrl;
                }

                await helper.OpenUrlAsync(helpUrl);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteTapHelpLinkAsync));
            }

        }
    }
}
