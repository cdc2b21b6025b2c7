/*
 * Drives a page where a customer picks one of their accounts, a weekly, bi-weekly or monthly
 * frequency and a number of installments, then reviews, edits and submits the resulting
 * installments as a payment arrangement. OnAppearingAsync loads the customer name and accounts,
 * restores the last viewed account and builds the three frequency selections; turning a frequency
 * on fills the installment-count choices, and assigning SelectedInstallmentNumberIndex fetches
 * eligibility from the installment service. That result becomes two lists:
 * LastUnmodifiedPaymentInstallments, a snapshot holding each installment's selectable dates, and
 * PaymentInstallments, the copy the user edits. Amount edits go through the payment arrangement
 * calculator and date edits rebuild the date ranges, both falling back to the snapshot on failure.
 * OnCreatePaymentAsync sends the edited rows, and an installment count is the picker index plus 2
 * wherever one is sent.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Extensions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Set (MvvmLight) returns true only when the stored value really changes; the toggle and
    /// account setters rely on that so their side effects run once per change, and several setters
    /// raise notifications for dependent read-only properties such as ListViewHeight and
    /// ShowMoreButtonText.
    /// </summary>
    public class CreatePaymentArrangementViewModel : ExtendedViewModelBase
    {
        #region Constants

        // Frequency
        private const string WeeklyFrequency = "W";
        /// <summary>
        /// These codes, with WeeklyFrequency above, are the frequency argument passed to
        /// GetEligibility and CreatePaymentArrangement; the fetch falls back to the monthly code
        /// when no toggle is on.
        /// </summary>
        private const string BiWeeklyFrequency = "B";
        private const string MonthlyFrequency = "M";

        /// <summary>
        /// Serves two roles: the collapsed number of installment rows, and the initial picker
        /// index, which maps to 6 installments (4 + 2).
        /// </summary>
        private const int DefaultInstallmentDisplayCount = 4;

        /// <summary>
        /// ShowMoreButtonText picks the first label only while MaxDisplayedPayments equals
        /// DefaultInstallmentDisplayCount, and the second otherwise.
        /// </summary>
        private const string ShowMoreText = "SHOW MORE ▼";
        private const string ShowLessText = "SHOW LESS ▲";

        /// <summary>
        /// Caps that replace the selections' own maximums when IsNonComsumptionAccount is true for
        /// the selected account; the monthly cap also becomes the monthly default, so the monthly
        /// picker starts on its last choice (index 1, i.e. 3 installments).
        /// </summary>
        private const int NonConsumptionWeeklyMaxInstallments = 12;
        private const int NonConsumptionBiWeeklyMaxInstallments = 6;
        private const int NonConsumptionMonthlyMaxInstallments = 3;
        #endregion Constants

        #region Properties

        /// <summary>
        /// InitializePaymentInstallments replaces and fills this calculator's Installments list,
        /// and RecalculateDueAmountAsync asks it to redistribute amounts through
        /// ReCalculateDueAmount.
        /// </summary>
        public IPaymentArrangementCalculator paymentArrangementCalculator;
        /// <summary>
        /// Reentrancy guard for ContractAccountSelectionChanged: while it is true further calls
        /// return at once, and the method's finally block clears it.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; } = false;
        /// <summary>
        /// Cleared and refilled in place by the load, so a bound picker keeps the same collection
        /// instance.
        /// </summary>
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();

        private string accountNumber;
        public string AccountName { get { return accountName; } set { this.Set(ref this.accountName, value); } }
        public string AccountNumber { get { return accountNumber; } set { this.Set(ref this.accountNumber, value); } }
        public string Address { get { return address; } set { this.Set(ref this.address, value); } }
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
                    this.Set(ref this.paymentBalance, string.Format("{0}${1}", (Convert.ToDouble(value) < 0) ? "-" : "", Math.Abs(Convert.ToDouble(value)).ToString()));
                }
                else
                {
                    this.Set(ref this.paymentBalance, "$" + value);
                }
            }
        }
        public bool IsMakePaymentBalanceControlContentVisible { get { return isMakePaymentBalanceControlContentVisible; } set { this.Set(ref this.isMakePaymentBalanceControlContentVisible, value); } }
        public bool IsAccountsPickerIconVisible { get { return isAccountsPickerIconVisible; } set { this.Set(ref this.isAccountsPickerIconVisible, value); } }
        public ObservableCollection<AccountInfo> Accounts { get { return accounts; } set { this.Set(ref this.accounts, value); } }
        /// <summary>
        /// ContractAccountSelectionChanged runs only when Set reports a change, so assigning the
        /// current account again does nothing; OnDisappearingAsync nulls the backing field
        /// directly, which makes the next load's assignment a change.
        /// </summary>
        public AccountInfo SelectedAccount { 
            get { return selectedAccount; }
            set {
                if(this.Set(ref this.selectedAccount, value))
                { ContractAccountSelectionChanged(value); }
                
            } }
        /// <summary>
        /// Set by FetchAndCalculatePaymentArrangementAsync; ReCalculateAndAddDateRanges reads its
        /// installment count and last due date when it builds the final row.
        /// </summary>
        public InstallmentEligibility InstallmentEligibility { get { return installmentEligibility; } set { this.Set(ref this.installmentEligibility, value); } }
        public DateTime LastInstallmentDueDate { get { return lastInstallmentDueDate; } set { this.Set(ref this.lastInstallmentDueDate, value); } }
        /// <summary>
        /// Becomes true when any frequency toggle turns on; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool IsSubmitEnabled { get { return isSubmitEnabled; } set { this.Set(ref this.isSubmitEnabled, value); } }
        private bool isSubmitEnabled;

        /// <summary>
        /// Not assigned in this class, so it has to be set from outside before OnAppearingAsync and
        /// OnDisappearingAsync call into it.
        /// </summary>
        public IPAAccountBalanceViewModel PAAccountBalanceViewModel { get; set; }
        /// <summary>
        /// The three toggles act as a radio group: turning one on switches the other two off,
        /// rebuilds NumberOfInstallments as 2 through the selection's maximum, and moves the picker
        /// index to the selection's default minus 2; turning one off when that leaves all three off
        /// turns another one back on.
        /// </summary>
        public bool IsWeeklyToggled
        {
            get
            {
                return isWeeklyToggled;
            }
            set
            {

                if (this.Set(ref this.isWeeklyToggled, value))
                {
                    // The backing field is already true before the other toggles are switched off,
                    // so their all-off fallback does not fire during this switch.
                    if (this.isWeeklyToggled)
                    {
                        IsBiWeeklyToggled = false;
                        IsMonthlyToggled = false;

                        // Writes the backing fields and raises the notifications by hand, as for
                        // the index and row count below.
                        numberOfInstallmentsLabel = WeeklySelection.NumberOfPaymentText;
                        this.numberOfInstallments = new List<int>();
                        // Choices start at 2, so entry i holds i + 2 installments; with the
                        // fallback maximum of 72 the list runs 2..72, 71 entries.
                        for (int i = 2; i < WeeklySelection.MaximumInstallmentCount + 1; i++)
                        { numberOfInstallments.Add(i); }

                        this.RaisePropertyChanged(() => this.NumberOfInstallmentsLabel);
                        this.RaisePropertyChanged(() => NumberOfInstallments);

                        // Writing the field, not the property, skips the
                        // SelectedInstallmentNumberIndex setter, so this does not start a fetch
                        // itself. With a default of 6 the index is 4, the entry holding 6.
                        selectedInstallmentNumberIndex = WeeklySelection.DefaultIntallmentCount - 2;
                        this.RaisePropertyChanged(() => this.SelectedInstallmentNumberIndex);

                        // Collapses the list back to DefaultInstallmentDisplayCount rows for the
                        // new frequency.
                        this.maxDisplayedPayments = DefaultInstallmentDisplayCount;
                        this.RaisePropertyChanged(() => this.MaxDisplayedPayments);
                        this.IsSubmitEnabled = true;
                    }
                    else
                    {
                        // All three are off only when weekly was the last one on; monthly is then
                        // turned on as the fallback.
                        if (!IsWeeklyToggled && !IsBiWeeklyToggled && !IsMonthlyToggled)
                        {
                            IsMonthlyToggled = true;
                        }
                    }
                }
            }
        }


        public bool IsBiWeeklyToggled
        {
            get
            {
                return isBiWeeklyToggled;
            }
            set
            {
                if (this.Set(ref this.isBiWeeklyToggled, value))
                {
                    if (this.isBiWeeklyToggled)
                    {
                        IsWeeklyToggled = false;
                        IsMonthlyToggled = false;
                        IsSubmitEnabled = true;

                        // Same rebuild as the weekly toggle; with the fallback maximum of 36 the
                        // choices are 2..36.
                        numberOfInstallmentsLabel = BiWeeklySelection.NumberOfPaymentText;
                        this.numberOfInstallments = new List<int>();
                        for (int i = 2; i < BiWeeklySelection.MaximumInstallmentCount + 1; i++)
                        { numberOfInstallments.Add(i); }
                        this.RaisePropertyChanged(() => this.NumberOfInstallmentsLabel);
                        this.RaisePropertyChanged(() => NumberOfInstallments);
                        // With the fallback default of 6 and the non-consumption cap of 6, this
                        // index (4) is the last entry of a five-entry list.
                        selectedInstallmentNumberIndex = BiWeeklySelection.DefaultIntallmentCount - 2;
                        this.RaisePropertyChanged(() => this.SelectedInstallmentNumberIndex);

                        this.maxDisplayedPayments = DefaultInstallmentDisplayCount;
                        this.RaisePropertyChanged(() => this.MaxDisplayedPayments);
                    }
                    else
                    {
                        // Turning bi-weekly off with nothing else on falls back to weekly.
                        if (!IsWeeklyToggled && !IsBiWeeklyToggled && !IsMonthlyToggled)
                        {
                            IsWeeklyToggled = true;
                        }
                    }
                }
            }
        }

        public bool IsMonthlyToggled
        {
            get
            {
                return isMonthlyToggled;
            }
            set
            {
                if (this.Set(ref this.isMonthlyToggled, value))
                {
                    if (this.isMonthlyToggled)
                    {
                        IsBiWeeklyToggled = false;
                        IsWeeklyToggled = false;
                        IsSubmitEnabled = true;
                        // With the fallback maximum of 18 the choices are 2..18; for a
                        // non-consumption account maximum and default are both 3, giving choices 2
                        // and 3 and index 1.
                        numberOfInstallmentsLabel = MonthlySelection.NumberOfPaymentText;
                        this.numberOfInstallments = new List<int>();
                        for (int i = 2; i < MonthlySelection.MaximumInstallmentCount + 1; i++)
                        { numberOfInstallments.Add(i); }

                        this.RaisePropertyChanged(() => this.NumberOfInstallmentsLabel);
                        this.RaisePropertyChanged(() => NumberOfInstallments);
                        selectedInstallmentNumberIndex = MonthlySelection.DefaultIntallmentCount - 2;
                        this.RaisePropertyChanged(() => this.SelectedInstallmentNumberIndex);

                        this.maxDisplayedPayments = DefaultInstallmentDisplayCount;
                        this.RaisePropertyChanged(() => this.MaxDisplayedPayments);
                    }
                    else
                    {
                        // Turning monthly off with nothing else on falls back to weekly.
                        if (!IsWeeklyToggled && !IsBiWeeklyToggled && !IsMonthlyToggled)
                        {
                            IsWeeklyToggled = true;
                        }
                    }
                }
            }
        }

        public bool IsEdit { get { return isEdit; } set { this.Set(ref this.isEdit, value); } }

        public string NumberOfInstallmentsLabel { get { return numberOfInstallmentsLabel; } set { this.Set(ref this.numberOfInstallmentsLabel, value); } }

        /// <summary>
        /// Setting through the property also re-notifies MaxDisplayedPayments; the toggle setters
        /// replace the list through its field instead.
        /// </summary>
        public List<int> NumberOfInstallments { get { return numberOfInstallments; }
            set { Set(ref this.numberOfInstallments, value);
                this.RaisePropertyChanged(() => this.MaxDisplayedPayments);
            } }

        /// <summary>
        /// The picker index, where the installment count sent to the service is this value plus 2.
        /// Every assignment starts FetchAndCalculatePaymentArrangementAsync without awaiting it,
        /// even when Set reports no change, and the fetch itself returns early for -1.
        /// </summary>
        public int SelectedInstallmentNumberIndex
        {
            get
            {
                return selectedInstallmentNumberIndex;
            }
            set
            {
                // When the stored index is -1 it is replaced with DefaultInstallmentDisplayCount
                // before Set compares, so assigning 4 at that point is seen as no change and
                // raises no notification.
                if(selectedInstallmentNumberIndex == -1)
                {
                    selectedInstallmentNumberIndex = DefaultInstallmentDisplayCount;
                }
                this.Set(ref this.selectedInstallmentNumberIndex, value);
#pragma warning disable 4014
                FetchAndCalculatePaymentArrangementAsync().ConfigureAwait(false);
#pragma warning restore 4014
             }
        }

        /// <summary>
        /// Each change re-notifies the button text, ListViewHeight and the button's visibility, so
        /// the list resizes with it.
        /// </summary>
        public int MaxDisplayedPayments { get {return maxDisplayedPayments; } set { Set(ref this.maxDisplayedPayments, value);
                this.RaisePropertyChanged(() => this.ShowMoreButtonText);
                this.RaisePropertyChanged(() => this.ListViewHeight);
                this.RaisePropertyChanged(() => this.IsShowMoreButtonVisible);
            } }

        /// <summary>
        /// Compares against exactly DefaultInstallmentDisplayCount, so a list of 3 rows, whose
        /// MaxDisplayedPayments is 3, shows ShowLessText.
        /// </summary>
        public string ShowMoreButtonText { get { if (maxDisplayedPayments == DefaultInstallmentDisplayCount) { return ShowMoreText; } else { return ShowLessText; } } }

        /// <summary>
        /// Follows the picker, not the list: an index above 2 means more than 4 installments (index
        /// 3 is 5), more than the collapsed view holds.
        /// </summary>
        public bool IsShowMoreButtonVisible { get { return selectedInstallmentNumberIndex > 2; } }

        #endregion Properties

        #region TapCommands

        /// <summary>
        /// Created in the constructor; the async handlers behind them run in async lambdas and
        /// catch their own exceptions.
        /// </summary>
        public ICommand TapAgreeAndSubmitBtn { get; set; }
        public ICommand LearnMoreLink { get; set; }
        public ICommand TapShowMore { get; set; }

        /// <summary>
        /// Heading, description, maximum, default count and IsSelected flag for each toggle; built
        /// in OnLoadInitializerAsync and nulled in OnDisappearingAsync, so the toggle setters need
        /// a load to have run first.
        /// </summary>
        public PaymentArrangementSelection WeeklySelection { get; set; }
        public PaymentArrangementSelection BiWeeklySelection { get; set; }
        public PaymentArrangementSelection MonthlySelection { get; set; }

        #endregion TapCommands

        #region Fields
        private readonly IAccountService accountService;
        private readonly ICustomerService customerService;
        private readonly IAppManager appManager;
        private readonly IInstallmentService installmentService;
        private readonly IHelper helper;       

        /// <summary>
        /// Backing fields that the toggle setters write directly; the index starts at 4, i.e. 6
        /// installments, and the row limit at 4.
        /// </summary>
        private string numberOfInstallmentsLabel = string.Empty;
        private List<int> numberOfInstallments = new List<int>();
        private int selectedInstallmentNumberIndex = DefaultInstallmentDisplayCount;
        private int maxDisplayedPayments = DefaultInstallmentDisplayCount;


        private string accountName;
        private string address;
        private string paymentBalance;
        private bool isAccountsPickerIconVisible;
        /// <summary>
        /// Public backing field of SelectedAccount; a write here bypasses
        /// ContractAccountSelectionChanged, and OnDisappearingAsync writes null here directly.
        /// </summary>
        public AccountInfo selectedAccount;
        private bool isMakePaymentBalanceControlContentVisible;
        private InstallmentEligibility installmentEligibility;
        private DateTime lastInstallmentDueDate;
        private bool isWeeklyToggled;
        private bool isBiWeeklyToggled;
        private bool isMonthlyToggled;
        private bool isEdit;

        /// <summary>
        /// Visibility flags for the list's heading, footer and body, starting true.
        /// </summary>
        private bool isListViewHeadingVisible = true;
        private bool isListViewFooterVisible = true;
        private bool isListViewVisible = true;

        /// <summary>
        /// The editable rows bound to the list; rebuilt as copies of the snapshot below.
        /// </summary>
        private ObservableCollection<PaymentArrangementDetails> paymentInstallments;
        /// <summary>
        /// Snapshot built by CalculateAndAddDateRanges or ReCalculateAndAddDateRanges; it holds the
        /// date options, is the source copied into the editable rows, and is what they are restored
        /// from after a failed recalculation.
        /// </summary>
        private ObservableCollection<PaymentArrangementDetails> lastUnmodifiedPaymentInstallments;
        private DateTime billDueDate;
        private double totalAmountDue;
        /// <summary>
        /// Total of the last eligibility result's amounts; OnCreatePaymentAsync will not submit
        /// while it is 0. BillDueDate and TotalAmountDue are not read or set elsewhere in this
        /// class.
        /// </summary>
        private double sumOfInstallmentAmount;
        #endregion Fields

        #region constructor

        /// <summary>
        /// Keeps the injected services and wires the three commands; nothing is loaded here,
        /// OnAppearingAsync does that.
        /// </summary>
        public CreatePaymentArrangementViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, 
            IAccountService accountService, ICustomerService customerService, IPaymentArrangementCalculator paymentArrangementCalculator,
            IInstallmentService installmentService, IAppManager appManager, IHelper helper)
             : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.paymentArrangementCalculator = paymentArrangementCalculator;
            this.installmentService = installmentService;
            this.helper = helper;
            
            TapAgreeAndSubmitBtn = new RelayCommand(async () => { await OnCreatePaymentAsync(); });
            LearnMoreLink = new RelayCommand(async () => { await OnLearnMoreClickAsync(); });

            TapShowMore = new RelayCommand(OnShowMoreTap);

            IsEdit = false; 
        }

        /// <summary>
        /// Opens the learn-more page through the helper; a failure is logged to telemetry and not
        /// shown to the user.
        /// </summary>
        private async Task OnLearnMoreClickAsync()
        {
            try
            {

                await helper.OpenUrlAsync("https://www.energy.example/account");

            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnLearnMoreClickAsync");
            }
        }

        /// <summary>
        /// Toggles between collapsed and full. At 4 rows or fewer it expands to the full count;
        /// otherwise it collapses to 4, or the count if smaller. With 10 installments: 4 becomes
        /// 10, then 10 becomes 4; with 3 rows the value is 3 and stays 3. With no list the field is
        /// set to 0 without a notification.
        /// </summary>
        private void OnShowMoreTap()
        {
            if (paymentInstallments != null)
            {
                if (MaxDisplayedPayments <= DefaultInstallmentDisplayCount)
                {
                    MaxDisplayedPayments = PaymentInstallments.Count;
                }
                else
                {
                    MaxDisplayedPayments = PaymentInstallments.Count > DefaultInstallmentDisplayCount ? DefaultInstallmentDisplayCount : PaymentInstallments.Count;
                }
            }
            else
                maxDisplayedPayments = 0;
            this.RaisePropertyChanged(() => this.ShowMoreButtonText);
        }

        #endregion constructor

        #region Methods

        /// <summary>
        /// Loads with cached data allowed, then hands this view model to the balance view model.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            IsActivityInProgress = true;
            await OnLoadInitializerAsync(true);

            PAAccountBalanceViewModel.OnAppearing(this);
        }

        /// <summary>
        /// Clearing the account's backing field and the three selections means the next appearance
        /// rebuilds the selections and re-runs the account selection.
        /// </summary>
        public override  async Task OnDisappearingAsync()
        {
            selectedAccount = null;

            WeeklySelection = null;
            BiWeeklySelection = null;
            MonthlySelection = null;
            PAAccountBalanceViewModel.Ondisappering();
            await base.OnDisappearingAsync();
        }
        /// <summary>
        /// Rebuilds all page state. A failure fetching the name is logged and the load goes on;
        /// failures from the account list onward show an alert, using the service's message for
        /// HttpRequestExceptionEx when it has one. If no accounts come back, no account is selected
        /// and the selections are not built.
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                IsActivityInProgress = true;
                // An empty type takes the branch that also clears the name, address and accounts.
                ResetPage(string.Empty);

                try
                {
                    // Uses the name cached in Settings when present and asks the customer service
                    // only otherwise, storing the result back into Settings.
                    if (string.IsNullOrEmpty(Settings.UserFullName))
                    {
                        var nameResponse = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                        AccountName = nameResponse?.FullName;
                        Settings.UserFullName = AccountName;
                    }
                    else
                    {
                        AccountName = Settings.UserFullName;
                    }
                }
                catch (Exception e) { App.Telemetry.Error(e, GetType(), "OnLoadInitializerAsync"); }

                var response = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);
                if (response != null && response.Accounts?.Count > 0)
                {
                    // Both branches hide the picker icon, whatever the number of accounts.
                    if (response.Accounts.Count > 1)
                    {
                        IsAccountsPickerIconVisible = false;
                    }
                    else
                    {
                        IsAccountsPickerIconVisible = false;
                    }

                    Accounts.Clear();
                    foreach (var accountInfo in response.Accounts)
                    { Accounts.Add(accountInfo); }

                    var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                    bool accountExists = false;

                    // The last viewed account counts only if an account with the same trimmed
                    // number is in the list; otherwise the first account is chosen and saved as
                    // the new last viewed account.
                    if (lastViewedAccount != null &&
                        accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                    {
                        accountExists = true;
                    }

                    if ((lastViewedAccount == null) || (accountExists == false))
                    {
                        lastViewedAccount = accounts.FirstOrDefault();
                        appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                    }

                    // Runs ContractAccountSelectionChanged when this differs from the current
                    // account, which fills AccountNumber and Address.
                    SelectedAccount = lastViewedAccount;
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                    // Cloning the installment model
                    if (App.SitecoreContent != null && App.SitecoreContent.PaymentArrangementItem?.PaymentArrangementSelections?.Count > 0)
                    {
                        // Each selection is matched by its item name and taken through Clone
                        // before the non-consumption caps below change its counts.
                        WeeklySelection = App.SitecoreContent.PaymentArrangementItem.PaymentArrangementSelections.FirstOrDefault(x => x.ItemName == "Weekly").Clone();
                        BiWeeklySelection = App.SitecoreContent.PaymentArrangementItem.PaymentArrangementSelections.FirstOrDefault(x => x.ItemName == "Bi-Weekly").Clone();
                        MonthlySelection = App.SitecoreContent.PaymentArrangementItem.PaymentArrangementSelections.FirstOrDefault(x => x.ItemName == "Monthly").Clone();
                    }
                    else
                    {
                        // Fallback when no such content is present: texts from app resources,
                        // maximums of 72 weekly, 36 bi-weekly and 18 monthly, each defaulting to 6
                        // installments.
                        WeeklySelection = new PaymentArrangementSelection()
                        {
                            Heading = App.Current.Resources["PaymentArragementWeeklyHeader"].ToString(),
                            Description = App.Current.Resources["PaymentArragementWeeklyText"].ToString(),
                            MaximumInstallmentCount = 72,
                            DefaultIntallmentCount = 6
                        };

                        BiWeeklySelection = new PaymentArrangementSelection()
                        {
                            Heading = App.Current.Resources["PaymentArrangementBiWeeklyHeader"].ToString(),
                            Description = App.Current.Resources["PaymentArrangementBiWeeklyText"].ToString(),
                            MaximumInstallmentCount = 36,
                            DefaultIntallmentCount = 6
                        };

                        MonthlySelection = new PaymentArrangementSelection()
                        {
                            Heading = App.Current.Resources["PaymentArrangementMonthlyHeader"].ToString(),
                            Description = App.Current.Resources["PaymentArrangementMonthlyText"].ToString(),
                            MaximumInstallmentCount = 18,
                            DefaultIntallmentCount = 6
                        };
                    }

                    // Non-consumption accounts get caps of 12, 6 and 3; the monthly default is
                    // lowered to 3 because a default of 6 would point past the two monthly
                    // choices.
                    if (IsNonComsumptionAccount(SelectedAccount.AccountNumber))
                    {
                        WeeklySelection.MaximumInstallmentCount = NonConsumptionWeeklyMaxInstallments;
                        BiWeeklySelection.MaximumInstallmentCount = NonConsumptionBiWeeklyMaxInstallments;
                        MonthlySelection.MaximumInstallmentCount = NonConsumptionMonthlyMaxInstallments;
                        MonthlySelection.DefaultIntallmentCount = NonConsumptionMonthlyMaxInstallments;
                    }

                    // Notified by hand because these are auto-properties.
                    this.RaisePropertyChanged(() => this.WeeklySelection);
                    this.RaisePropertyChanged(() => this.BiWeeklySelection);
                    this.RaisePropertyChanged(() => this.MonthlySelection);

                    // The first selection flagged IsSelected "1", weekly before bi-weekly, is
                    // turned on, otherwise monthly; if that toggle is already on, Set reports no
                    // change and the installment choices are not rebuilt.
                    if (WeeklySelection.IsSelected == "1")
                    {
                        IsWeeklyToggled = true;
                    }
                    else if (BiWeeklySelection.IsSelected == "1")
                    {
                        IsBiWeeklyToggled = true;
                    }
                    else
                    {
                        IsMonthlyToggled = true;
                    }
                }
            }

            catch (HttpRequestExceptionEx ex)
            {
                // The busy flag is cleared before the alert is awaited; finally clears it again.
                IsActivityInProgress = false;
                await ShowAlertDialog(ex.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
                App.Telemetry.Error(ex, GetType(), "OnLoadInitializerAsync");
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// "AccountsSelectionChange" (compared after trimming) clears only the number and balance,
        /// keeping the name and account list; any other type clears everything. An empty
        /// PaymentBalance ends up as "$" through its setter.
        /// </summary>
        public void ResetPage(string type)
        {
            if (string.Equals(type.Trim(), "AccountsSelectionChange"))
            {
                AccountNumber = string.Empty;
                PaymentBalance = string.Empty;
            }
            else
            {
                AccountName = string.Empty;
                AccountNumber = string.Empty;
                Address = string.Empty;
                Accounts.Clear();
                PaymentBalance = string.Empty;
            }
        }
        
        /// <summary>
        /// Applies a newly selected account: resets the account-specific fields, records it as the
        /// last viewed account in local storage and fills AccountNumber and Address. A null account
        /// does nothing beyond the guard, and the catch blocks start their alerts without awaiting
        /// them.
        /// </summary>
        public void ContractAccountSelectionChanged(AccountInfo value)
        {
            if (IsContractAccountChangedInProgress == true)
                return;

            try
            {
                IsContractAccountChangedInProgress = true;

                if (value != null)
                {
                    IsActivityInProgress = true;
                    ResetPage("AccountsSelectionChange");
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;

                    // This trimmed number is what the fetch and create requests later send.
                    AccountNumber = value.AccountNumber.Trim();
                    // Only the first address line is shown; a missing address leaves Address null.
                    Address = value.unFormattedAddress?.line_1?.Trim();                  
                }
            }
            catch (HttpRequestExceptionEx)
            {
                IsActivityInProgress = false;
                ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error).ConfigureAwait(false);
                App.Telemetry.Error(ex, GetType(), "ContractAccountSelectionChanged");
            }
            finally
            {
                IsContractAccountChangedInProgress = false;
                // The busy flag is cleared only for a non-null account, the only case that set it.
                if (value != null)
                {
                    IsActivityInProgress = false;
                }
            }
        }

        /// <summary>
        /// Submits the edited arrangement. The busy flag also stops a second tap while a request
        /// runs; with a zero installment total it returns at once and finally clears the flag.
        /// </summary>
        public async Task OnCreatePaymentAsync()
        {
             try
            {
                if (!IsActivityInProgress)
                {
                    IsActivityInProgress = true;
                    if (SumOfInstallmentAmount == 0)
                    {
                        return;
                    }

                    var arrangement = new PaymentArrangement();
                    var arrInstallmentDetails = new ArrangementDetails();
                    var frequency = string.Empty;

                    arrInstallmentDetails.Installments = new List<Installment>();
                    // Each row's amount is the text after its first "$", and its due date is the
                    // unformatted entry at the same position as the selected display date, since
                    // Date and AcutalDateUnFormatted are built as parallel lists. A row whose
                    // selected date is not among its options is left out.
                    for (int i = 0; i < PaymentInstallments.Count; i++)
                    {
                        var arr = PaymentInstallments[i].Amount.Split('$');
                        int select = PaymentInstallments[i].Date.FindIndex(q => q == PaymentInstallments[i].SelectedDate);
                        if (select >= 0 && select < PaymentInstallments[i].AcutalDateUnFormatted.Count)
                        {
                            arrInstallmentDetails.Installments.Add(new Installment() { DueDate = PaymentInstallments[i].AcutalDateUnFormatted[select], AmountDue = Convert.ToDouble(arr[1]) });
                        }
                    }
                    // The arrangement type follows the active toggle; with none on, the type and
                    // frequency stay empty.
                    if (IsWeeklyToggled)
                    {
                        arrInstallmentDetails.ArrangementType = ArrangementType.Weekly.ToString();
                        frequency = WeeklyFrequency;

                    }
                    else if (IsBiWeeklyToggled)
                    {
                        arrInstallmentDetails.ArrangementType = ArrangementType.BiWeekly.ToString();
                        frequency = BiWeeklyFrequency;
                    }
                    else if (IsMonthlyToggled)
                    {
                        arrInstallmentDetails.ArrangementType = ArrangementType.Monthy.ToString();
                        frequency = MonthlyFrequency;
                    }

                    arrangement.ArrangementDetails = arrInstallmentDetails;
                    // The count sent is index + 2, so index 4 sends 6; statement details are
                    // fetched after the call whatever it returned.
                    var response = await installmentService.CreatePaymentArrangement(AccountNumber, arrangement, frequency, SelectedInstallmentNumberIndex+2);
                    var statementResponse = await accountService.GetStatementDetailAsync(accountNumber.Trim(), IsUserRefreshing);

                    // Navigate to Payment Arragement Accepted Page
                    if (response?.ArrangementDetails?.Installments?.Count > 0)
                    {
                        // A created arrangement is recognised by a non-empty installment list; the
                        // page then navigates with the account, the response and the statement
                        // details.
                        var acceptedArrangementModel = new ArrangementModel();
                        acceptedArrangementModel.AccountNumber = SelectedAccount.AccountNumber;
                        acceptedArrangementModel.PaymentArrangement = response;
                        acceptedArrangementModel.StatementDetails = statementResponse.statementDetail;
                        await navigationService.NavigateToAsync("PaymentArrangementPage", acceptedArrangementModel);
                    }
                    else if ((!string.IsNullOrEmpty(response.Reason) || !string.IsNullOrEmpty(response.ReasonCode)) && response.ArrangementDetails == null)
                    {
                        // Otherwise the reason code is looked up in the eligibility message table,
                        // and the generic message is shown when it has no entry.
                        Constants.PaymentArrangementEligiblityCodes.TryGetValue(response.ReasonCode, out string eligibility);
                        await ShowAlertDialog(eligibility ?? "We’re experiencing system issues. Please try again later.", "Error", "OK");
                    }
                }
            }
            catch(ServiceAuthenticationException ex)
            {
                // Each service exception shows its own message when it carries one; any other
                // exception shows the generic message with an empty title and button and is
                // logged.
                await ShowAlertDialog(ex.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.", "Error", "OK");
            }
            catch (HttpRequestExceptionEx ex)
            {
                await ShowAlertDialog(ex.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "Error", "OK");
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                App.Telemetry.Error(ex, GetType(), "OnCreatePaymentAsync");
            }
            finally
            {
                IsActivityInProgress = false;
            }
           
        }

        /// <summary>
        /// Height at 90 per shown row, plus 24 while collapsed with more than 4 rows. Example: 6
        /// rows collapsed gives 4 × 90 + 24 = 384; expanded gives 6 × 90 = 540. With no list it is
        /// 0.
        /// </summary>
        public int ListViewHeight
        {
            get
            {
                if (paymentInstallments != null)
                {
                    var height = (MaxDisplayedPayments) * 90;
                    if (PaymentInstallments.Count > DefaultInstallmentDisplayCount && MaxDisplayedPayments == DefaultInstallmentDisplayCount)
                    {
                        height = height + 24;
                    }
                    return height;
                }
                return 0;
            }
        }
        /// <summary>
        /// Every replacement collapses the view to at most 4 rows and re-notifies the height, so
        /// any edit that rebuilds the rows also collapses the list.
        /// </summary>
        public ObservableCollection<PaymentArrangementDetails> PaymentInstallments { get { return paymentInstallments; }
            set { this.Set(ref this.paymentInstallments, value);
                MaxDisplayedPayments = paymentInstallments.Count > DefaultInstallmentDisplayCount ? DefaultInstallmentDisplayCount : paymentInstallments.Count;
                this.RaisePropertyChanged(() => this.ListViewHeight);
            } }

        /// <summary>
        /// Setting the snapshot also sets MaxDisplayedPayments from its own count; a later
        /// PaymentInstallments assignment sets it again.
        /// </summary>
        public ObservableCollection<PaymentArrangementDetails> LastUnmodifiedPaymentInstallments
        { get { return lastUnmodifiedPaymentInstallments; } set { this.Set(ref this.lastUnmodifiedPaymentInstallments, value);
                MaxDisplayedPayments = lastUnmodifiedPaymentInstallments.Count > DefaultInstallmentDisplayCount ? DefaultInstallmentDisplayCount : lastUnmodifiedPaymentInstallments.Count;
                this.RaisePropertyChanged(() => this.ListViewHeight);
            } }

        public DateTime BillDueDate { get { return billDueDate; } set { this.Set(ref this.billDueDate, value); } }

        public double TotalAmountDue { get { return totalAmountDue; } set { this.Set(ref this.totalAmountDue, value); } }

        /// <summary>
        /// Amount edits do not update this total; only the fetch does.
        /// </summary>
        public double SumOfInstallmentAmount { get { return sumOfInstallmentAmount; } set { this.Set(ref this.sumOfInstallmentAmount, value); } }

        public bool IsListViewHeadingVisible { get { return isListViewHeadingVisible; } set { this.Set(ref this.isListViewHeadingVisible, value); } }

        public bool IsListViewFooterVisible { get { return isListViewFooterVisible; } set { this.Set(ref this.isListViewFooterVisible, value); } }

        public bool IsListViewVisible { get { return isListViewVisible; } set { this.Set(ref this.isListViewVisible, value); } }

        /// <summary>
        /// Installments from the last eligibility result or recalculation; its first amount is the
        /// reference for the first-row alert, and its count decides whether
        /// ReCalculateAndAddDateRanges treats a row as first.
        /// </summary>
        public List<Installment> OldInstallment { get; set; }
        /// <summary>
        /// Asks the installment service for eligibility at the chosen frequency and count, stores
        /// it, totals the amounts and rebuilds both installment lists. Any failure is logged and
        /// shown with the exception's own message.
        /// </summary>
        public async Task FetchAndCalculatePaymentArrangementAsync()
        {
            IsActivityInProgress = true;
            try
            {
                // -1 means no picker choice, so nothing is fetched; finally still clears the busy
                // flag.
                if(selectedInstallmentNumberIndex == -1)
                {
                    return;
                }
                string frequency=string.Empty;
                if (IsWeeklyToggled)
                {
                    frequency = WeeklyFrequency;
                }
                else if(IsBiWeeklyToggled)
                {
                    frequency = BiWeeklyFrequency;
                }
                else
                {
                    frequency = MonthlyFrequency;
                }

                // Index 4 asks for 6 installments.
                var installmentResponse =  await installmentService.GetEligibility(AccountNumber, Enums.InstallmentPlanType.EnergyStandard_PA1, frequency, selectedInstallmentNumberIndex+2);
                InstallmentEligibility = installmentResponse;
                SumOfInstallmentAmount = InstallmentEligibility.Installments.Sum(x => x.AmountDue);
                InitializePaymentInstallments(installmentEligibility);
               
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "FetchAndCalculatePaymentArrangementAsync");
                await ShowAlertDialog(ex.Message, "Error", "OK");
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

       

        /// <summary>
        /// Handles an edited amount at position index: reads every row's current amount, sends them
        /// to the calculator for the active frequency, writes the returned amounts into both lists
        /// and shows any alerts. modifiedAmount has to contain a "$", since the text after it is
        /// compared with the previous first amount. On any failure, including the calculator's two
        /// rule exceptions, the rows are rebuilt from the snapshot, discarding the edit.
        /// </summary>
        public async Task RecalculateDueAmountAsync(string modifiedAmount, int index)
        {
            try
            {
                IsActivityInProgress = true;

                var amount = modifiedAmount.Split('$');
                var request = new ArrangementDetails();
                var modifiedInstallments = new List<Installment>();
                // Read before the recalculation replaces OldInstallment, so the alert compares
                // against the amount before this edit.
                var FirstInstallmentAmount = OldInstallment[0].AmountDue;
                foreach (var item in PaymentInstallments)
                {
                    // Empty amounts count as 0, and "0" or "$" become "$0.00"; the leading "$" is
                    // then dropped before parsing.
                    var amountDue = FormatAmountDue(item);
                    modifiedInstallments.Add(new Installment
                    {
                        AmountDue = string.IsNullOrEmpty(amountDue) ? Convert.ToDouble("0.00") : Convert.ToDouble(amountDue.Substring(1)),
                        DueDate = item.SelectedDate
                    });
                }

                // Only the block for the active toggle runs, since turning a toggle on switches
                // the others off.
                if (IsWeeklyToggled)
                {
                    request.ArrangementType = ArrangementType.Weekly.ToString();
                    request.Installments = modifiedInstallments;
                    var response = paymentArrangementCalculator.ReCalculateDueAmount(request).Installments;
                    UpdateViewAfterRecalculate(response);
                    await NotifyUIIfErrorAsync(index, amount[1], FirstInstallmentAmount, response);
                }
                if (IsBiWeeklyToggled)
                {
                    request.ArrangementType = ArrangementType.BiWeekly.ToString();
                    request.Installments = modifiedInstallments;
                    var response = paymentArrangementCalculator.ReCalculateDueAmount(request).Installments;
                    UpdateViewAfterRecalculate(response);
                    await NotifyUIIfErrorAsync(index, amount[1], FirstInstallmentAmount, response);
                }
                if (IsMonthlyToggled)
                {
                    request.ArrangementType = ArrangementType.Monthy.ToString();
                    request.Installments = modifiedInstallments;
                    var response = paymentArrangementCalculator.ReCalculateDueAmount(request).Installments;
                    UpdateViewAfterRecalculate(response);
                    await NotifyUIIfErrorAsync(index, amount[1], FirstInstallmentAmount, response);
                }
            }
            catch (FirstInstallmentLessThanFiftyPercentException ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(ex.Message, "Error", "OK");
                var tempInstallment = new List<PaymentArrangementDetails>();
                foreach (var item in LastUnmodifiedPaymentInstallments)
                {
                    tempInstallment.Add(new PaymentArrangementDetails
                    {
                        Date = item.Date,
                        AcutalDateUnFormatted = item.AcutalDateUnFormatted,
                        SelectedDate = item.SelectedDate,
                        Amount = item.Amount,
                        heading = item.heading
                    });
                }

                PaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(tempInstallment);
            }
            catch (SumOfInstallmentsMoreThanAmountDueException ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(ex.Message, "Error", "OK");
                var tempInstallment = new List<PaymentArrangementDetails>();
                foreach (var item in LastUnmodifiedPaymentInstallments)
                {
                    tempInstallment.Add(new PaymentArrangementDetails
                    {
                        Date = item.Date,
                        AcutalDateUnFormatted = item.AcutalDateUnFormatted,
                        SelectedDate = item.SelectedDate,
                        Amount = item.Amount,
                        heading = item.heading
                    });
                }

                PaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(tempInstallment);
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(ex.Message, "Error", "OK");
                var tempInstallment = new List<PaymentArrangementDetails>();
                foreach (var item in LastUnmodifiedPaymentInstallments)
                {
                    tempInstallment.Add(new PaymentArrangementDetails
                    {
                        Date = item.Date,
                        AcutalDateUnFormatted = item.AcutalDateUnFormatted,
                        SelectedDate = item.SelectedDate,
                        Amount = item.Amount,
                        heading = item.heading
                    });
                }

                PaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(tempInstallment);
            }

            IsActivityInProgress = false;
        }

        /// <summary>
        /// Handles an edited date: turns the current rows into installments numbered 1..n as
        /// SerialId, rebuilds every row's date options from them, then replaces the editable rows
        /// with copies of the rebuilt snapshot.
        /// </summary>
        public void RecalculateDueDates(string modifiedDate, int installmentIndex)
        {
            var oldDate = LastUnmodifiedPaymentInstallments[installmentIndex].SelectedDate;
            var request = new List<Installment>();
            var temp = 1;
            foreach (var item in PaymentInstallments)
            {
                request.Add(new Installment
                {
                    AmountDue = Convert.ToDouble(item.Amount.Substring(1)),
                    DueDate = item.SelectedDate,
                    DueDate_Date_Format = item.Selected_Original_DateTime,
                    SerialId = temp
                });
                temp++;
            }
            // Rebuilding also sets LastUnmodifiedPaymentInstallments, which the copy below reads.
            ReCalculateAndAddDateRanges(request);

            var tempInstallment = new List<PaymentArrangementDetails>();

            // New row objects get the scalar values, while the Date and AcutalDateUnFormatted
            // lists are shared with the snapshot rows.
            foreach (var item in LastUnmodifiedPaymentInstallments)
            {
                tempInstallment.Add(new PaymentArrangementDetails
                {
                    Date = item.Date,
                    AcutalDateUnFormatted = item.AcutalDateUnFormatted,
                    SelectedDate = item.SelectedDate,
                    Amount = item.Amount,
                    heading = item.heading
                });
            }

            PaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(tempInstallment);
        }

        /// <summary>
        /// Normalises amount text to start with "$": "0" and "$" become "$0.00", "25" becomes
        /// "$25", "$25" is unchanged, and empty or null is returned as it is.
        /// </summary>
        public static string FormatAmountDue(PaymentArrangementDetails item)
        {
            var amountDue = item.Amount;
            if(amountDue == "0" || amountDue == "$")
            {
                amountDue = "$0.00";
            }
            if (!string.IsNullOrEmpty(amountDue) && !amountDue.Contains('$'))
            {
                amountDue = "$" + amountDue;
            }
            return amountDue;
        }

        /// <summary>
        /// An edit to the first row that raises it above its previous amount shows one alert, and
        /// an edit to the last row shows another; with a single installment both can show for one
        /// edit.
        /// </summary>
        public async Task NotifyUIIfErrorAsync(int index, string amount, double FirstInstallmentAmount, List<Installment> reCalculatedInstallments)
        {
            if (index == 0 && Convert.ToDouble(amount) > FirstInstallmentAmount)
            {
                await ShowAlertDialog(AppResources.PaymentIncreasedToCoverBalanceText, "Alert", "OK");
            }

            if (index == reCalculatedInstallments.Count - 1)
            {
                await ShowAlertDialog(AppResources.BalanceDifferenceToPreceedingText, "Alert", "OK");
            }
        }

        /// <summary>
        /// Stores the recalculated installments as OldInstallment and, only when the counts match,
        /// writes each amount with two decimals into both the editable row and the snapshot, so
        /// 12.5 becomes "$12.50"; otherwise the rows stay unchanged.
        /// </summary>
        public void UpdateViewAfterRecalculate(List<Installment> installments)
        {
            OldInstallment = new List<Installment>();
            OldInstallment = installments;
            if (PaymentInstallments.Count > 0 && installments?.Count > 0 && PaymentInstallments.Count == installments.Count)
            {
                for (int i = 0; i < installments.Count; i++)
                {
                    PaymentInstallments[i].Amount = "$" + (Convert.ToString(string.Format("{0:0.00}", installments[i].AmountDue)));
                    LastUnmodifiedPaymentInstallments[i].Amount = "$" + (Convert.ToString(string.Format("{0:0.00}", installments[i].AmountDue)));
                }
            }
        }

        /// <summary>
        /// Builds the snapshot from an eligibility result, copies it into new editable rows, and
        /// seeds the calculator's list with each row's amount (leading "$" removed) and dates.
        /// Failures are logged and an alert is started without awaiting it.
        /// </summary>
        public void InitializePaymentInstallments(InstallmentEligibility installmentEligibility)
        {
            try
            {
                OldInstallment = new List<Installment>();
                OldInstallment = installmentEligibility.Installments;
                paymentArrangementCalculator.Installments = new List<Installment>();
                CalculateAndAddDateRanges(installmentEligibility);

                var tempInstallment = new List<PaymentArrangementDetails>();
                foreach (var items in LastUnmodifiedPaymentInstallments)
                {
                    tempInstallment.Add(new PaymentArrangementDetails
                    {
                        Date = items.Date,
                        AcutalDateUnFormatted = items.AcutalDateUnFormatted,
                        SelectedDate = items.SelectedDate,
                        Amount = items.Amount,
                        heading = items.heading
                    });
                    paymentArrangementCalculator.Installments.Add(new Installment
                    {
                        AmountDue = Convert.ToDouble(items.Amount.Remove(0, 1)),
                        DueDate = items.SelectedDate,
                        DueDate_Date_Format = items.Selected_Original_DateTime
                    });
                }
                PaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(tempInstallment);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "InitializePaymentInstallments");
                ShowAlertDialog(ex.Message, "Error", "OK").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Turns eligibility installments into rows, each with selectable dates as display text
        /// ("dddd, MMM dd", en-US) and a parallel unformatted list. SerialId is taken as the
        /// 1-based position, so Installments[SerialId] is the next installment, and rows are built
        /// in order because each range starts at the previous row's selected date. The result
        /// becomes the snapshot and is returned.
        /// </summary>
        public ObservableCollection<PaymentArrangementDetails> CalculateAndAddDateRanges(InstallmentEligibility installmentEligibility)
        {
            List<PaymentArrangementDetails> paymentArrangementDetails = new List<PaymentArrangementDetails>();
            int i = installmentEligibility.Installments.Count;

            foreach (var installment in installmentEligibility.Installments)
            {
                // First of several installments: eight options, tomorrow through eight days out,
                // counted from the current UTC time.
                if (installment.SerialId == 1 && i > 1)
                {
                    List<string> date = new List<string>();
                    List<string> actualUnFormatedDate = new List<string>();


                    for (int j = 0; j < 8; j++)
                    {
                        date.Add(Convert.ToDateTime(DateTime.Now.ToUniversalTime().AddDays(j + 1)).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"));
                        actualUnFormatedDate.Add((DateTime.Now.ToUniversalTime().AddDays(j + 1)).ConvertToStringWithCulture(culture:"en-US"));
                    }

                    paymentArrangementDetails.Add(new PaymentArrangementDetails
                    {
                        Date = date,
                        AcutalDateUnFormatted = actualUnFormatedDate,
                        Amount = Convert.ToString("$" + installment.AmountDue.ToString("0.00")),
                        heading = installment.SerialId.ToString() + AppResources.InstallmentTitleN,
                        SelectedDate = installment.DueDate.ConvertToDateTimeWithCulture(culture: "en-US").ConvertToStringWithCulture(format: "dddd, MMM dd", culture:"en-US")
                    });
                }

                else if ((installment.SerialId != 1) && (installment.SerialId != installmentEligibility.Installments.Count))
                {
                    // Middle installment: the days strictly between the previous row's selected
                    // date and the next installment's due date. Example: previous on the 3rd, next
                    // due on the 10th gives count 7 and options the 4th to the 9th.
                    List<string> date = new List<string>();
                    List<string> actualUnFormatedDate = new List<string>();

                    var startRange = paymentArrangementDetails.Last().Selected_Original_DateTime.ConvertToDateTimeWithCulture(culture: "en-US");
                    var count = (installmentEligibility.Installments[installment.SerialId].DueDate.ConvertToDateTimeWithCulture(culture: "en-US").Date - startRange.Date).Days;

                    for (int k = 0; k < count - 1; k++)
                    {
                        date.Add(startRange.AddDays(k + 1).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"));
                        actualUnFormatedDate.Add((startRange.AddDays(k + 1)).ConvertToStringWithCulture(culture: "en-US"));
                    }

                    paymentArrangementDetails.Add(new PaymentArrangementDetails
                    {
                        AcutalDateUnFormatted = actualUnFormatedDate,
                        Amount = Convert.ToString("$" + installment.AmountDue.ToString("0.00")),
                        Date = date,
                        heading = installment.SerialId.ToString() + AppResources.InstallmentTitleN,
                        SelectedDate = installment.DueDate.ConvertToDateTimeWithCulture(culture: "en-US").ConvertToStringWithCulture(format: "dddd, MMM dd", culture:"en-US")
                    });
                }

                else if (installment.SerialId == installmentEligibility.Installments.Count)
                {
                    // Last installment, or the only one, since the first branch needs more than
                    // one installment.
                    List<string> date = new List<string>();
                    List<string> actualUnFormatedDate = new List<string>();

                    DateTime start, end;
                    // Only installment: start is due − 6 and the loop begins at start + 1, so the
                    // eight options run from 5 days before to 2 days after the due date.
                    if (paymentArrangementDetails.Count == 0)
                    {
                        start = (installment.DueDate.ConvertToDateTimeWithCulture(culture: "en-US")).AddDays(-6).Date;
                        end = (installment.DueDate.ConvertToDateTimeWithCulture(culture: "en-US")).AddDays(2).Date;

                    }
                    else
                    {
                        // After other rows: from the day after the previous selection through the
                        // last due date inclusive; previous on the 10th and last due on the 17th
                        // gives the 11th to the 17th.
                        start = paymentArrangementDetails.Last().Selected_Original_DateTime.ConvertToDateTimeWithCulture(culture: "en-US");
                        end = installmentEligibility.Installments.Last().DueDate.ConvertToDateTimeWithCulture(culture: "en-US");
                    }
                    var count = (end.Date - start.Date).Days;

                    for (int l = 0; l < count; l++)
                    {
                        date.Add(start.AddDays(l + 1).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"));
                        actualUnFormatedDate.Add((start.AddDays(l + 1)).ConvertToStringWithCulture(culture: "en-US"));
                    }

                    paymentArrangementDetails.Add(new PaymentArrangementDetails
                    {
                        AcutalDateUnFormatted = actualUnFormatedDate,
                        Amount = Convert.ToString("$" + installment.AmountDue.ToString("0.00")),
                        Date = date,
                        heading = installment.SerialId.ToString() + AppResources.InstallmentTitleFinal,
                        SelectedDate = installment.DueDate.ConvertToDateTimeWithCulture(culture: "en-US").ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US")
                    });
                }
            }
            return LastUnmodifiedPaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(paymentArrangementDetails);
        }

   
        /// <summary>
        /// Same row building as CalculateAndAddDateRanges, but from edited installments whose
        /// DueDate holds display text and DueDate_Date_Format the original date, so the ranges
        /// follow the user's choices. The last row is matched against the count of
        /// InstallmentEligibility, not of the edited list.
        /// </summary>
        public ObservableCollection<PaymentArrangementDetails> ReCalculateAndAddDateRanges(List<Installment> installments)
        {
            // Option list of the last snapshot row, reused when the final installment has no row
            // before it.
            var previousSelectedDate = LastUnmodifiedPaymentInstallments?.Last().Date;
            List<PaymentArrangementDetails> paymentArrangementDetails = new List<PaymentArrangementDetails>();

            foreach (var installment in installments)
            {
                // Treated as first only when OldInstallment has more than one entry; its heading
                // is the first-installment title.
                if (installment.SerialId == 1 && OldInstallment.Count > 1)
                {
                    List<string> date = new List<string>();
                    List<string> actualUnFormatedDate = new List<string>();


                    // Up to eight days from tomorrow, stopping before the day whose display text
                    // equals the next installment's DueDate, so the first installment's options
                    // end before the next one's date.
                    for (int j = 0; j < 8; j++)
                    {
                        if (installments[installment.SerialId].DueDate == Convert.ToDateTime(DateTime.Now.ToUniversalTime().AddDays(j + 1)).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"))
                        {
                            break;
                        }
                        date.Add(Convert.ToDateTime(DateTime.Now.ToUniversalTime().AddDays(j + 1)).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"));
                        actualUnFormatedDate.Add((DateTime.Now.ToUniversalTime().AddDays(j + 1)).ConvertToStringWithCulture(culture: "en-US"));
                    }
                    paymentArrangementDetails.Add(new PaymentArrangementDetails
                    {
                        AcutalDateUnFormatted = actualUnFormatedDate,
                        Amount = Convert.ToString("$" + installment.AmountDue.ToString("0.00")),
                        Date = date,
                        heading = AppResources.InstallmentTitleFirst,
                        SelectedDate = installment.DueDate_Date_Format.ConvertToDateTimeWithCulture(culture: "en-US").ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US")
                    });
                }

                else if ((installment.SerialId != 1) && (installment.SerialId != installments.Count))
                {
                    List<string> date = new List<string>();
                    List<string> actualUnFormatedDate = new List<string>();

                    // Middle rows: as in CalculateAndAddDateRanges, bounded by the next edited
                    // installment's original date.
                    var startRange = paymentArrangementDetails.Last().Selected_Original_DateTime.ConvertToDateTimeWithCulture(culture: "en-US");
                    var count = (installments[installment.SerialId].DueDate_Date_Format.ConvertToDateTimeWithCulture(culture: "en-US").Date - startRange.Date).Days;

                    for (int k = 0; k < count - 1; k++)
                    {
                        date.Add(startRange.AddDays(k + 1).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"));
                        actualUnFormatedDate.Add((startRange.AddDays(k + 1)).ConvertToStringWithCulture(culture: "en-US"));
                    }

                    paymentArrangementDetails.Add(new PaymentArrangementDetails
                    {
                        AcutalDateUnFormatted = actualUnFormatedDate,
                        Amount = Convert.ToString("$" + installment.AmountDue.ToString("0.00")),
                        Date = date,
                        heading = installment.SerialId.ToString() + AppResources.InstallmentTitleN,
                        SelectedDate = installment.DueDate_Date_Format.ConvertToDateTimeWithCulture(culture: "en-US").ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US")
                    });
                }

                else if (installment.SerialId == InstallmentEligibility.Installments.Count)
                {
                    List<string> date = new List<string>();
                    List<string> actualUnFormatedDate = new List<string>();

                    DateTime start, end;
                    // With no row before it, start is one day before the previous final row's
                    // first option and end is its last option, so the loop yields those same days
                    // again.
                    if (paymentArrangementDetails.Count == 0)
                    {
                        start = previousSelectedDate.First().ConvertToDateTimeWithCulture(culture: "en-US");
                        start = start.AddDays(-1);
                        end = previousSelectedDate.Last().ConvertToDateTimeWithCulture(culture: "en-US");
                    }
                    else
                    {
                        // Otherwise from the day after the previous row's selection to the last
                        // due date in InstallmentEligibility.
                        start = paymentArrangementDetails.Last().Selected_Original_DateTime.ConvertToDateTimeWithCulture(culture: "en-US");
                        end = InstallmentEligibility.Installments.Last().DueDate.ConvertToDateTimeWithCulture(culture: "en-US");
                    }
                    var count = (end.Date - start.Date).Days;

                    for (int l = 0; l < count; l++)
                    {
                        date.Add(start.AddDays(l + 1).ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US"));
                        actualUnFormatedDate.Add((start.AddDays(l + 1)).ConvertToStringWithCulture(culture: "en-US"));
                    }

                    paymentArrangementDetails.Add(new PaymentArrangementDetails
                    {
                        AcutalDateUnFormatted = actualUnFormatedDate,
                        Amount = Convert.ToString("$" + installment.AmountDue.ToString("0.00")),
                        Date = date,
                        heading = installment.SerialId.ToString() + AppResources.InstallmentTitleFinal,
                        SelectedDate = installment.DueDate_Date_Format.ConvertToDateTimeWithCulture(culture: "en-US").ConvertToStringWithCulture(format: "dddd, MMM dd", culture: "en-US")
                    });
                }
            }
            return LastUnmodifiedPaymentInstallments = new ObservableCollection<PaymentArrangementDetails>(paymentArrangementDetails);
        }
        #endregion Methods
        /// <summary>
        /// True when the number's first character equals WaterAccountType or NaturalGasAccountType,
        /// which makes OnLoadInitializerAsync lower the installment caps; the number needs at least
        /// one character.
        /// </summary>
        private bool IsNonComsumptionAccount(string accountNumber)
        {
            const string WaterAccountType = "4";
            const string NaturalGasAccountType = "5";
            string accountType = accountNumber.Substring(0, 1);
            return accountType == WaterAccountType || accountType == NaturalGasAccountType;
        }
    }
}
