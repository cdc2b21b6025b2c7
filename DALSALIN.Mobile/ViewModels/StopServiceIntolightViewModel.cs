/*
 * Picks the first page of the stop-service flow. On next, the leased-service validator is asked
 * for the manager's installations that are leased and in the customer's name for the contract
 * account. If there are any, they are handed to CanStopFlowNavigateToNoBalancePage and the leased
 * equipment page opens; otherwise the date selection page opens. Any exception is logged and no
 * navigation happens.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceIntolightViewModel : ExtendedViewModelBase
    {
        private ILeasedServiceAvailabilityValidation leasedServiceAvailabilityValidation;
        /// <summary>
        /// Initializes a new instance of the <see cref="StopServiceIntolightViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="leasedServiceAvailabilityValidation">Leased servcie availability validation instance</param>
        public StopServiceIntolightViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService, ILeasedServiceAvailabilityValidation leasedServiceAvailabilityValidation)
            : base(navigationService, dialogService)
        {
            this.leasedServiceAvailabilityValidation = leasedServiceAvailabilityValidation;
            this.OnTapNext = new RelayCommand(async () => await this.ExecuteOnTapNextAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Gets or sets the action when next is tapped.
        /// </summary>
        public RelayCommand OnTapNext { get; set; }

        /// <summary>
        /// Execute method on tap of next button.
        /// </summary>
        /// <returns>Represents async task.</returns>
        public async Task ExecuteOnTapNextAsync()
        {
            try
            {
                var list = this.leasedServiceAvailabilityValidation.GetInstallationOfLeasedAndInCustomerName(StopServiceManager.StopServiceManagerInstance.Installations, StopServiceManager.StopServiceManagerInstance.ContractAccountID);
                // With the null-conditional, a null list gives a false comparison, so both null
                // and empty lists go to date selection.
                if (list?.Count > 0)
                {
                    // Called with the found installations before navigating; the next page is the
                    // leased equipment page whatever this call yields.
                    this.leasedServiceAvailabilityValidation.CanStopFlowNavigateToNoBalancePage(list);
                    await this.navigationService.NavigateToAsync("StopServiceLeasedEquipmentPage");
                }
                else
                {
                    await this.navigationService.NavigateToAsync("StopServiceDateSelectionPage");
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.ExecuteOnTapNextAsync));
                // The user stays on the current page after a logged failure.
                return;
            }
        }
    }
}
