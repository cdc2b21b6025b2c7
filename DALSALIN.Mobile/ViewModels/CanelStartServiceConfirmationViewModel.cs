/*
 * Backs the page shown after a start of service is cancelled. Its SubmitCommand sends the user to
 * the ManageMyPremisesPage route.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class CanelStartServiceConfirmationViewModel : ExtendedViewModelBase
    {
        public CanelStartServiceConfirmationViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            :base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            // The lambda awaits the navigation task so that errors surface inside the command's
            // async body.
            this.SubmitCommand = new Command(async () => await NavigateBackToManagePremisesPageAsync());
        }

        public System.Windows.Input.ICommand SubmitCommand { get; set; }

        public async Task NavigateBackToManagePremisesPageAsync()
        {
            await navigationService.NavigateToAsync("ManageMyPremisesPage");
        }
    }
}
