/*
 * Marks activity as in progress from construction, then on appearing awaits the base appearing
 * logic before setting the GPS position.
 */
using System;
using DALSALIN.Mobile.Interfaces;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;


namespace DALSALIN.Mobile.ViewModels
{
    public class AppStartupViewModel : ExtendedViewModelBase
    {
        public AppStartupViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService) :
            base(navigationService, dialogService)
        {
            // Set in the constructor, so the flag is already true before the page first appears.
            IsActivityInProgress = true;
        }
        public async override Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            await App.Locator.Helper.SetGpsPosition();
        }
    }
}
