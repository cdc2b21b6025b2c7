/*
 * Drives the payment-arrangement cancellation confirmation page. On appearing it attaches itself
 * to the shared account-info control and to the balance panel, then loads data. Loading checks
 * connectivity, initialises the account control for the arrangement's account number, and fetches
 * the profile to fill the panel's logged-in email. PAAccountBalanceViewModel and ArrangementModel
 * are read without null checks, so they must be assigned before the page appears.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.ViewModels
{
    public class PACancellationConfirmationViewModel : ExtendedViewModelBase, IPACancellationConfirmationViewModel
    {
        private ICustomerService customerService;

        public PACancellationConfirmationViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountInfoControlViewModel accountInfoControlViewModel, ICustomerService customerService) : base(navigationService, dialogService)
        {
            this.customerService = customerService;
            AccountInfoControlViewModel = accountInfoControlViewModel;
        }

        public IAccountInfoControlViewModel AccountInfoControlViewModel { get; set; }
        public IPAAccountBalanceViewModel PAAccountBalanceViewModel { get; set; }
        public ArrangementModel ArrangementModel { get; set; }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // The child view models are attached before loading so they can use this page's
            // spinner and dialogs.
            AccountInfoControlViewModel.CurrentPageOnAppearing(this);
            PAAccountBalanceViewModel.OnAppearing(this);
            await OnLoadInitializerAsync(true);
        }

        public override Task OnDisappearingAsync()
        {
            AccountInfoControlViewModel.CurrentPageOnDisappearing();
            // Detaching the balance panel means its make-payment command has no parent once the
            // page is gone.
            PAAccountBalanceViewModel.Ondisappering();
            return base.OnDisappearingAsync();
        }

        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            try
            {
                // Maps the connection flag to a resource string and compares it against the
                // offline value; when offline, an alert is shown and nothing is loaded.
                var networkState = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (networkState == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                IsActivityInProgress = true;
                // The arrangement's account number is passed, so the control loads that specific
                // account.
                await AccountInfoControlViewModel.InitializeControl(useCache, ArrangementModel.AccountNumber);
                await GetProfile(useCache);
                IsActivityInProgress = false;
            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitializerAsync));
            }
        }

        public async Task GetProfile(bool useCache = true)
        {
            try
            {
                ProfileInfo profileInfo = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                // A null profile leaves the email null.
                PAAccountBalanceViewModel.LoggedInEmail = profileInfo?.EmailAddress;
            }
            catch (HttpRequestExceptionEx ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(GetProfile));
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(GetProfile));
            }
        }
    }
}
