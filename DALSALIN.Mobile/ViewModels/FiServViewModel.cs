/*
 * Has no behaviour beyond setting IsActivityInProgress to true on construction, so its page starts
 * out busy.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;

namespace DALSALIN.Mobile.ViewModels
{
    public class FiServViewModel : ExtendedViewModelBase
    {
        public FiServViewModel(IDalsalinNavigationService navigationService,
            IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            IsActivityInProgress = true;
        }
    }
}
