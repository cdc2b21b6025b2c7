/*
 * Drives the page shown when an account cannot get a payment arrangement, showing account info and
 * an IneligibleReason set from outside. On appearing it attaches itself to the shared account-info
 * control and loads that control after checking connectivity.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.ViewModels
{
	public class PAIneligibleViewModel : ExtendedViewModelBase, IPAIneligibleViewModel
	{
		public PAIneligibleViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountInfoControlViewModel accountInfoControlViewModel) : base(navigationService, dialogService)
		{
			AccountInfoControlViewModel = accountInfoControlViewModel;
			// Hides the control's make-payment balance area for this page, once at construction.
			this.AccountInfoControlViewModel.IsMakePaymentBalanceControlContentVisible = false;
		}

		public IAccountInfoControlViewModel AccountInfoControlViewModel { get; set; }

		private string ineligibleReason;

		public string IneligibleReason
		{
			get => this.ineligibleReason;
			// Set raises change notification, so the bound reason text updates when it is
			// assigned.
			set => Set(ref this.ineligibleReason, value);
		}

		public override async Task OnAppearingAsync()
		{
			await base.OnAppearingAsync();
			AccountInfoControlViewModel.CurrentPageOnAppearing(this);
			await OnLoadInitializer(true);
		}

		public override Task OnDisappearingAsync()
		{
			AccountInfoControlViewModel.CurrentPageOnDisappearing();
			return base.OnDisappearingAsync();
		}

		public async Task OnLoadInitializer(bool useCache = true)
		{
			try
			{
				// Offline shows the connectivity alert and skips loading, without turning on the
				// spinner.
				var networkState = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
				if (networkState == AppResources.NetworkNotConnected)
				{
					await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
					return;
				}

				IsActivityInProgress = true;
				// No account number is passed, unlike the cancellation page, so the control
				// chooses the account itself.
				await AccountInfoControlViewModel.InitializeControl(useCache, null);
				IsActivityInProgress = false;
			}
			catch (Exception ex)
			{
				IsActivityInProgress = false;
				App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitializer));
			}
		}
	}
}
