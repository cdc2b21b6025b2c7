/*
 * Requires one of two mutually exclusive acknowledgements about leased equipment before
 * continuing. Turning either switch on turns the other off, and IsNextEnabled is true only while
 * one of them is on. OnLoadInitializePageValues builds a text list of lease types and amounts from
 * the static LeasedServiceAvailabilityValidation.InstallationWithLeaseAmount and shows it only
 * when that list has items. Next copies both choices to StopServiceManager and goes to date
 * selection.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validation;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceLeasedEquipmentViewModel : ExtendedViewModelBase
    {
        #region local variables

        private bool isIWillPayDepreciatedValues;
        private bool isIWillConsultRealtor;
        private string depreciatedAmount;
        private bool isDepreciatedAmount;
        private bool isNextEnabled;

        #endregion

        #region constructor

        public StopServiceLeasedEquipmentViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            this.OnTapNext = new RelayCommand(async () => await this.ExecuteOnTapNextAsync().ConfigureAwait(false));
            // Both switches start false here, so next starts disabled.
            this.CheckNextButtonEnabledState();
        }

        /// <summary>
        /// Gets the action when next is tapped.
        /// </summary>
        public RelayCommand OnTapNext { get; set; }

        /// <summary>
        /// Depreciated Value ->I WILL PAY THE DEPRECIATED VALUE TO DALSALIN AT TIME OF MY FINAL BILL.
        /// </summary>
        public bool IsIWillPayDepreciatedValues
        {
            get => isIWillPayDepreciatedValues;
            set
            {
                this.Set(ref this.isIWillPayDepreciatedValues, value);
                // Only switching on affects the other option; switching off just recomputes the
                // next state.
                if (value)
                {
                    // Setting this true turns IsIWillConsultRealtor false through its setter,
                    // which sees false, skips its own switch check and recomputes next; the nested
                    // calls therefore end after one level.
                    CheckStatusOfSwitch(nameof(IsIWillPayDepreciatedValues));
                }
                this.CheckNextButtonEnabledState();
            }
        }

        /// <summary>
        /// Depreciated Value ->I WILL CONSULT A REALTOR ON HOW THE STOP SERVICE REQUEST WILL IMPACT THE SALE.
        /// </summary>
        public bool IsIWillConsultRealtor
        {
            get => isIWillConsultRealtor;
            set
            {
                this.Set(ref this.isIWillConsultRealtor, value);
                if (value)
                {
                    CheckStatusOfSwitch(nameof(IsIWillConsultRealtor));
                }
                this.CheckNextButtonEnabledState();
            }
        }

        /// <summary>
        /// Depreciated values.
        /// </summary>
        public string DepreciatedAmount
        {
            get => depreciatedAmount;
            set => this.Set(ref this.depreciatedAmount, value);
        }

        /// <summary>
        /// To handle Depreciated value visibility.
        /// </summary>
        public bool IsDepreciatedAmount
        {
            get => isDepreciatedAmount;
            set => this.Set(ref this.isDepreciatedAmount, value);
        }

        /// <summary>
        /// To handle visiablity of next button.
        /// </summary>
        public new bool IsNextEnabled
        {
            // Declared with new, so it hides the base member; code using the base type reads the
            // base value.
            get => isNextEnabled;
            set => this.Set(ref this.isNextEnabled, value);
        }

        /// <summary>
        /// Onload method init values in page
        /// </summary>
        public void OnLoadInitializePageValues()
        {
            // Starts from empty so that loading the page again does not append the same leases
            // twice.
            DepreciatedAmount = string.Empty;
            var list = LeasedServiceAvailabilityValidation.InstallationWithLeaseAmount;
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Each lease adds, e.g., "Lease Type: X  Lease Amount: $" plus the amount's
                    // ToString text, followed by two blank-line breaks.
                    DepreciatedAmount += $"Lease Type: " + item.LeaseType + $"  Lease Amount: ${item.LeaseAmount.ToString()}" + System.Environment.NewLine + System.Environment.NewLine;
                }
                IsDepreciatedAmount = true;
            }
            else
            {
                IsDepreciatedAmount = false;
            }
            this.CheckNextButtonEnabledState();
        }

        #endregion

        #region private methods

        public async Task ExecuteOnTapNextAsync()
        {
            StopServiceManager.StopServiceManagerInstance.LeasedServicesDueAmountPaymentModeWillPayDepreciatedValues = this.IsIWillPayDepreciatedValues;
            StopServiceManager.StopServiceManagerInstance.LeasedServicesDueAmountPaymentModeWillConsultRealtor = this.IsIWillConsultRealtor;
            await navigationService.NavigateToAsync("StopServiceDateSelectionPage");
        }

        /// <summary>
        /// Resets the page content.
        /// </summary>
        public void ResetContent()
        {
            // Resetting through the setters also runs the switch logic; with both false the next
            // state is already false before the explicit set below.
            this.IsIWillPayDepreciatedValues = false;
            this.IsIWillConsultRealtor = false;
            this.DepreciatedAmount = string.Empty;
            this.IsDepreciatedAmount = false;
            this.IsNextEnabled = false;
        }

        /// <summary>
        /// Check depreciated values radio button status.
        /// </summary>
        private void CheckStatusOfSwitch(string propertyName)
        {
            // Matches the nameof values passed by the two setters; any other name does nothing.
            if (propertyName.Equals("IsIWillPayDepreciatedValues"))
            {
                if (this.IsIWillConsultRealtor)
                {
                    this.IsIWillConsultRealtor = false;
                }
            }
            else if (propertyName.Equals("IsIWillConsultRealtor"))
            {
                if (this.IsIWillPayDepreciatedValues)
                {
                    this.IsIWillPayDepreciatedValues = false;
                }
            }
        }

        /// <summary>
        /// Check when to enable next button.
        /// </summary>
        private void CheckNextButtonEnabledState()
        {
            // Next is enabled when at least one option is on; the switch logic keeps it to at most
            // one.
            if (this.IsIWillConsultRealtor || this.IsIWillPayDepreciatedValues)
            {
                this.IsNextEnabled = true;
            }
            else
            {
                this.IsNextEnabled = false;
            }
        }

        #endregion
    }
}
