/*
 * Drives a bill settings screen that shows one contract account's e-bill enrollment status and
 * lets the user request a new bill due date. OnLoadInitializerAsync loads the customer name, the
 * account list and the profile, then picks the last viewed account (or the first) and assigns
 * SelectedAccount. That setter starts ContractAccountSelectionChangedAsync, which runs
 * GetStatusAsync, CheckEligibilityForChangeBillDueDate and GetCurrentDueDate in that order; when
 * the account is unchanged, the load runs those three itself. GetStatusAsync hands the account's
 * bill consolidator to setupView, which picks the status text and which enrollment controls show.
 * All steps share IsActivityInProgress, and the load and status flags let each finally block keep
 * the indicator on while the other is still running.
 */
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Views;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static DALSALIN.Mobile.Utilities.Constants.InteractionRecord;

namespace DALSALIN.Mobile.ViewModels
{
	public class BillSettingsViewModel : ExtendedViewModelBase
	{
		private IAppManager appManager;
		private IAccountService accountService;		
		private ICustomerService customerService;
		private readonly IInteractionRecord interactionRecord;
        /// <summary>
        /// Taken only in CheckEligibilityForChangeBillDueDate, so two overlapping eligibility calls
        /// cannot run the block that rebuilds EligibleDateRanges at the same time.
        /// </summary>
        private object lockerObject = new object();

	    private string accountNumber;
        private string accountName;
        private string address;
        private string unitNumber;
        private string paymentBalance;
		private bool isAccountsPickerIconVisible;
		private bool isOnloadInitializerRunning;
		private ProfileInfo currentProfile;
		/// <summary>
		/// Read directly in OnLoadInitializerAsync's finally block to decide whether the activity
		/// indicator must stay on.
		/// </summary>
		public bool isGetStatusExecuting; 
		/// <summary>
		/// Backing field for SelectedAccount; writing it directly skips the setter and so does not
		/// start the selection-change load.
		/// </summary>
		public AccountInfo selectedAccount; 

		/// <summary>
		/// True while OnLoadInitializerAsync runs; GetStatusAsync's finally reads the backing field
		/// to keep IsActivityInProgress on until the load ends.
		/// </summary>
		public bool IsOnloadInitializerRunning
		{
			get
			{
				return isOnloadInitializerRunning;
			}
			set
			{
				Set(ref isOnloadInitializerRunning, value);
			}
		}

		public bool IsGetStatusExecuting
		{
			get
			{
				return isGetStatusExecuting;
			}
			set
			{
				Set(ref isGetStatusExecuting, value);
			}
		}
		/// <summary>
		/// Reentry guard for ContractAccountSelectionChangedAsync: while true, further selections
		/// return at once without loading. It is a plain property and raises no change
		/// notification.
		/// </summary>
		public bool IsContractAccountChangedInProgress { get; set; }

		/// <summary>
		/// Holds the last non-null consolidator from GetStatusAsync; it keeps its old value when
		/// the account details carry none.
		/// </summary>
		private string billConsolidator = string.Empty;

		public string AccountName
        {
            get { return accountName; }
            set { Set(() => AccountName, ref accountName, value); }
        }

        public string AccountNumber
        {
            get { return accountNumber; }
            set { Set(() => AccountNumber, ref accountNumber, value); }
        }     

        public string Address
        {
            get { return address; }
            set { Set(() => Address, ref address, value); }
        }

        public string UnitNumber
        {
            get { return unitNumber; }
            set { Set(() => UnitNumber, ref unitNumber, value); }
        }

        public string PaymentBalance
        {
            get { return paymentBalance; }
            set
            {              
				if (!string.IsNullOrEmpty(value))
				{
					double valueToConvert = Convert.ToDouble(value);

					if (valueToConvert >= 0)
						Set(() => PaymentBalance, ref paymentBalance, $"{""}${Math.Abs(Convert.ToDouble(value))}");
					else
						Set(() => PaymentBalance, ref paymentBalance, $"{"-"}${Math.Abs(Convert.ToDouble(value))}");
				}
				else
                Set(() => PaymentBalance, ref paymentBalance, $"{"$"}{value}");
            }
        }

