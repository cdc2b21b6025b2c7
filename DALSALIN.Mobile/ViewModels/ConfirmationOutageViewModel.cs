/*
 * Backs the outage confirmation page. It holds the address to display, and ReturnToHomeCommand
 * chooses the destination from whether an auth token is present. ResetPage clears the address so a
 * reused instance does not show the previous report's address.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;

namespace DALSALIN.Mobile.ViewModels
{
    public class ConfirmationOutageViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Starts as an empty string rather than null, which is the same value ResetPage restores.
        /// </summary>
        private string completeAddress = string.Empty;

        public ConfirmationOutageViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            :base(navigationService, dialogService)
        {
            this.navigationService = navigationService;

            this.ReturnToHomeCommand = new RelayCommand(async () => await this.NavigateToHomeAsync());
        }

        public async System.Threading.Tasks.Task NavigateToHomeAsync()
        {
            // A null or empty token counts as signed out and leads to LandingPage. Any non-empty
            // token leads to HomePage.
            if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
            {
                await navigationService.NavigateToAsync("HomePage");
            }
            else
            {
                await navigationService.NavigateToAsync("LandingPage");
            }
        }

        public void ResetPage()
        {
            this.CompleteAddress = string.Empty;
        }

        public string CompleteAddress
        {
            get => completeAddress;
            set => Set(ref completeAddress, value);
        }

        public System.Windows.Input.ICommand ReturnToHomeCommand { get; set; }
    }
}
