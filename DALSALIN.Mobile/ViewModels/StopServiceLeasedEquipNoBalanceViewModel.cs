/*
 * Backs the leased-equipment page used when there is no balance to pay. It keeps an agree-terms
 * flag and a depreciation-letter overlay that two commands open and close. The next command goes
 * to date selection and does not read IsAgreeTerms. ResetContent clears both flags.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceLeasedEquipNoBalanceViewModel : ExtendedViewModelBase
    {
        #region local variables

        private bool isAgreeTerms;
        private bool isDepreciationletterVisible;

        #endregion

        #region constructor

        public StopServiceLeasedEquipNoBalanceViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            this.OnTapNext = new RelayCommand(async () => await this.ExecuteOnTapNextAsync().ConfigureAwait(false));
            this.OnTapDepreciationLetter = new RelayCommand(() => this.ExecuteOnTapDepreciationLetter());
            this.OnTapCloseDepreciationletter = new RelayCommand(() => this.ExecuteOnTapCloseDepreciationletter());
        }

        /// <summary>
        /// Gets the action when next is tapped.
        /// </summary>
        public RelayCommand OnTapNext { get; set; }

        /// <summary>
        /// Gets neccessary action when depreciation letter view is clicked
        /// </summary>
        public RelayCommand OnTapDepreciationLetter { get; set; }

        /// <summary>
        /// Gets neccessary action when depreciation letter view is closed.
        /// </summary>
        public RelayCommand OnTapCloseDepreciationletter { get; set; }

        /// <summary>
        /// Bind  I Agree Terms fields.
        /// </summary>
        public bool IsAgreeTerms
        {
            get => isAgreeTerms;
            set
            {
                this.Set(ref this.isAgreeTerms, value);
            }
        }

        /// <summary>
        /// Depreciation Letter visibilitys.
        /// </summary>
        public bool IsDepreciationletterVisible
        {
            get => isDepreciationletterVisible;
            set
            {
                this.Set(ref this.isDepreciationletterVisible, value);
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// No Balance scenario(Lease more than 25 years)
        /// </summary>
        public void ResetContent()
        {
            // Both the overlay and the agreement start off each time the page is reset.
            this.IsDepreciationletterVisible = false;
            this.IsAgreeTerms = false;
        }

        public async Task ExecuteOnTapNextAsync()
        {
            await navigationService.NavigateToAsync("StopServiceDateSelectionPage");
        }

        private void ExecuteOnTapDepreciationLetter()
        {
            // MvvmLight's Set raises no notification for an unchanged value, so this guard only
            // skips a redundant call.
            if (!IsDepreciationletterVisible)
            {
                IsDepreciationletterVisible = true;
            }
        }

        private void ExecuteOnTapCloseDepreciationletter()
        {
            // Closing always sets false, whether or not the letter was open.
            IsDepreciationletterVisible = false;
        }

        #endregion methods
    }
}
