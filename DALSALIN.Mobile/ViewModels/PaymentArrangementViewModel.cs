/*
 * Drives the payment arrangement screen. An ArrangementModel assigned by the caller is turned into
 * installment rows, the list height and the footer total; on appearing, the view model checks
 * connectivity, loads the account control, profile, customer name and account list, then selects
 * the account matching the arrangement. Selecting an account, by that load or by the user, runs
 * ContractAccountSelectionChanged, which fetches the balance and account details together and
 * enables payment unless a bankruptcy flag is set. The cancel command shows a platform-specific
 * confirmation whose callback cancels the arrangement and opens a confirmation page.
 * ArrangementModel must be set before the page appears, and IsActivityInProgress serves as both
 * busy indicator and tap guard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Extensions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class PaymentArrangementViewModel : ExtendedViewModelBase
    {
        private IAccountService accountService;
        private IAppManager appManager;
        private ICustomerService customerService;
        private IInstallmentService installmentService;
        private string paymentBalance;
        private string accountNumber;
        private string accountName;
        private string accountFirstName;
        private string address;
        private bool isAccountsPickerIconVisible;
        private AccountInfo selectedAccount;
        private bool isMakePaymentEnabled;
        private string dueDate;
        private bool isUserRefreshing;
        private PaymentArrangement paymentArrangements;
        /// <summary>
        /// Backing field for ArrangementModel; writing it directly skips the row and footer rebuild
        /// that the property setter performs.
        /// </summary>
        public ArrangementModel _arrangementModel;
        private ObservableCollection<InstallmentSource> installments;
        private HeaderModel headerModel;
        private FooterModel footerModel;
        /// <summary>
        /// Height given to the installment list, recomputed only when the Installments collection
        /// is replaced.
        /// </summary>
        private int listViewHeight;
        private string loggedInEmail;

        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        /// <summary>
        /// Due date format for each row: full weekday, short month name and day without padding,
        /// for example "Tuesday, Mar 5" under an English culture.
        /// </summary>
        private const string dateFormat = "dddd, MMM d";

        public PaymentArrangementViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IAccountInfoControlViewModel accountInfoControlViewModel,
            IAccountService accountService,
            IAppManager appManager,
            ICustomerService customerService,
            IInstallmentService installmentService)
            : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.installmentService = installmentService;

            AccountInfoControlViewModel = accountInfoControlViewModel;

            // The command parameter is expected to be the Picker that should open.
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) =>
            {
                this.ExecuteTapAccountsDropDownIcon(obj);
            });

            // Starting with an empty arrangement and list gives bindings something to show before
            // ArrangementModel arrives; the empty list also sets ListViewHeight to 0.
            PaymentArrangement = new PaymentArrangement();
            Installments = new ObservableCollection<InstallmentSource>();
            // Header texts are fixed here, while the footer waits for installment data in
            // SetUpFooter.
            SetUpHeader();
            // RelayCommand runs the async lambda without awaiting it, so
            // ExecuteTapMakePaymentAsync handles its own exceptions.
            MakePaymentBtnCommand = new RelayCommand(async () => await ExecuteTapMakePaymentAsync());
            CancelArrangementBtnComand = new RelayCommand(() => ExecuteCancelArrangementCommand());
        }

        public ProfileInfo CurrentProfile { get; set; }

        public ObservableCollection<InstallmentSource> Installments
        {
            get
            {
                return this.installments;
            }
            set
            {
                // Height is rows times Constants.PaymentArrangementListRowHeight, plus two fixed
                // 50-unit additions when there is at least one row; for example, 3 rows at a row
                // height of 60 give 180 + 100 = 280. Both an empty list and null give 0. Adding
                // items to the existing collection does not rerun this calculation.
                Set(ref installments, value);
                if (installments != null)
                {
                    ListViewHeight = installments.Count * Constants.PaymentArrangementListRowHeight;
                    if (installments.Count > 0)
                        ListViewHeight += 50 + 50;
                }

                else
                    ListViewHeight = 0;
            }
        }

        public HeaderModel HeaderModel
        {
            get
            {
                return this.headerModel;
            }
            set
            {
                Set(ref headerModel, value);
            }
        }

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

        public FooterModel FooterModel
        {
            get
            {
                return this.footerModel;
            }
            set
            {
                Set(ref footerModel, value);
            }
        }

        public PaymentArrangement PaymentArrangement
        {
            get
            {
                return this.paymentArrangements;
            }
            set
            {
                this.Set(ref this.paymentArrangements, value);
            }
        }

        #region IAccountInfoControl

        public IAccountInfoControlViewModel AccountInfoControlViewModel { get; set; }

        #endregion IAccountInfoControl

        public ObservableCollection<AccountInfo> Accounts
        {
            get
            {
                return this.accounts;
            }
            set
            {
                this.Set(ref this.accounts, value);
            }
        }

        public string AccountName
        {
            get
            {
                return this.accountName;
            }
            set
            {
                this.Set(ref this.accountName, value);
            }
        }

        public string AccountFirstName
        {
            get
            {
                return this.accountFirstName;
            }
            set
            {
                this.Set(ref this.accountFirstName, value);
            }
        }

        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.Set(ref this.address, value);
            }
        }

        public string PaymentBalance
        {
            get
            {
                return this.paymentBalance;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Set(ref paymentBalance,
                        $"{((Convert.ToDouble(value) < 0) ? "-" : "")}${Math.Abs((Convert.ToDouble(value)))}");
                else
                    Set(ref paymentBalance, $"${value}");
            }
        }

        public string LoggedInEmail
        {
            get
            {
                return this.loggedInEmail;
            }
            set
            {
                this.Set(ref this.loggedInEmail, value);
            }
        }

        public string DueDate
        {
            get
            {
                return this.dueDate;
            }
            set
            {
                this.Set(ref this.dueDate, value);
            }
        }

        public string AccountNumber
        {
            get
            {
                return this.accountNumber;
            }
            set
            {
                this.Set(ref this.accountNumber, value);
            }
        }

        public bool IsAccountsPickerIconVisible
        {
            get
            {
                return this.isAccountsPickerIconVisible;
            }
            set
            {
                this.Set(ref this.isAccountsPickerIconVisible, value);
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
                // Set returns true only when the value actually changed, so choosing the same
                // account again triggers no reload. The load is started without being awaited, so
                // the setter returns before the balance arrives, and errors are handled inside
                // ContractAccountSelectionChanged.
                if (Set(ref selectedAccount, value))
                    ContractAccountSelectionChanged(value).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Re-entrancy guard: while one selection load runs, later selections still change
        /// SelectedAccount but fetch no balance for it.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; }

        public bool IsMakePaymentEnabled
        {
            get
            {
                return this.isMakePaymentEnabled;
            }
            set
            {
                this.Set(ref this.isMakePaymentEnabled, value);
            }
        }

        public ArrangementModel ArrangementModel
        {
            get
            {
                return _arrangementModel;
            }
            set
            {
                // A non-null model rebuilds PaymentArrangement, the rows and the footer; assigning
                // null leaves the previous rows on screen.
                this.Set(ref _arrangementModel, value);

                if (value != null)
                {
                    SetupPayentArrangements(_arrangementModel);
                }
            }
        }

        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }

        public RelayCommand MakePaymentBtnCommand { get; set; }

        public RelayCommand CancelArrangementBtnComand { get; set; }
        public RelayCommand TapHelpLink { get; set; }

        /// <summary>
        /// The email is first taken from any CurrentProfile already held, then refreshed by
        /// GetProfile during OnLoadInitializer.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            AccountInfoControlViewModel.CurrentPageOnAppearing(this);
            LoggedInEmail = CurrentProfile?.EmailAddress;
            await OnLoadInitializer();
        }

        public override Task OnDisappearingAsync()
        {
            // Clearing the selection makes the next appearance reload the account, because the
            // SelectedAccount setter only acts on a change.
            SelectedAccount = null;
            AccountInfoControlViewModel.CurrentPageOnDisappearing();
            return base.OnDisappearingAsync();
        }

        /// <summary>
        /// useCache is passed to every service call here; OnAppearingAsync uses the default of
        /// true. The first failure in the outer block stops the remaining steps, but failures in
        /// the name lookup and in GetProfile are handled locally and loading continues.
        /// </summary>
        private async Task OnLoadInitializer(bool useCache = true)

        {
            try
            {
                // The connectivity flag is mapped to a resource text and compared with the
                // not-connected text. When the two texts differ, this branch runs exactly when
                // IsConnected is false.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? Resx.AppResources.NetworkConnected : Resx.AppResources.NetworkNotConnected) == Resx.AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, Resx.AppResources.Alert, Resx.AppResources.OKParameter);
                    return;
                }

                IsActivityInProgress = true;

                // A null ArrangementModel throws here and ends in the generic error handler below.
                await AccountInfoControlViewModel.InitializeControl(useCache, ArrangementModel.AccountNumber);
                await GetProfile();

                try
                {
                    // The name is fetched once and stored in Settings, so later loads reuse it
                    // even when useCache is false.
                    if (string.IsNullOrEmpty(Settings.UserFullName))
                    {
                        var fullNameResult = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                        AccountName = fullNameResult?.FullName;
                        Settings.UserFullName = AccountName;
                    }
                    else
                    {
                        AccountName = Settings.UserFullName;
                    }

                    if (!string.IsNullOrEmpty(AccountName))
                    {
                        // Takes the first space-separated word, for example "First Last" gives
                        // "First".
                        AccountFirstName = AccountName.Split(' ')[0];
                    }
                }
                catch (Exception ex)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog("", Resx.AppResources.Error, "", null);
                    App.Telemetry.Error(ex, GetType(), "OnLoadInitializer");
                }

                var response = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);

                // The full account list and notification text are also published to AppSession for
                // use outside this page.
                AppSession.Accounts = response.Accounts;
                AppSession.ServiceNotification = response.Notification?.ToString();

                if (response?.Accounts?.Count > 0)
                {
                    // The picker collection is cleared and refilled in place, so bound controls
                    // keep the same collection instance.
                    Accounts.Clear();
                    response.Accounts.ForEach(account =>
                    {
                        Accounts.Add(account);
                    });

                    // Picks the account whose number matches the arrangement, which starts
                    // ContractAccountSelectionChanged if the selection changed. If no account
                    // matches, SelectedAccount becomes null.
                    SelectedAccount = accounts.FirstOrDefault(q => q.AccountNumber == ArrangementModel.AccountNumber);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.",
                            Resx.AppResources.Error, "");
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", Resx.AppResources.Error, "", null);
                App.Telemetry.Error(ex, GetType(), "OnLoadInitializer");
            }
            finally
            {
                // Runs on every exit, including the offline early return.
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Rows are rebuilt only when the arrangement has installment details; otherwise the
        /// previous rows stay and the footer is recalculated from them.
        /// arrangementModel.PaymentArrangement must be non-null.
        /// </summary>
        private void SetupPayentArrangements(ArrangementModel arrangementModel)
        {
            PaymentArrangement = arrangementModel.PaymentArrangement;

            if (arrangementModel.PaymentArrangement.ArrangementDetails?.Installments != null)
            {
                Installments = new ObservableCollection<InstallmentSource>(
                CreateInstallments(arrangementModel.PaymentArrangement.ArrangementDetails.Installments));
            }

            SetUpFooter();
        }

        /// <summary>
        /// Copies each installment into a row, numbering from 1 in list order and formatting the
        /// due date with dateFormat; three installments get SerialId 1, 2 and 3. An empty list
        /// gives no rows.
        /// </summary>
        private List<InstallmentSource> CreateInstallments(List<Installment> installments)
        {
            List<InstallmentSource> installmentsDetails = new List<InstallmentSource>();
            int i = 1;
            foreach (var installment in installments)
            {
                installmentsDetails.Add(
                    new InstallmentSource
                    {
                        AmountDue = installment.AmountDue,
                        DueDate = installment.DueDate.ConvertToDateTimeWithCulture().ConvertToStringWithCulture(dateFormat),
                        SerialId = i,
                    });
                i++;
            }
            return installmentsDetails;
        }

        /// <summary>
        /// A null value only sets and clears the guard flag. For an account, it records the account
        /// as last viewed, stores the trimmed number and first address line, then loads the
        /// balance. Errors show a generic dialog and are logged. The busy flag is cleared only when
        /// it was set for an account.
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

                    // Recording happens before the balance request, so the account stays recorded
                    // even if loading fails.
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = value.AccountNumber.Trim();
                    Address = value.unFormattedAddress?.line_1?.Trim();
                    await GetBalance(AccountNumber.Trim());
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", Resx.AppResources.Error, "", null);
                App.Telemetry.Error(ex, GetType(), "ContractAccountSelectionChanged");
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", Resx.AppResources.Error, "", null);
                App.Telemetry.Error(ex, GetType(), "ContractAccountSelectionChanged");
            }
            finally
            {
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
                (obj as Picker).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ExecuteTapAccountsDropDownIcon");
            }
        }

        /// <summary>
        /// Both requests start before either is awaited, so they run at the same time. The balance
        /// is applied first, and then the account details decide the payment button. Errors are
        /// handled here, so the caller's handlers never see them.
        /// </summary>
        private async Task GetBalance(string accountNumber)
        {
            try
            {
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? Resx.AppResources.NetworkConnected : Resx.AppResources.NetworkNotConnected) == Resx.AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, Resx.AppResources.Alert, Resx.AppResources.OKParameter);
                    return;
                }

                var balanceDueTask = accountService.GetBalanceDue(accountNumber);
                var accountDetailsTask = accountService.GetAccountDetailsAsync(accountNumber,
                        App.Locator.CredentialsService.AuthToken, isUserRefreshing);

                var response = await balanceDueTask;
                if (response != null)
                {
                    // The value goes through the PaymentBalance setter, which adds the dollar
                    // sign; an amountDue of -12.5 shows as "-$12.5".
                    PaymentBalance = response.amountDue.ToString();
                }

                var accountDetails = await accountDetailsTask;
                if (accountDetails != null)
                {
                    // A bankruptcy flag disables payment. If the details are null, the previous
                    // enabled state stays.
                    if (accountDetails.BankruptcyIndicator)
                    {
                        IsMakePaymentEnabled = false;
                        return;
                    }

                    IsMakePaymentEnabled = true;
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.",
                    Resx.AppResources.Error, "");
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", Resx.AppResources.Error, "", null);
                App.Telemetry.Error(ex, GetType(), "GetBalance");
            }
        }

        /// <summary>
        /// IsActivityInProgress doubles as a tap guard: while a load or an earlier payment tap is
        /// running, the tap is ignored. A null SelectedAccount throws and shows the generic error.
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

                await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAuthenticatePayment(SelectedAccount.AccountNumber);
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", Resx.AppResources.Error, "", null);
                App.Telemetry.Error(ex, GetType(), "ExecuteTapMakePaymentAsync");
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        #region Cancel Arrangement

        /// <summary>
        /// The message embeds today's date as full weekday, two-digit day and full month name,
        /// followed by a blank line and the bottom text. On platforms other than iOS and Android,
        /// the button texts stay empty.
        /// </summary>
        private void ExecuteCancelArrangementCommand()
        {
            try
            {
                string positiveButtonText = string.Empty;
                string negativeButtonText = string.Empty;
                string msgContent = string.Empty;

                string content = string.Format("{0} {1}.{2}",
                        Resx.AppResources.PACancellationPopupContentFirstPart,
                        DateTime.Now.ToString("dddd, dd MMMM"),
                        Resx.AppResources.PACancellationPopupContentLastPart);

                msgContent = string.Format("{0}\n\n{1}", content, Resx.AppResources.PACancellationPopupContentBottomPart);

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        positiveButtonText = Resx.AppResources.PACancellationPopupPostiveButtonIOS;
                        negativeButtonText = Resx.AppResources.PACancellationPopupNegativeButtonIOS;
                        break;

                    case Device.Android:
                        positiveButtonText = Resx.AppResources.PACancellationPopupPostiveButtonAndroid;
                        negativeButtonText = Resx.AppResources.PACancellationPopupNegativeButtonAndroid;
                        break;
                }

                // The callback runs after the dialog closes and receives whether the confirm
                // button was chosen.
                dialogService.ShowMessage(msgContent, Resx.AppResources.PACancellationPopupTitle,
                        positiveButtonText, negativeButtonText, async (isConfirmed) =>

                        {
                            await CancellationPopupCallbackAsync(isConfirmed);
                        });
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(),
                    "ExecuteCancelArrangementCommand");
            }
        }

        /// <summary>
        /// Declining does nothing. On success, the returned statement amount and due date are
        /// copied into ArrangementModel.StatementDetails, which is created if missing, and the
        /// model is passed to the confirmation page. A null result only stops the busy indicator.
        /// </summary>
        public async Task CancellationPopupCallbackAsync(bool isConfirmed)
        {
            if (isConfirmed)
            {
                try
                {
                    IsActivityInProgress = true;

                    var results = await installmentService.CancelPaymentArrangement(ArrangementModel.AccountNumber, ArrangementModel.PaymentArrangement.PaymentArrangementId);

                    if (results != null)
                    {
                        if (ArrangementModel.StatementDetails == null)
                        {
                            ArrangementModel.StatementDetails = new StatementDetail();
                        }

                        ArrangementModel.StatementDetails.statementAmount = results.statementAmountDue;
                        ArrangementModel.StatementDetails.statementDueDate = Convert.ToDateTime(results.statementDueDate);
                        // Cleared before navigating, so the busy indicator is gone when the next
                        // page opens.
                        IsActivityInProgress = false;
                        await navigationService.NavigateToAsync("PACancellationConfirmationPage", ArrangementModel);
                    }
                    else
                    {
                        IsActivityInProgress = false;
                    }
                }
                catch (HttpRequestExceptionEx ex)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "", "");
                }
                catch (Exception ex)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                    App.Telemetry.Error(ex, GetType(), "CancellationPopupCallbackAsync");
                }
            }
        }

        #endregion Cancel Arrangement

        #region Profile

        /// <summary>
        /// Errors show fixed English texts and are logged without rethrowing, so OnLoadInitializer
        /// continues after a failure here.
        /// </summary>
        public async Task GetProfile(bool useCache = true)
        {
            try
            {
                CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                if (CurrentProfile is object)
                {
                    LoggedInEmail = CurrentProfile?.EmailAddress;
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                await dialogService.ShowError("Service error !", "Error", "Ok", null);
                App.Telemetry.Error(ex, GetType(), "GetProfile");
            }
            catch (Exception ex)
            {
                await dialogService.ShowError("Internal error !", "Error", "Ok", null);
                App.Telemetry.Error(ex, GetType(), "GetProfile");
            }
        }

        #endregion Profile

        private void SetUpHeader()
        {
            HeaderModel = new HeaderModel
            {
                AmountHeaderText = "Payment amount",
                DueDateHeaderText = "Due date"
            };
        }

        /// <summary>
        /// The total is the plain double sum of the row amounts, turned into text with ToString;
        /// rows of 40.5 and 59.5 give "100", with no currency symbol or rounding. It reads
        /// Installments, so it must run after the rows are rebuilt.
        /// </summary>
        public void SetUpFooter()
        {
            FooterModel = new FooterModel
            {
                TotalChargesFooterText = "Total Charges",
                AmountTotalFooterText = Installments.Sum(installment => installment.AmountDue).ToString(),
            };
        }
    }
}
