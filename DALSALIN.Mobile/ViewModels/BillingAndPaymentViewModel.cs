/*
 * Drives a billing and payment history screen: on appearing it loads the customer name and account
 * list, picks the last viewed or first account, and assigning SelectedAccount starts a reload of
 * that account's address, balance and history. Raw history entries from the account service are
 * mapped into BillingAndPayment rows with a Type label and kept newest first in
 * TotalAccountHistory. DisplayedAccountHistory is the view bound to the list, after any activity
 * filter, date range or re-sort is applied. Tapping a row switches between the list and a detail
 * panel whose sections depend on that Type, and bill rows lead to PDF views. IsActivityInProgress,
 * IsUserRefreshing and IsContractAccountChangedInProgress are shared flags that gate and time
 * these steps.
 */
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DALSALIN.Mobile.Services;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Interfaces;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Navigation, dialogs, IsActivityInProgress, IsUserRefreshing and ShowAlertDialog come from
    /// the base. Every public property here raises change notifications through Set, except
    /// IsContractAccountChangedInProgress and IsMakePaymentEnabled.
    /// </summary>
    public class BillingAndPaymentViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Compared against the lowercased activityType of payment arrangement entries; an entry
        /// matching neither value is left out of the history.
        /// </summary>
        const string ActivePA = "active";
        const string DeactivePA = "deactive";

        #region Private Members
        string accountNumber;
        IAccountService accountService;
        ICustomerService customerService;
        IAppManager appManager;
        ObservableCollection<BillingAndPayment> displayedAccountHistory;
        ObservableCollection<BillingAndPayment> totalAccountHistory;
        ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        string accountName;
        string address;
        string unitNumber;
        double? paymentBalance;
        string balanceTitle;
        bool shouldDisplayCreditText;
        bool isDateFilterVisible;
        /// <summary>
        /// The file name of this icon doubles as the current sort direction: ExecuteSortDate reads
        /// it back to decide which way to sort next, so it starts as descending to match the
        /// newest-first order of the loaded list.
        /// </summary>
        public ImageSource sortDateImageIcon = ImageSource.FromFile("Sort_Descending.png");
        DateTime fromDate;
        DateTime toDate;
        string amountLabel;
        string activityFilterDdlSelectedItem;
        List<string> activityFilterContent = new List<string>();
        /// <summary>
        /// Keeps the last tapped row after the list selection is cleared; the bill link and insert
        /// commands read its Id and BillInfo.
        /// </summary>
        BillingAndPayment saveSelectedBillingAndPaymentItem;
        BillingAndPayment selectedBillingAndPaymentItem;
        /// <summary>
        /// The detail flag and the list flag are always switched as an opposite pair, so only one
        /// of the list and the detail page shows at a time; the list is visible by default.
        /// </summary>
        bool isDetailPageVisible;
        bool isBillingAndPaymentListVisible = true;
        bool isAccountsPickerIconVisible;
        bool isDatePickerErrorVisible;
        bool isPaymentMethodVisible;
        bool isPaymentDueDateVisible;
        bool isDownloadsVisible;
        int listViewHeight;
        bool isBillingAndPaymentDescVisible, isBillingAndPaymentDetailsDescVisible;
        bool isMakePaymentEnabled;
        double isMakePaymentEnabledOpacity;
        private PaymentArrangement paymentArrangements;
        private ObservableCollection<Installment> installments;
        HeaderModel headerModel;
        FooterModel footerModel;
        private DateTime startDate;
        private DateTime endDate;
        #endregion Private Members
        #region Public Properties
        public bool IsContractAccountChangedInProgress { get; set; }
        public ObservableCollection<AccountInfo> Accounts
        {
            get { return accounts; }
            set { Set(ref accounts, value); }
        }
        public string AccountName
        {
            get => accountName;
            set => Set(ref accountName, value);
        }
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
        public AccountInfo selectedAccount;
        public AccountInfo SelectedAccount
        {
            get => selectedAccount;
            set
            {
                // Set returns true only when the value differs, so re-assigning the current
                // account does not reload. The command is built fresh on each access, and Execute
                // returns before the async load finishes.
                if (Set(ref selectedAccount, value))
                   ContractAccountSelectionChanged.Execute(value);
            }
        }
        public double? PaymentBalance
        {
            get => paymentBalance;
            set => Set(ref paymentBalance, value);
        }
        public string BalanceTitle
        {
            get => balanceTitle;
            set => Set(ref balanceTitle, value);
        }
        public bool ShouldDisplayCreditText
        {
            get => shouldDisplayCreditText;
            set => Set(ref shouldDisplayCreditText, value);
        }
        public ObservableCollection<BillingAndPayment> DisplayedAccountHistory
        {
            get
            {
                return displayedAccountHistory;
            }
            set
            {
                Set(ref displayedAccountHistory, value);
                if (displayedAccountHistory != null)
                {
                    // The list is sized to fit every row: with 5 rows the height is five times
                    // AccountHistoryListViewCellHeight, and a null list gives 0.
                    ListViewHeight = displayedAccountHistory.Count * Utilities.Constants.AccountHistoryListViewCellHeight;
                }
                else
                {
                    ListViewHeight = 0;
                }
            }
        }
        public ObservableCollection<BillingAndPayment> TotalAccountHistory
        {
            get
            {
                return totalAccountHistory;
            }
            set
            {
                Set(ref totalAccountHistory, value);
            }
        }
        public ImageSource SortDateImageIcon
        {
            get => sortDateImageIcon;
            set => Set(ref sortDateImageIcon, value);
        }
        public bool IsDateFilterVisible
        {
            get => isDateFilterVisible;
            set => Set(ref isDateFilterVisible, value);
        }
        public DateTime FromDate
        {
            get => fromDate;
            set => Set(ref fromDate, value);

        }
        public DateTime ToDate
        {
            get => toDate;
            set => Set(ref toDate, value);
        }
        public string AmountLabel
        {
            get => amountLabel;
            set => Set(ref amountLabel, value);
        }
        public string ActivityFilterDdlSelectedItem
        {
            get => activityFilterDdlSelectedItem;
            set
            {
                Set(ref activityFilterDdlSelectedItem, value);
                // Runs the filter on every assignment, including the empty string ResetPage
                // writes; that call changes no list, but its finally block sets
                // IsActivityInProgress to false.
                ExecuteActivityFilterSelection(activityFilterDdlSelectedItem);
            }
        }
        public List<string> ActivityFilterContent
        {
            get => activityFilterContent;
            set => Set(ref activityFilterContent, value);
        }
        public BillingAndPayment SaveSelectedBillingAndPaymentItem
        {
            get => saveSelectedBillingAndPaymentItem;
            set => Set(ref saveSelectedBillingAndPaymentItem, value);
        }
        public BillingAndPayment SelectedBillingAndPaymentItem
        {
            get => selectedBillingAndPaymentItem;
            set
            {
                Set(ref selectedBillingAndPaymentItem, value);
                // Only a non-null selection is saved and opens details, so clearing the list
                // selection leaves SaveSelectedBillingAndPaymentItem on the last tapped row.
                if (selectedBillingAndPaymentItem != null)
                {
                    SaveSelectedBillingAndPaymentItem = selectedBillingAndPaymentItem;
                    TapBillingAndHistoryActivityLabel.Execute(selectedBillingAndPaymentItem);
                }
            }
        }
        public bool CanBillingContentVisible
        {
            get
            {
                return isBillingAndPaymentDescVisible;
            }
            set
            {
                Set(ref isBillingAndPaymentDescVisible, value);
            }
        }
        public bool CanPaymentContentVisible
        {
            get
            {
                return isBillingAndPaymentDetailsDescVisible;
            }
            set
            {
                Set(ref isBillingAndPaymentDetailsDescVisible, value);
            }
        }
        public bool IsDetailPageVisible
        {
            get => isDetailPageVisible;
            set => Set(ref isDetailPageVisible, value);
        }
        public bool IsBillingAndPaymentListVisible
        {
            get => isBillingAndPaymentListVisible;
            set => Set(ref isBillingAndPaymentListVisible, value);
        }
        public bool IsAccountsPickerIconVisible
        {
            get => isAccountsPickerIconVisible;
            set => Set(ref isAccountsPickerIconVisible, value);
        }
        public bool IsDatePickerErrorVisible
        {
            get => isDatePickerErrorVisible;
            set => Set(ref isDatePickerErrorVisible, value);
        }
        public bool IsPaymentMethodVisible
        {
            get => isPaymentMethodVisible;
            set => Set(ref isPaymentMethodVisible, value);
        }
        public bool IsPaymentDueDateVisible
        {
            get => isPaymentDueDateVisible;
            set => Set(ref isPaymentDueDateVisible, value);
        }
        public bool IsDownloadsVisible
        {
            get => isDownloadsVisible;
            set => Set(ref isDownloadsVisible, value);
        }
        public int ListViewHeight
        {
            get => listViewHeight;
            set => Set(ref listViewHeight, value);
        }
        public bool IsMakePaymentEnabled
        {
            get
            {
                return isMakePaymentEnabled;
            }
            set
            {
                // Stores the flag and derives the button opacity from it: 1 when enabled, 0.5 when
                // disabled.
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
            get
            {
                return isMakePaymentEnabledOpacity;
            }
            set
            {
                Set(ref isMakePaymentEnabledOpacity, value);
            }
        }
        public ObservableCollection<Installment> Installments
        {
            get { return installments; }
            set { Set(ref installments, value); }
        }
        public HeaderModel HeaderModel
        {
            get
            {
                return headerModel;
            }
            set
            {
                Set(ref headerModel, value);
            }
        }
        public FooterModel FooterModel
        {
            get
            {
                return footerModel;
            }
            set
            {
                Set(ref footerModel, value);
            }
        }
        public PaymentArrangement PaymentArrangement
        {
            get { return paymentArrangements; }
            set { Set(ref paymentArrangements, value); }
        }
        public DateTime StartDate
        {
            get { return startDate; }
            set { Set(ref startDate, value); }
        }
        public DateTime EndDate
        {
            get { return endDate; }
            set { Set(ref endDate, value); }
        }
        #endregion Public Properties

        #region Public Commands
        public RelayCommand GetPaymentAndBillingList { get; set; }
        public RelayCommand<object> SortDate { get; set; }
        public RelayCommand<object> TapActivityFilterIcon { get; set; }
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand TapDateFilterIcon { get; set; }
        public RelayCommand ApplyDateFilter { get; set; }
        public RelayCommand ClearDateFilter { get; set; }
        public RelayCommand<object> TapBillingAndHistoryActivityLabel { get; set; }
        public RelayCommand BackToBillingAndPaymentList { get; set; }
        public RelayCommand TapAccountInfoControlMakePaymentBtn { get; set; }
        public RelayCommand BillLinkCommand { get; set; }
        public RelayCommand BillInsertCommand { get; set; }
        public RelayCommand PDFBillCommand { get; set; }
        #endregion Public Commands

        #region Private Command
        RelayCommand<AccountInfo> ContractAccountSelectionChanged
        {
            get
            {
                // Passes !IsUserRefreshing as useCache, so an account picked during a
                // pull-to-refresh in OnRefreshed reloads from the service instead of from cached
                // data.
                return new RelayCommand<AccountInfo>(async x => await ContractAccountSelectionChangedAsync(x, !IsUserRefreshing));
            }
        }
        #endregion Private Command

        #region Public Methods
        public BillingAndPaymentViewModel(IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountService accountService,
            ICustomerService customerService,
            IAppManager appManager) : base(navigationService, dialogService)
        {
            // Marks the page busy from construction; OnAppearingAsync clears the flag once its
            // first load finishes, and ExecuteTapMakePaymentAsync ignores taps while it is set.
            IsActivityInProgress = true;
            try
            {
                this.customerService = customerService;
                this.appManager = appManager;
                this.accountService = accountService;
                FromDate = DateTime.Now;
                ToDate = DateTime.Now;
                isBillingAndPaymentDescVisible = true; //Making Billing Info Section default value to active
                Installments = new ObservableCollection<Installment>();

                InitializeFilterItems();
                InitializeCommands();
                // Another page can switch the account by sending SelectedAccountChanged with an
                // AccountInfo; routing it through SelectedAccount triggers the same reload as a
                // picker choice.
                MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", account => SelectedAccount = account);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public async override Task OnAppearingAsync()
        {
            try
            {
                await base.OnAppearingAsync();
                await OnLoadInitializerAsync();
            }            
            finally
            {
                // The finally clears the busy flag even when loading throws, so the page does not
                // stay in its busy state.
                IsActivityInProgress = false;
            }
        }

        public override Task OnDisappearingAsync()
        {
            // Clearing the selection makes the account assigned on the next appearance count as a
            // change for Set, so that account is reloaded. The null itself passes through
            // ContractAccountSelectionChangedAsync without loading anything.
            SelectedAccount = null;
            return base.OnDisappearingAsync();
        }

        #endregion Public Methods

        #region Private Methods
        void InitializeFilterItems()
        {
            // These labels must equal the Type values PopulateBillingAndPaymentHistoryAsync
            // assigns, because ExecuteActivityFilterSelection filters by exact string match; All
            // Activity is handled separately and shows the full list.
            ActivityFilterContent.Add("All Activity");
            ActivityFilterContent.Add("Bills");
            ActivityFilterContent.Add("Payments");
            ActivityFilterContent.Add("Budget Payment Plan");
            ActivityFilterContent.Add("Payment Arrangements");
        }

        void InitializeCommands()
        {
            // The manual list reload passes true, so it may be served from cached history.
            GetPaymentAndBillingList = new RelayCommand(async () => await ExecuteGetPaymentAndBillingListAsync(true));
            SortDate = new RelayCommand<object>((x) => ExecuteSortDate(x));
            TapActivityFilterIcon = new RelayCommand<object>((obj) => ExecuteFilterActivityIcon(obj));
            TapDateFilterIcon = new RelayCommand(() => ExecuteTapDateFilterIcon());
            ApplyDateFilter = new RelayCommand(() => ExecuteApplyDateFilter());
            ClearDateFilter = new RelayCommand(() => ExecuteClearDateFilter());
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) => ExecuteTapAccountsDropDownIcon(obj));
            BackToBillingAndPaymentList = new RelayCommand(() => ExecuteBackToBillingAndPaymentList());
            TapBillingAndHistoryActivityLabel = new RelayCommand<object>(obj => ExecuteTapBillingAndHistoryActivityLabel(obj));
            TapAccountInfoControlMakePaymentBtn = new RelayCommand(async () => await ExecuteTapMakePaymentAsync());
            BillLinkCommand = new RelayCommand(async () => await OnBillLinkClickedAsync());
            BillInsertCommand = new RelayCommand(async () => await OnBillInsertClickedAsync());
            PDFBillCommand = new RelayCommand(async () => await OnViewMyBillClickedAsync());
        }

        /// <summary>
        /// Opens the PDF view with only the account number and BillViewType.None, without looking
        /// up a specific statement as the bill link and insert handlers do.
        /// </summary>
        public async Task OnViewMyBillClickedAsync()
        {
            try
            {
                IsActivityInProgress = true;
                BillInfoMapper billInfoObject = new BillInfoMapper();
                billInfoObject.AccountNumber = AccountNumber;
                billInfoObject.BillType = Enums.BillViewType.None;
                await navigationService.NavigateToAsync("PDFView", billInfoObject);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public async Task ExecuteTapMakePaymentAsync()
        {
            try
            {
                // Drops taps while any load is marked in progress, and sets the flag itself so a
                // double tap starts only one authentication.
                if (IsActivityInProgress) 
                { 
                    return; 
                }
                IsActivityInProgress = true;
                // Reads the selectedAccount field, so an account must already be selected when the
                // button is tapped.
                await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAuthenticatePayment(selectedAccount.AccountNumber);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public void ExecuteTapBillingAndHistoryActivityLabel(object obj)
        {
            try
            {
                // The parameter is cast to BillingAndPayment; the Type strings compared below are
                // the ones set in PopulateBillingAndPaymentHistoryAsync.
                BillingAndPayment item = (BillingAndPayment)obj;
                if (string.Equals(item?.Type, "Bills"))
                {
                    IsPaymentMethodVisible = false;
                    IsDownloadsVisible = true;
                    IsPaymentDueDateVisible = true;
                    CanBillingContentVisible = true;
                    CanPaymentContentVisible = false;
                }
                else if (string.Equals(item?.Type, "Payments"))
                {
                    IsPaymentMethodVisible = true;
                    IsDownloadsVisible = false;
                    IsPaymentDueDateVisible = false;
                    // A payment's section shows only for a positive amount: "25" parses to 25 and
                    // shows it, while "0" or "-10" hides it. Amount is the text stored from the
                    // raw entry, so non-numeric text throws here and is only logged.
                    CanPaymentContentVisible = double.Parse(item.Amount) > 0 ? true : false;
                    CanBillingContentVisible = false;
                }

                // Budget plan and payment arrangement rows have no detail view and keep the list
                // showing; bills and payments switch to the detail page.
                if (item.Type == "Budget Payment Plan")
                {
                    IsBillingAndPaymentListVisible = true;
                    IsDetailPageVisible = false;
                }
                else if (item.Type == "Payment Arrangements")
                {
                    IsBillingAndPaymentListVisible = true;
                    IsDetailPageVisible = false;
                }
                else
                {
                    IsBillingAndPaymentListVisible = false;
                    IsDetailPageVisible = true;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteBackToBillingAndPaymentList()
        {
            try
            {
                // Returns to the list and hides both detail sections, so the next tapped row sets
                // its own sections from a blank state.
                IsBillingAndPaymentListVisible = true;
                IsDetailPageVisible = false;
                CanPaymentContentVisible = false;
                CanBillingContentVisible = false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                // The command parameter must be the Picker itself; focusing it opens its list, and
                // any other parameter fails the cast and is only logged.
                Picker picker = (Picker)obj;
                picker.Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteClearDateFilter()
        {
            try
            {
                // Restores the full list and the descending icon together, since
                // TotalAccountHistory is kept newest first and the icon stands for the current
                // order; this also drops any activity filter shown.
                DisplayedAccountHistory = TotalAccountHistory;
                SortDateImageIcon = ImageSource.FromFile("Sort_Descending.png");
                FromDate = DateTime.Now;
                ToDate = DateTime.Now;
                IsDatePickerErrorVisible = false;
                IsDateFilterVisible = false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteApplyDateFilter()
        {
            try
            {
                // The range is inclusive at both ends. FromDate after ToDate shows the error and
                // leaves both the list and the open filter panel as they are. Filtering always
                // starts from TotalAccountHistory, so it replaces any activity filter or sort in
                // the displayed list.
                if (FromDate <= toDate)
                {
                    IsDatePickerErrorVisible = false;
                    var displayedAccountHistory = TotalAccountHistory?.Where(c => c.Date >= FromDate && c.Date <= ToDate);
                    // A null TotalAccountHistory yields null through the ?. operator and clears
                    // the displayed list, whose height then becomes 0.
                    if (displayedAccountHistory == null)
                    {
                        DisplayedAccountHistory = null;
                    }
                    else
                    {
                        DisplayedAccountHistory = new ObservableCollection<BillingAndPayment>(displayedAccountHistory);
                    }
                    IsDateFilterVisible = false;
                }
                else
                {
                    IsDatePickerErrorVisible = true;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteTapDateFilterIcon()
        {
            try
            {
                IsDateFilterVisible = true;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteFilterActivityIcon(object obj)
        {
            try
            {
                Picker picker = (Picker)obj;
                picker.Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public void ExecuteSortDate(object x)
        {
            try
            {
                // Reads the File property of the icon passed as the parameter through reflection;
                // this works for file-based images such as those from ImageSource.FromFile. Other
                // sources lack that property, and the resulting exception is only logged.
                ImageSource imgsrc = (ImageSource)x;
                string propertyname = "File";
                var item = imgsrc.GetType().GetProperty(propertyname).GetValue(imgsrc, null);
                // A descending icon means the list is newest first, so the tap sorts oldest first
                // and swaps the icon; the ascending branch does the reverse. Sorting works on the
                // displayed rows, so an active filter stays applied.
                if (string.Equals(item.ToString(), "Sort_Descending.png"))
                {
                    DisplayedAccountHistory = new ObservableCollection<BillingAndPayment>(DisplayedAccountHistory.OrderBy((c) => c.Date).ToList());
                    SortDateImageIcon = ImageSource.FromFile("Sort_Ascending.png");
                }
                else if (string.Equals(item.ToString(), "Sort_Ascending.png"))
                {
                    DisplayedAccountHistory = new ObservableCollection<BillingAndPayment>(DisplayedAccountHistory.OrderByDescending((c) => c.Date).ToList());
                    SortDateImageIcon = ImageSource.FromFile("Sort_Descending.png");
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public async Task ExecuteGetPaymentAndBillingListAsync(bool useCache = true)
        {
            IsActivityInProgress = true;
            try
            {
                // Without a connection it alerts and returns before touching the history, leaving
                // the current list as it is.
                var network = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? Resx.AppResources.NetworkConnected : Resx.AppResources.NetworkNotConnected;
                if (network == Resx.AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(Resx.AppResources.InternetConnectivity, Resx.AppResources.Alert, Resx.AppResources.OKParameter);
                    return;
                }

                // If AppManager is already refreshing account history, this waits for that task
                // first, so the read below comes after it.
                if (App.Locator.AppManager.RefreshingAccountHistoryTaskAsync != null && !App.Locator.AppManager.RefreshingAccountHistoryTaskAsync.IsCompleted)
                {
                    await App.Locator.AppManager.RefreshingAccountHistoryTaskAsync;
                }

                // useCache chooses between cached and fresh data; SelectedAccount must be set for
                // its account number.
                var accountshistory = await accountService.GetAccountHistoryDetailsForContactAccount(SelectedAccount.AccountNumber, App.Locator.CredentialsService.AuthToken, useCache);

                await PopulateBillingAndPaymentHistoryAsync(accountshistory);
            }
            catch (HttpRequestExceptionEx ex)
            {
                // Shows the service's own error message when the exception carries one, otherwise
                // a generic message.
                var errormsg = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await ShowAlertDialog(errormsg, Resx.AppResources.Error);
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        private async Task PopulateBillingAndPaymentHistoryAsync(GetContractAccountHistoryResponse accountshistory)
        {
            // Runs the mapping on a thread-pool thread and awaits it, so the properties below are
            // assigned from that thread.
            await Task.Run(() => 
            {
                if (accountshistory != null)
                {
                    if (accountshistory.orchestartionResponse?.Count > 0)
                    {
                        // Rows are appended to the existing TotalAccountHistory; a new collection
                        // is created only when it is null and there is at least one entry.
                        // ResetPage nulls it before an account change, so rows from another
                        // account are not mixed in.
                        TotalAccountHistory = TotalAccountHistory ?? new ObservableCollection<BillingAndPayment>();
                    }   
                }

                // Each raw type maps to one display Type: Bill due to Bills, Payment to Payments,
                // BudgetBill to Budget Payment Plan, and PaymentArrangement to Payment
                // Arrangements. Entries of any other type are left out.
                var bills = accountshistory.orchestartionResponse.Where(x => x.type == "Bill due");
                var paymnets = accountshistory.orchestartionResponse.Where(x => x.type == "Payment");
                var bpps = accountshistory.orchestartionResponse.Where(x => x.type == "BudgetBill");

                var paymentArrangements = accountshistory.orchestartionResponse.Where(x => x.type == "PaymentArrangement");

                foreach (var items in bills)
                {
                    string date = string.Empty;
                    // A parseable due date is shortened to the M/d/yy pattern: month and day
                    // without leading zeros and a two-digit year. Otherwise the label reads Bill
                    // due with no date, and PaymentDueDate is empty.
                    if (DateTime.TryParse(items.dueDate, out DateTime dateResult))
                    {
                        date = dateResult.ToString("M/d/yy");
                    }
                    // Bills keep the entry id, which the bill link and insert handlers match
                    // against a statement's StatementToken; payment rows get no Id.
                    TotalAccountHistory.Add(new BillingAndPayment
                    {
                        Amount = items.amount.ToString(),
                        Date = Convert.ToDateTime(items.activityDate),
                        Activity = $"Bill due {date}",
                        Id = items.id,
                        Type = "Bills",
                        PaymentDueDate = date
                    });
                }

                foreach (var items in paymnets)
                {
                    TotalAccountHistory.Add(new BillingAndPayment
                    {
                        Amount = items.amount.ToString(),
                        Date = Convert.ToDateTime(items.activityDate),
                        Activity = "Payment posted",
                        ActivityType = items.activityType,
                        Type = "Payments"
                    });
                }

                foreach (var item in bpps)
                {
                    // Only the activity text differs: unenroll in any letter case reads
                    // Unenrolled, and every other activity type reads Enrolled. NoAmount marks
                    // rows that carry no money value.
                    if (item.activityType.ToLower() == "unenroll")
                    {
                        TotalAccountHistory.Add(new BillingAndPayment
                        {
                            Amount = "NoAmount",
                            Date = Convert.ToDateTime(item.activityDate),
                            Activity = "Unenrolled: Budget Billing",
                            ActivityType = item.activityType,
                            Type = "Budget Payment Plan"
                        });
                    }
                    else
                    {
                        TotalAccountHistory.Add(new BillingAndPayment
                        {
                            Amount = "NoAmount",
                            Date = Convert.ToDateTime(item.activityDate),
                            Activity = "Enrolled: Budget Billing",
                            ActivityType = item.activityType,
                            Type = "Budget Payment Plan"
                        });
                    }
                }

                foreach(var item in paymentArrangements)
                {
                    if (item.activityType.ToLower() == ActivePA)
                    {
                        TotalAccountHistory.Add(new BillingAndPayment
                        {
                            Amount = "NoAmount",
                            Date = Convert.ToDateTime(item.activityDate),
                            ActivityType = item.activityType,
                            Id = item.id,
                            Activity = "Payment Arrangement Enrollment",
                            Type = "Payment Arrangements"
                        });
                    }
                    else if (item.activityType.ToLower() == DeactivePA)
                    {
                        TotalAccountHistory.Add(new BillingAndPayment
                        {
                            Amount = "NoAmount",
                            Date = Convert.ToDateTime(item.activityDate),
                            ActivityType = item.activityType,
                            Id = item.id,
                            Activity = "Payment Arrangement Unenrollment",
                            Type = "Payment Arrangements"
                        });
                    }
                }

                if (TotalAccountHistory?.Count > 0)
                {
                    // Re-sorts newest first into a new collection and shows that same instance as
                    // the displayed list, which is the order the descending sort icon stands for.
                    TotalAccountHistory = new ObservableCollection<BillingAndPayment>(TotalAccountHistory.OrderByDescending(a => a.Date).ToList());
                    DisplayedAccountHistory = DisplayedAccountHistory ?? new ObservableCollection<BillingAndPayment>();
                    DisplayedAccountHistory = TotalAccountHistory;
                }

                // A negative PayAmount marks a credit, so the credit text is shown; the title text
                // itself comes from the helper.
                BalanceTitle = App.Locator.Helper.GetBalanceTitleString(selectedAccount.PayAmount);
                ShouldDisplayCreditText = selectedAccount.PayAmount < 0;
            });
        }

        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                // The empty type selects the full reset, clearing the account list and customer
                // name before they are reloaded.
                ResetPage(string.Empty);

                try
                {
                    // The name is fetched once and stored in Settings, and later loads reuse it. A
                    // failure here is swallowed so the account list still loads.
                    if (string.IsNullOrEmpty(Settings.UserFullName))
                    {
                        var customerNameTask = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                        AccountName = customerNameTask?.FullName;
                        Settings.UserFullName = AccountName;
                    }
                    else
                    {
                        AccountName = Settings.UserFullName;
                    }
                }
                catch (Exception)
                {

                }
                
                var accountresponse = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);

                if (accountresponse?.Accounts?.Count > 0)
                {
                    // The picker icon shows only when there is more than one account to choose
                    // from.
                    if (accountresponse.Accounts.Count > 1)
                        IsAccountsPickerIconVisible = true;
                    else
                        IsAccountsPickerIconVisible = false;

                    Accounts.Clear();
                    foreach (var account in accountresponse.Accounts)
                    {
                        Accounts.Add(account);
                    }

                    var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                    bool accountExists = false;

                    // The stored account counts only if an account with the same trimmed number is
                    // still in the list; otherwise the first account is used and saved as the new
                    // last viewed one. When it matches, the stored object itself, not the list
                    // entry, becomes SelectedAccount.
                    if (lastViewedAccount != null && accounts.Where(ul => ul.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                        accountExists = true;

                    if (lastViewedAccount == null || !accountExists)
                    {
                        lastViewedAccount = Accounts.FirstOrDefault();
                        appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                    }
                    // This assignment triggers ContractAccountSelectionChangedAsync when it is a
                    // change for Set. AccountsChanged then tells subscribers the account list was
                    // replaced.
                    SelectedAccount = lastViewedAccount;
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    MessagingCenter.Send(this, "AccountsChanged");
                }
            }
            catch (HttpRequestExceptionEx)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
            }
        }

        public void ResetPage(string type)
        {
            try
            {
                // AccountsSelectionChange keeps the customer name, account list and picker icon,
                // since only the account changed, and leaves Address and UnitNumber for the caller
                // to overwrite. Any other value, including an empty string, clears those too. A
                // null type makes Trim throw, which is only logged.
                if (string.Equals(type.Trim(), "AccountsSelectionChange"))
                {
                    AccountNumber = string.Empty;
                    // double.MinValue is the placeholder balance until GetBalanceAsync receives a
                    // value.
                    PaymentBalance = double.MinValue;
                    BalanceTitle = string.Empty;
                    DisplayedAccountHistory = null;
                    TotalAccountHistory = null;
                    FromDate = DateTime.Now;
                    ToDate = DateTime.Now;
                    ActivityFilterDdlSelectedItem = string.Empty;
                    SaveSelectedBillingAndPaymentItem = null;
                    IsBillingAndPaymentListVisible = true;
                    IsDetailPageVisible = false;
                    IsDatePickerErrorVisible = false;
                }
                else
                {
                    AccountName = string.Empty;
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    UnitNumber = string.Empty;
                    Accounts.Clear();
                    PaymentBalance = double.MinValue;
                    BalanceTitle = string.Empty;
                    DisplayedAccountHistory = null;
                    TotalAccountHistory = null;
                    FromDate = DateTime.Now;
                    ToDate = DateTime.Now;
                    ActivityFilterDdlSelectedItem = string.Empty;
                    IsAccountsPickerIconVisible = false;
                    SaveSelectedBillingAndPaymentItem = null;
                    IsBillingAndPaymentListVisible = true;
                    IsDetailPageVisible = false;
                    IsDatePickerErrorVisible = false;
                }    
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());                
            }
        }

        public async Task ContractAccountSelectionChangedAsync(AccountInfo accountInfo, bool useCache = true)
        {
            // A change that arrives while one is loading is dropped, not queued, so the page keeps
            // the first account's data until the flag clears in finally.
            if (IsContractAccountChangedInProgress) 
            {
                return;
            }
            IsActivityInProgress = true;
            IsContractAccountChangedInProgress = true;

            try
            {
                // A null account, such as the one OnDisappearingAsync sets, only toggles the
                // flags.
                if (accountInfo != null)
                {
                    ResetPage("AccountsSelectionChange");
                    appManager.SaveLastViewedAccountToLocalDB(accountInfo);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = accountInfo.AccountNumber.Trim();
                    // The address comes from unFormattedAddress. A second line X becomes "Unit X",
                    // and an empty or missing second line gives an empty unit.
                    Address = accountInfo.unFormattedAddress?.line_1?.Trim();
                    if (string.IsNullOrEmpty(accountInfo.unFormattedAddress?.line_2))
                    {
                        UnitNumber = "";
                    }
                    else
                    {
                        UnitNumber = $"Unit {accountInfo.unFormattedAddress?.line_2}";
                    }

                    // The balance loads first, then the history. GetBalanceAsync clears
                    // IsActivityInProgress in its finally block, and
                    // ExecuteGetPaymentAndBillingListAsync sets it again.
                    await GetBalanceAsync(AccountNumber.Trim(), useCache);
                    await ExecuteGetPaymentAndBillingListAsync(useCache);
                }
            }
            catch (HttpRequestExceptionEx)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
            }
            finally
            {
                IsContractAccountChangedInProgress = false;
                IsActivityInProgress = false;
            }
        }

		public async Task GetBalanceAsync(string accountNumber, bool useCache = true)
        {
            try
            {
                // Resets the balance and disables payment first, so stale values from the previous
                // account do not show while the requests run.
                PaymentBalance = double.MinValue;
                IsMakePaymentEnabled = false;

                // Both requests start here before any await, so they run concurrently; each
                // Task.Run wrapper unwraps to the same result.
                Task<Services.DTO.Response.BalanceDueResponse> gettingBalanceTask = accountService.GetBalanceDue(accountNumber);
                Task<AccountInfo> accountDetailsTask = accountService.GetAccountDetailsAsync(accountNumber, App.Locator.CredentialsService.AuthToken, useCache);

                // ConfigureAwait(false) lets the rest of this method, including the property
                // assignments, continue on a thread-pool thread.
                await Task.WhenAll(new List<Task>
                {
                    Task.Run(() => gettingBalanceTask),
                    Task.Run(() => accountDetailsTask)
                }).ConfigureAwait(false);

                // Both tasks have completed at this point, so Result returns without blocking.
                var balance = gettingBalanceTask.Result;
                var accountDetails = accountDetailsTask.Result;

                if (balance != null)
                {
                    PaymentBalance = balance.amountDue;
                }

                // Payment stays disabled unless account details arrive and show no bankruptcy
                // indicator.
                if (accountDetails != null)
                {
                    if (accountDetails.BankruptcyIndicator)
                    {
                        IsMakePaymentEnabled = false;
                    }
                    else
                    {
                        IsMakePaymentEnabled = true;
                    }
                }                
            }
            catch (HttpRequestExceptionEx ex)
            {
                var errormsg = ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                await ShowAlertDialog(errormsg, "Error");
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", Resx.AppResources.Error);
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public void ExecuteActivityFilterSelection(string selectedFilterItem)
        {
            IsActivityInProgress = true;
            try
            {
                // A null or empty item, as ResetPage writes, leaves the list unchanged.
                if (!string.IsNullOrEmpty(selectedFilterItem))
                {
                    if (string.Equals(selectedFilterItem, "All Activity"))
                    {
                        DisplayedAccountHistory = TotalAccountHistory;
                    }
                    else
                    {
                        // Filters the full history, not the current view, by exact Type match; a
                        // null TotalAccountHistory throws here and is only logged.
                        DisplayedAccountHistory = new ObservableCollection<BillingAndPayment>(TotalAccountHistory.Where(c => c.Type == selectedFilterItem).ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        public bool BackButtonPressed()
        {
            // Returns true when the back press was used to close the open date filter, and false
            // to let normal back navigation go ahead.
            if (IsDateFilterVisible)
            {
                IsDateFilterVisible = false;
                return true;
            }
            else if (!IsDateFilterVisible)
            {
                return false;
            }
            else
            {
                return false;
            }
        }

        public async override Task OnRefreshed()
        {
            // IsUserRefreshing stays true for the whole reload, so the account selection it
            // triggers also bypasses the cache; the load itself is called with useCache false.
            IsUserRefreshing = true;
            try
            {
                await OnLoadInitializerAsync(false);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
                ShowAlertDialog("We had a problem fetching the data. Please try again.", "");
            }
            IsUserRefreshing = false;
        }

        #endregion Private Methods

        public async Task OnBillLinkClickedAsync()
        {
            try
            {
                BillInfoMapper billInfoObject = new BillInfoMapper();
                billInfoObject.AccountNumber = AccountNumber;
                billInfoObject.BillType = Enums.BillViewType.HistoryBillView;
                // Looks up the statement whose StatementToken equals the saved row's Id among up
                // to MaxRecordsForBillingAndPaymentHistory records, cached when available. When
                // none matches, it still opens the PDF view after the alert, with BillInfo unset.
                var billHistory = await accountService.GetBillingHistoryAsync(AccountNumber, GlobalSetting.MaxRecordsForBillingAndPaymentHistory, App.Locator.CredentialsService.AuthToken, true);
                var bill = billHistory?.Where(x => x.StatementToken == SaveSelectedBillingAndPaymentItem.Id)?.FirstOrDefault();
                if (bill != null)
                {
                    billInfoObject.BillInfo = bill;
                }
                else
                {
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                }

                await NavigateToPDFViewScreenAsync(billInfoObject);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public async Task OnBillInsertClickedAsync()
        {
            try
            {
                BillInfoMapper billInfoObject = new BillInfoMapper();
                billInfoObject.AccountNumber = AccountNumber;
                billInfoObject.BillType = Enums.BillViewType.HistoryBillInsertView;
                // Starts from the saved row's BillInfo and replaces it with the matching statement
                // when one is found; unlike the bill link handler, this fallback BillInfo is kept
                // when nothing matches.
                billInfoObject.BillInfo = SaveSelectedBillingAndPaymentItem.BillInfo;
                var billHistory = await accountService.GetBillingHistoryAsync(AccountNumber, GlobalSetting.MaxRecordsForBillingAndPaymentHistory, App.Locator.CredentialsService.AuthToken, true);
                var bill = billHistory?.Where(x => x.StatementToken == SaveSelectedBillingAndPaymentItem.Id)?.FirstOrDefault();
                if (bill != null)
                {
                    billInfoObject.BillInfo = bill;
                }
                else
                {
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                }

                await NavigateToPDFViewScreenAsync(billInfoObject);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }
        }

        public async Task NavigateToPDFViewScreenAsync(BillInfoMapper billInfoObject)
        {
            // Shared by both bill handlers; the PDF view receives the mapper as its navigation
            // parameter.
            await navigationService.NavigateToAsync("PDFView", billInfoObject);
        }
    }
}
