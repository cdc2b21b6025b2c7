/*
 * Page view model that only forwards the navigation and dialog services to its base class and adds
 * no state or commands of its own.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;

namespace DALSALIN.Mobile.ViewModels
{
    public class EnvironmentSwitchingViewModel : ExtendedViewModelBase
    {
        public EnvironmentSwitchingViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            :base(navigationService, dialogService)
        {          
        }
    }
}
