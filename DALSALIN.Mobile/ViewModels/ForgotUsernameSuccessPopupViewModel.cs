/*
 * Backs a popup whose only action, SubmitCommand, runs NavigateLandingPageAsync, which sends the
 * user to the page registered as "LandingPage". The constructor stores the navigation service it
 * also passes to the base class.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class ForgotUsernameSuccessPopupViewModel : ExtendedViewModelBase
    {
        public ICommand SubmitCommand { get; set; }
        public ForgotUsernameSuccessPopupViewModel(IDalsalinNavigationService navigationService,IDialogService dialogService) :base(navigationService,dialogService)
        {
            this.navigationService = navigationService;
            SubmitCommand = new Command(async ()=>await NavigateLandingPageAsync());       
        }
        public async Task NavigateLandingPageAsync()
        {
            await navigationService.NavigateToAsync("LandingPage");
        }

    }

}
