/*
 * Offers four commands from a service landing screen, and each one navigates to a fixed page key
 * through the navigation service. The view model keeps no state of its own, and each handler only
 * awaits the single navigation call.
 */
using DALSALIN.Mobile.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class StartMoveStopLandingPageViewModel : ExtendedViewModelBase
    {
        #region ctor

        public StartMoveStopLandingPageViewModel(IDalsalinNavigationService navigationService, GalaSoft.MvvmLight.Views.IDialogService dialogService)
           : base(navigationService, dialogService)
        {
            // None of the commands is given a CanExecute check, so all four are always enabled.
            // Each one runs its handler through an async lambda.
            StartServiceCommand = new Command(async () => await OnStartServiceClickedAsync());
            StopServiceCommand = new Command(async () => await OnStopServiceClickedAsync());
            MoveServiceCommand = new Command(async () => await OnMoveServiceClickedAsync());
            ManagePremisesCommand = new Command(async () => await OnManagePremisesServiceClickedAsync());
        }

        #endregion

        #region Methods

        /// <summary>
        /// The handlers are public, so they can be awaited directly as well as run through the
        /// commands.
        /// </summary>
        public async Task OnStartServiceClickedAsync()
        {
            await navigationService.NavigateToAsync("StartServiceLandingPage");
        }

        public async Task OnStopServiceClickedAsync()
        {
            await navigationService.NavigateToAsync("StopServiceLandingPage");
        }

        public async Task OnMoveServiceClickedAsync()
        {
            await navigationService.NavigateToAsync("MoveServiceLanding");
        }
        public async Task OnManagePremisesServiceClickedAsync()
        {
            await navigationService.NavigateToAsync("ManageMyPremisesPage");
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// StartServiceCommand is for Start Service
        /// </summary>
        public Command StartServiceCommand { get; set; }

        /// <summary>
        /// StopServiceCommand is for Stop Service
        /// </summary>
        public Command StopServiceCommand { get; set; }

        /// <summary>
        /// MoveServiceCommand is for Move Service
        /// </summary>
        public Command MoveServiceCommand { get; set; }
        /// <summary>
        /// ManagePremisesCommand is for Manage my premises
        /// </summary>
        public Command ManagePremisesCommand { get; set; }
        #endregion
    }
}