        private bool isMakePaymentBalanceControlContentVisible;
        public bool IsMakePaymentBalanceControlContentVisible
        {
            get { return isMakePaymentBalanceControlContentVisible; }
            set { Set(() => IsMakePaymentBalanceControlContentVisible, ref isMakePaymentBalanceControlContentVisible, value); }
        }

        public bool IsAccountsPickerIconVisible
		{
			get { return isAccountsPickerIconVisible; }
			set { Set(() => IsAccountsPickerIconVisible, ref isAccountsPickerIconVisible, value); }
		}

		private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
		/// <summary>
		/// Gets or sets a collection of Accounts
		/// </summary>
		public ObservableCollection<AccountInfo> Accounts
		{
			get => accounts;
			set
			{
				Set(ref accounts, value);
			}
		}

		public AccountInfo SelectedAccount
		{
			get => selectedAccount;
			set
			{
				// Set returns true only when the value differs, so assigning the same account
				// again does not reload. The task is not awaited: the setter returns at once, and
				// the task handles its own errors.
				if (Set(ref selectedAccount, value))
				{
					ContractAccountSelectionChangedAsync(value).ConfigureAwait(false);	
				}
			}
		}

		private bool ebillStatus;
		public bool EbillStatus
		{
			get => ebillStatus;
			set
			{
				Set(ref ebillStatus, value);
			}
		}

		private string statusMessage;
		public string StatusMessage
		{
			get { return statusMessage; }
			set { Set(() => StatusMessage, ref statusMessage, value); }
		}

		private string ebillbuttonText;
		public string EbillButtonText
		{
			get { return ebillbuttonText; }
			set { Set(() => EbillButtonText, ref ebillbuttonText, value); }
		}

		private string email;
		public string Email
		{
			get { return email; }
			set { Set(() => Email, ref email, value); }
		}
		public RelayCommand<object> EnrollUnenrollCommand { get; set; }
		public RelayCommand<object> TapAccountsDropDownIcon { get; set; }

		/// <summary>
		/// Set opposite to IsEligibleNotForChangeBillDueDate after each eligibility response; both
		/// become false once a change is confirmed.
		/// </summary>
		private bool isEligibleForChangeBillDueDate;
		public bool IsEligibleForChangeBillDueDate
		{
			get
			{
				return isEligibleForChangeBillDueDate;
			}
			set
			{
				Set(ref isEligibleForChangeBillDueDate, value);
			}
		}

		private bool isEligibleNotForChangeBillDueDate;
		public bool IsEligibleNotForChangeBillDueDate
		{
			get
			{
				return isEligibleNotForChangeBillDueDate;
			}
			set
			{
				Set(ref isEligibleNotForChangeBillDueDate, value);
			}
		}

		private ObservableCollection<string> eligibleDateRanges;
		public ObservableCollection<string> EligibleDateRanges
		{
			get { return eligibleDateRanges; }
			set { Set(ref eligibleDateRanges, value); }
		}

		private bool isEligibleToEnroll;
		public bool IsEligibleToEnroll
		{
			get { return isEligibleToEnroll; }
			set { Set(ref isEligibleToEnroll, value); }
		}

		private bool shouldDisplayEmail;
		public bool ShouldDisplayEmail
		{
			get { return shouldDisplayEmail; }
			set { Set(ref shouldDisplayEmail, value); }
		}

		private bool shouldDisplayEnrollmentMessageText;
		public bool ShouldDisplayEnrollmentMessageText
		{
			get { return shouldDisplayEnrollmentMessageText; }
			set { Set(ref shouldDisplayEnrollmentMessageText, value); }
		}

