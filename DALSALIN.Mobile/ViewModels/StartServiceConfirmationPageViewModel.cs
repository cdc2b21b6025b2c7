/*
 * View model for a confirmation page that exposes a contract account number, a security deposit
 * string and its visibility flag as bindable properties, plus tap commands. All five tap commands
 * share one handler that opens the configured web site URL through the injected helper. The home
 * command initializes the premises view model through App.Locator, then navigates to "HomePage",
 * and logs any failure to telemetry.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.ViewModels
{
    public class StartServiceConfirmationPageViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Injected helper, used only to open the web site URL when a tap command runs.
        /// </summary>
        private Interfaces.IHelper helper;

        public StartServiceConfirmationPageViewModel(Interfaces.IDalsalinNavigationService navigationService, IDialogService dialogService, Interfaces.IHelper helper) : base(navigationService, dialogService)
        {
            this.helper = helper;

            // The command's lambda awaits the method that catches and logs its own exceptions, so
            // errors do not escape the command.
            NavigateToHome = new RelayCommand(async () =>
            {
                await ExecuteNavigateToHome();
            });

            TapAutoPayCommand = new RelayCommand(async () =>
            {
                await OnTapAutoPayAsync();
            });
            // The online bill pay, ATF, guarantor and organization LOC commands call the same
            // handler as auto pay, so each tap opens the same URL.
            TapOnlineBillPayCommand = new RelayCommand(async () =>
            {
                await OnTapAutoPayAsync();
            });

            TapAtfCommand = new RelayCommand(async () =>
            {
                await OnTapAutoPayAsync();
            });

            TapGuarantorCommand = new RelayCommand(async () =>
            {
                await OnTapAutoPayAsync();
            });

            TapOrganizationLOCCommand = new RelayCommand(async () =>
            {
                await OnTapAutoPayAsync();
            });
        }

        /// <summary>
        /// Has no try/catch, so a failure from OpenUrlAsync surfaces inside the calling command's
        /// async lambda.
        /// </summary>
        async Task OnTapAutoPayAsync()
        {
            await helper.OpenUrlAsync(GlobalSetting.Instance.DALSALINWebSiteUrl);
            await Task.FromResult(0);
        }


        public async Task ExecuteNavigateToHome()
        {
            // If OnLoadInitializer throws, navigation is skipped and the exception is only logged
            // with this type and method name.
            try
            {
                await App.Locator.ManageMyPremises.OnLoadInitializer(false);
                await navigationService.NavigateToAsync("HomePage");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteNavigateToHome));
            }
        }

        public RelayCommand NavigateToHome { get; set; }
        public RelayCommand TapAutoPayCommand { get; set; }
        public RelayCommand TapOnlineBillPayCommand { get; set; }
        public RelayCommand TapAtfCommand { get; set; }
        public RelayCommand TapGuarantorCommand { get; set; }
        public RelayCommand TapOrganizationLOCCommand { get; set; }


        private string contractAccountNumber;
        public string ContractAccountNumber
        {
            get => contractAccountNumber;
            set
            {
                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                Set(ref contractAccountNumber, value);
            }
        }

        private string securityDeposit;
        public string SecurityDeposit
        {
            get => securityDeposit;
            set
            {
                Set(ref securityDeposit, value);
            }
        }

        private bool isSecurityDepositVisible;
        public bool IsSecurityDepositVisible
        {
            get => isSecurityDepositVisible;
            set
            {
                Set(ref isSecurityDepositVisible, value);
            }
        }
    }
}
