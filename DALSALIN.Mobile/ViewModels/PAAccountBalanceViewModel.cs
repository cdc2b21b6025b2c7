/*
 * Holds the account-balance panel state (due amount, due date, missed-bill alert, email) shown
 * inside a parent payment-arrangement page, and starts payment authentication when the
 * make-payment button is tapped. The parent page passes itself in through OnAppearing and clears
 * it through Ondisappering. The tap handler reads the selected account from that parent, so the
 * command only works while a parent is attached.
 */
using GalaSoft.MvvmLight.Command;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using System;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
	public class PAAccountBalanceViewModel : GalaSoft.MvvmLight.ObservableObject, IPAAccountBalanceViewModel
	{
		private string dueDate;
		/// <summary>
		/// Starts at double.MinValue rather than zero until a value is assigned.
		/// </summary>
		private double dueAmount = double.MinValue;
		private string formattedDueDate;
		private string missedBillAlert;
		private bool canMakePaymentButtonVisible;
		private string loggedInEmail;
		IDalsalinNavigationService navigationService;
		/// <summary>
		/// The page that hosts this panel; set by OnAppearing, cleared by Ondisappering, and used
		/// by the tap handler for the spinner, alerts and the selected account.
		/// </summary>
		private ExtendedViewModelBase currentParentViewModel;

		public PAAccountBalanceViewModel(IDalsalinNavigationService navigationService)
		{
			this.navigationService = navigationService;
			// The async lambda is fire-and-forget for RelayCommand, so ExecuteTapMakePaymentAsync
			// catches its own exceptions.
			this.TapMakePayment = new RelayCommand(async () => await ExecuteTapMakePaymentAsync());
		}

		public double DueAmount
		{
			get => dueAmount;
			set => Set(ref dueAmount, value);
		}

		public string DueDate
		{
			get => dueDate;
			set
			{
				Set(ref dueDate, value);
				// Keeps FormattedDueDate in step with every assignment; a date string that cannot
				// be parsed gives an empty FormattedDueDate.
				FormattedDueDate = GetFormattedDate(dueDate);
			}
		}

		public string FormattedDueDate
		{
			get => formattedDueDate;
			set => Set(ref formattedDueDate, value);
		}

		public string MissedBillAlert
		{
			get => missedBillAlert;
			set => Set(ref missedBillAlert, value);
		}

		public bool CanMakePaymentButtonVisible
		{
			get => canMakePaymentButtonVisible;
			set => Set(ref canMakePaymentButtonVisible, value);
		}

		public string LoggedInEmail
		{
			get => loggedInEmail;
			set => Set(ref loggedInEmail, value);
		}

		public RelayCommand TapMakePayment { get; set; }

		public void OnAppearing(ExtendedViewModelBase extendedViewModelBase)
		{
			currentParentViewModel = extendedViewModelBase;
		}

		public void Ondisappering()
		{
			currentParentViewModel = null;
		}

		/// <summary>
		/// Parses with the current culture and formats as the full weekday name followed by
		/// month/day/year; the "/" takes the culture's date separator. Any parse failure returns
		/// string.Empty instead of throwing.
		/// </summary>
		public string GetFormattedDate(string dateTime)
		{
			try
			{
				DateTime dueDate = Convert.ToDateTime(dateTime);
				return dueDate.ToString("dddd MM/dd/yyyy");
			}
			catch (Exception)
			{
			}
			return string.Empty;
		}

		public async Task ExecuteTapMakePaymentAsync()
		{
			try
			{
				AccountInfo account = null;
				currentParentViewModel.IsActivityInProgress = true;

				// The account comes from whichever of the two known parent page types is attached;
				// if the parent is the second type, its SelectedAccount is the one used.
				var cancelPageVM = currentParentViewModel as PACancellationConfirmationViewModel;
				if (cancelPageVM != null)
				{
					account = cancelPageVM.AccountInfoControlViewModel.SelectedAccount;
				}

				var arrangementPageVM = currentParentViewModel as CreatePaymentArrangementViewModel;
				if (arrangementPageVM != null)
				{
					account = arrangementPageVM.SelectedAccount;
				}

				// Any other parent type, or no selected account, leaves account null, and the user
				// gets the generic alert.
				if (account == null)
				{
					currentParentViewModel.IsActivityInProgress = false;
					currentParentViewModel.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
					return;
				}

				// The spinner is cleared before authentication starts, so it is not shown while
				// that call runs.
				currentParentViewModel.IsActivityInProgress = false;
				await App.Locator.MakePaymentAuthenticationViewModel.ExecuteAuthenticatePayment(account.AccountNumber);
			}
			catch (Exception ex)
			{
				currentParentViewModel.IsActivityInProgress = false;
				currentParentViewModel.ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
				App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapMakePaymentAsync));
			}
		}
	}
}