		private bool isRequestChangeButtonEnabled;
		public bool IsRequestChangeButtonEnabled
		{
			get
			{
				return isRequestChangeButtonEnabled;
			}
			set
			{
				Set(ref isRequestChangeButtonEnabled, value);
			}
		}

		private string selectedDateRange;
		public string SelectedDateRange
		{
			get { return selectedDateRange; }
			set
			{
				// A non-empty choice enables the request button; clearing the choice disables it.
				Set(ref selectedDateRange, value);
				if (!String.IsNullOrEmpty(value))
					IsRequestChangeButtonEnabled = true;
				else
					IsRequestChangeButtonEnabled = false;
			}
		}

		/// <summary>
		/// Becomes true after a successful change request; the next eligibility check sets it back
		/// to false.
		/// </summary>
		private bool isChangeBillDueDateConfirmed;
		public bool IsChangeBillDueDateConfirmed
		{
			get
			{
				return isChangeBillDueDateConfirmed;
			}
			set
			{
				Set(ref isChangeBillDueDateConfirmed, value);
			}
		}

		public ICommand TapRequestChange { get; set; }

		private string nextStatementDueDate;
		public string NextStatementDueDate
		{
			get { return nextStatementDueDate; }
			set { Set(ref nextStatementDueDate, value); }
		}

		private string currentDueDate;
		public string CurrentDueDate
		{
			get { return currentDueDate; }
			set { Set(ref currentDueDate, value); }
		}

		public BillSettingsViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, 
			IAccountService accountService, ICustomerService customerService, IAppManager appManager, IInteractionRecord interactionRecord)
            : base(navigationService, dialogService)
        {
			this.appManager = appManager;		
			this.accountService = accountService;
			this.customerService = customerService;
			this.interactionRecord = interactionRecord;

			// Each command wraps an async method in an async lambda; the called methods catch
			// their own exceptions.
			TapRequestChange = new RelayCommand(async () =>
			{

				await OnRequestChangeAsync();
			});

			EnrollUnenrollCommand = new RelayCommand<object>(async (obj) =>
			{				
				await NavigateToSignUpOrOptOutAsync(obj);
			});

			TapAccountsDropDownIcon = new RelayCommand<object>((obj) =>
			{
				ExecuteTapAccountsDropDownIcon(obj);
			});
			// Another page can publish an account under this message; assigning it through the
			// setter starts the same reload as a picker choice.
			MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", account =>
			{
				this.SelectedAccount = account;
			});
		}

		/// <summary>
		/// Loads the page, then checks due-date eligibility once more for the current
		/// AccountNumber; that check does nothing while AccountNumber is empty.
		/// </summary>
		public override async Task OnAppearingAsync()
		{
			await base.OnAppearingAsync();
			await OnLoadInitializerAsync();
			await CheckEligibilityForChangeBillDueDate();
		}

		public async Task OnRequestChangeAsync()
		{
			try
			{
				// SelectedDateRange comes from EligibleDateRanges, where each entry is Fromdate +
				// "-" + Todate, so the first two parts are that range's bounds; e.g. an entry
				// "A-B" sends "A" and "B".
				string[] splitArray = SelectedDateRange.Split(new char[] { '-' });

				ChangeBillDueDateConfirmationResponse response = await accountService.ChangeBillDueDateForSelectedContractAccount(AccountNumber, splitArray[0], splitArray[1]);

				// Success alone is not enough: without a new due date, the generic error shows. On
				// success both eligibility panels hide so only the confirmation shows, and the
				// change is recorded with the old and new dates.
				if (response.success && response.nextStatementDueDate != null)
				{
					NextStatementDueDate = Convert.ToDateTime(response.nextStatementDueDate).ToString("MM/dd/yyyy");
					IsChangeBillDueDateConfirmed = true;
					IsEligibleForChangeBillDueDate = false;
					IsEligibleNotForChangeBillDueDate = false;

					await interactionRecord.CreateAsync(new Models.Account.AccountInteractionRecord { InteractionType = InteractionType.BillDueDateChange, Tokens = new Dictionary<string, string> {
						{ "CurrentDueDate", CurrentDueDate },
						{ "NewDueDate", NextStatementDueDate }
					}});

					// Returning here skips the failure dialog below.
					return;
				}

				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
			}
			catch (HttpRequestExceptionEx ex)
			{
				// The server's error text is preferred; the generic message is the fallback.
				await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "", "", null);

			}
			catch (Exception ex)
			{
				App.Telemetry.Error(ex, GetType(), "OnRequestChangeAsync");

				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);

			}
		}

		public async Task CheckEligibilityForChangeBillDueDate()
		{
			try
			{
				if (!string.IsNullOrEmpty(AccountNumber))
				{
					var response = await accountService.GetChangeBillDueDateEligibility(AccountNumber);

					// The collection is replaced before it is filled, so a previous account's
					// ranges never remain; a null response leaves it empty and the visibility
					// flags unchanged.
					lock (lockerObject)
					{
						EligibleDateRanges = new ObservableCollection<string>();

						if (response != null)
						{
							if (response.isEligible)
							{
								IsEligibleForChangeBillDueDate = true;
								IsEligibleNotForChangeBillDueDate = false;
								IsChangeBillDueDateConfirmed = false;
								// An eligible account with no ranges still shows the eligible
								// panel, with an empty list.
								if (response.eligibleDateRanges?.Count > 0)
								{
									for (int i = 0; i < response.eligibleDateRanges.Count; i++)
									{
										EligibleDateRanges.Add(response.eligibleDateRanges[i].Fromdate + "-" + response.eligibleDateRanges[i].Todate);
									}
								}
							}
							else
							{
								IsEligibleForChangeBillDueDate = false;
								IsEligibleNotForChangeBillDueDate = true;
								IsChangeBillDueDateConfirmed = false;
							}
						}
					}
				}
			}
			catch (HttpRequestExceptionEx ex)
			{
				// This method has no finally block, so each catch clears the indicator itself.
				IsActivityInProgress = false;
				await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "Error");
			}
			catch (Exception ex)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
				App.Telemetry.Error(ex, GetType(), "CheckEligibilityForChangeBillDueDate");
			}
		}

		/// <summary>
		/// Eligibility is checked first, then the current due date is loaded, the same order the
		/// load paths use.
		/// </summary>
		private async Task IntialiseChangeBillDueDateEligibilityAsync()
		{
			await CheckEligibilityForChangeBillDueDate();
			await GetCurrentDueDate();
		}

		private async Task GetCurrentDueDate()
		{
			IsActivityInProgress = true;

			try
			{			
				StatementDetailResponse response = await accountService.GetStatementDetailAsync(AccountNumber.ToString());

				if (response != null)
				{
					// A null or DateTime.MinValue due date becomes an empty string, otherwise the
					// date is formatted as MM/dd/yyyy. A null statementDetail throws here and
					// reaches the general catch, which only logs.
					CurrentDueDate = (response?.statementDetail.statementDueDate != null &&
									response?.statementDetail.statementDueDate != DateTime.MinValue) ? response?.statementDetail.statementDueDate.ToString("MM/dd/yyyy") : string.Empty;
					// NextStatementDueDate starts as the current date, so the page shows the
					// existing date until a change is confirmed.
					NextStatementDueDate = currentDueDate;
				}
			}
			catch (HttpRequestExceptionEx ex)
			{
				await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
			}
			catch (Exception ex)
			{
				App.Telemetry.Error(ex, GetType(), "GetCurrentDueDate");
			}
			finally
			{
				// This clears the indicator without checking the load or status flags that
				// GetStatusAsync and OnLoadInitializerAsync check.
				IsActivityInProgress = false;
			}
		}

		/// <summary>
		/// Pull-to-refresh passes useCache false; that marks the user as refreshing and asks
		/// GetProfileInfoAsync for fresh profile data. The account list request takes the same
		/// arguments either way.
		/// </summary>
		public async Task OnLoadInitializerAsync(bool useCache = true)
		{
			try
			{
				// The connection state is mapped to resource strings and compared. When offline,
				// an alert shows and the method returns, but the finally block below still runs
				// and resets the flags.
				if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
				{
					await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
					return;
				}

				IsActivityInProgress = true;
				IsOnloadInitializerRunning = true;

				// Failures in the name lookup are logged and swallowed so the account load goes
				// on; a fetched name is cached in Settings and reused on later loads.
				try
				{
					if (string.IsNullOrEmpty(Settings.UserFullName))
					{
						CustomerNameResponse customerNameResponse = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, true);
						AccountName = customerNameResponse?.FullName;
						Settings.UserFullName = AccountName;
					}
					else
						AccountName = Settings.UserFullName;

				}
				catch (Exception e)
				{
					App.Telemetry.Error(e, GetType(), "OnLoadInitializerAsync");
				}

				AccountsResponse accountsResponse = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, true);

				if (accountsResponse?.Accounts?.Count > 0)
				{
					// The picker icon shows only when there is more than one account to choose
					// from.
					if (accountsResponse.Accounts.Count > 1)
					{
						IsAccountsPickerIconVisible = true;
					}
					else
					{
						IsAccountsPickerIconVisible = false;
					}

					var accountsNew = new ObservableCollection<AccountInfo>();
					foreach (var account in accountsResponse.Accounts)
					{
						accountsNew.Add(account);
					}

					// The collection is replaced only when the count differs or a new account
					// number is missing from the current list; e.g. current {A, B} and new {B, A}
					// keeps the existing collection, so the bound picker is not reset.
					if (accountsNew.Count != Accounts.Count || !accountsNew.All(q => Accounts.Any(p => p.AccountNumber == q.AccountNumber)))
						Accounts = accountsNew;

					var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();

					var isAccExist = false;
					// Account numbers are compared after trimming; a stored account that is no
					// longer in the list counts as absent.
					if (lastViewedAccount != null && accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
					{
						isAccExist = true;
					}

					// Falls back to the first account and stores it, so later loads find a last
					// viewed account that exists.
					if (lastViewedAccount == null || !isAccExist)
					{
						lastViewedAccount = Accounts.FirstOrDefault();
						appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
					}

					if (!useCache)
						IsUserRefreshing = true;

					currentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);

					// A different account goes through the setter, which starts the selection
					// task. An equal one would not fire the setter, so the same three loads run
					// here directly.
					if (SelectedAccount?.AccountNumber != lastViewedAccount?.AccountNumber)
						SelectedAccount = lastViewedAccount;
					else
					{
						await GetStatusAsync(AccountNumber.Trim(), false);
						await CheckEligibilityForChangeBillDueDate();
						await GetCurrentDueDate();
					}
					appManager.IsUserNavigatingThroughSpecificContractAccount = true;

					// Subscribers hear of the account list only after the selection has been set
					// or refreshed.
					MessagingCenter.Send(this, "AccountsChanged");
				}

			}
			catch (HttpRequestExceptionEx ex)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
				return;
			}
			catch (Exception ex)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
				App.Telemetry.Error(ex, GetType(), "OnLoadInitializerAsync");
				return;
			}
			finally
			{
				// If GetStatusAsync is still running, for example from the unawaited selection
				// task, the indicator stays on. Its own finally turns it off later, because the
				// load flag is cleared on the next line.
				if (isGetStatusExecuting)
					IsActivityInProgress = true;
				else
					IsActivityInProgress = false;

				IsOnloadInitializerRunning = false;
			}
		}


		public override async Task OnRefreshed()
		{
			// The flag is set before the load and cleared after it; OnLoadInitializerAsync(false)
			// also sets it to true. The load handles its own errors, so this catch sees only what
			// escapes it.
			IsUserRefreshing = true;

			try
			{
				await OnLoadInitializerAsync(false);
			}
			catch (Exception ex)
			{
				App.Telemetry.Error(ex, GetType(), "OnRefreshed");
				await ShowAlertDialog("We had a problem fetching the data. Please try again.");
			}

			IsUserRefreshing = false;
		}

		public void ResetPage(string type)
		{
			try
			{				
				// The selection-change caller passes "AccountsSelectionChange", which keeps every
				// field. Any other value clears the shown details and the account list. A null
				// type throws on Trim and is only logged.
				if (!string.Equals(type.Trim(), "AccountsSelectionChange"))
				{
					AccountName = string.Empty;
					AccountNumber = string.Empty;
					Address = string.Empty;
					UnitNumber = string.Empty;
					Email = string.Empty;
					Accounts.Clear();
					PaymentBalance = string.Empty;
					StatusMessage = string.Empty;
					EbillButtonText = string.Empty;
				}
			}
			catch (Exception ex)
			{
				App.Telemetry.Error(ex, GetType(), "ResetPage");
			}
		}


		public async Task ContractAccountSelectionChangedAsync(AccountInfo value)
		{
			// Selections that arrive while one is in progress return at once without loading their
			// details.
			if (IsContractAccountChangedInProgress)
				return;

			try
			{
				IsContractAccountChangedInProgress = true;
				if (value != null)
				{
					IsActivityInProgress = true;
					
					// This call keeps all fields, because ResetPage ignores this type.
					ResetPage("AccountsSelectionChange");
					// Stored before the loads, so the next OnLoadInitializerAsync selects this
					// account again.
					appManager.SaveLastViewedAccountToLocalDB(value);
					appManager.IsUserNavigatingThroughSpecificContractAccount = true;
					AccountNumber = value.AccountNumber.Trim();
					Address = value.unFormattedAddress?.line_1?.Trim();
					UnitNumber = value.UnitNumberDescription;
					await GetStatusAsync(AccountNumber.Trim(), false);
					await CheckEligibilityForChangeBillDueDate();
					await GetCurrentDueDate();
				}
			}
			catch (HttpRequestExceptionEx)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
			}
			catch (Exception ex)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
				App.Telemetry.Error(ex, GetType(), "ContractAccountSelectionChangedAsync");
			}
			finally
			{
				IsContractAccountChangedInProgress = false;
				// A null selection never turned the indicator on, so it is left as it is.
				if (value != null)
				{
					IsActivityInProgress = false;
				}
			}
		}


		public async Task GetStatusAsync(string accountNumber, bool useCache = false)
		{
			IsGetStatusExecuting = true;
			IsActivityInProgress = true;

			try
			{
				AccountInfo accDetails = await accountService.GetAccountDetailsAsync(accountNumber, App.Locator.CredentialsService.AuthToken, false);

				if (accDetails != null)
				{
					// Only a non-null consolidator updates EbillStatus and the view; otherwise the
					// status fields keep their current values.
					if (accDetails?.billConsolidator != null)
					{
						billConsolidator = accDetails.billConsolidator;
						EbillStatus = accDetails.Ebill;

						try
						{
							// setupView reads currentProfile, so the email line depends on the
							// profile that OnLoadInitializerAsync loaded.
							setupView(billConsolidator);
						}
						catch (HttpRequestExceptionEx ex)
						{
							Console.WriteLine(ex.Message);
						}
					}
				}

			}
			catch (HttpRequestExceptionEx ex)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "Error");
				return;
			}
			catch (Exception ex)
			{
				IsActivityInProgress = false;
				await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
				App.Telemetry.Error(ex, GetType(), "GetStatusAsync");
				return;
			}
			finally
			{
				// Leaves the indicator on while OnLoadInitializerAsync is still running; that
				// method's finally turns it off. The catch blocks return, but this block still
				// runs.
				if (isOnloadInitializerRunning)
					IsActivityInProgress = true;
				else
					IsActivityInProgress = false;

				IsGetStatusExecuting = false;
			}
		}

		/// <summary>
		/// Maps the consolidator value to the status text and to whether the enroll button, the
		/// email line and the enrollment message show. The email value shows the unenroll button
		/// and the profile email, and the empty value shows the enroll button. The remaining four
		/// values hide the button and show the message, and any other value changes nothing here.
		/// </summary>
		public void setupView(string billConsolidator)
		{
			switch (billConsolidator)
			{
				case "DALSALIN Email":
					StatusMessage = AppResources.StatusMessageEnrolledText;
					EbillButtonText = AppResources.EbillButton_UnenrollText;
					// Email keeps its previous text when the profile or its address is missing.
					if (currentProfile != null && currentProfile.EmailAddress != null)
						Email = $"Email: {currentProfile.EmailAddress}";
					CustomizeEnrollingView(showButton: true, showEmail: true, showEnrollmentMessage: false);
					break;

				case "":
					StatusMessage = AppResources.StatusMessageUnenrolledText;
					EbillButtonText = AppResources.EbillButton_EnrollText;
					CustomizeEnrollingView(showButton: true, showEmail: false, showEnrollmentMessage: false);
					break;

				case "Doxo":
					StatusMessage = AppResources.StatusMessageEnrolledDoxoText;
					CustomizeEnrollingView(showButton: false, showEmail: false, showEnrollmentMessage: true);
					break;

				case "Fiserv":
					StatusMessage = AppResources.StatusMessageEnrolledBankText;
					CustomizeEnrollingView(showButton: false, showEmail: false, showEnrollmentMessage: true);
					break;

				case "Fiserv & Doxo":
					StatusMessage = AppResources.StatusMessageEnrolledBankAndDoxoText;
					CustomizeEnrollingView(showButton: false, showEmail: false, showEnrollmentMessage: true);
					break;
				case "DALSALIN Email & Doxo":
					StatusMessage = AppResources.StatusMessageEnrolledDALSALINAndDoxoText;
					CustomizeEnrollingView(showButton: false, showEmail: false, showEnrollmentMessage: true);
					break;
			}
		}

		private void CustomizeEnrollingView(bool showButton, bool showEmail, bool showEnrollmentMessage)
		{
			// IsEligibleToEnroll controls whether the enroll or unenroll button shows.
			IsEligibleToEnroll = showButton;
			ShouldDisplayEmail = showEmail;
			ShouldDisplayEnrollmentMessageText = showEnrollmentMessage;
		}

		public void ExecuteTapAccountsDropDownIcon(object obj)
		{
			try
			{
				// The command parameter must be the Picker itself, and focusing it opens its list.
				// Any other parameter throws here and is only logged.
				var picker = (Picker)obj;
				picker.Focus();
			}
			catch (Exception ex)
			{
				App.Telemetry.Error(ex, GetType(), "ExecuteTapAccountsDropDownIcon");
			}
		}

		private async Task NavigateToSignUpOrOptOutAsync(object obj)
        {
			try
			{
				IsActivityInProgress = true;
				// The parameter is unboxed as a bool: false opens the enroll page and true the
				// unenroll page. A null or non-bool parameter throws and is only logged.
				if (!(bool)obj)
				{
					await navigationService.NavigateToAsync("EbillEnrollPage");
				}
				else
				{
					await navigationService.NavigateToAsync("EbillUnenrollPage");
				}
			}
			catch (Exception ex)
			{
				App.Telemetry.Error(ex, GetType(), "NavigateToSignUpOrOptOutAsync");
			}
			finally
			{
				IsActivityInProgress = false;
			}
        }        
    }
}
