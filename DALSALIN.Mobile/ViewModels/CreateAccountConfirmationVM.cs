/*
 * Backs the page shown after an account is created. It holds a message for the view and an
 * optional destination page name, and its single command navigates to the landing page. When
 * DestinationPage is set, it is forwarded as the navigation parameter.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class CreateAccountConfirmationVM : ExtendedViewModelBase, ICreateAccountConfirmationVM
    {
        public CreateAccountConfirmationVM(IDalsalinNavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            NavigateToHome = new RelayCommand(async () => { await this.OnNavigateToHomeAsync(); });
        }

        /// <summary>
        /// The two branches differ only in whether DestinationPage is sent as a navigation
        /// argument. Any non-null value, even an empty string, takes the first branch.
        /// </summary>
        public async Task OnNavigateToHomeAsync()
        {
            if (this.DestinationPage != null)
            {
                await navigationService.NavigateToAsync("LandingPage", DestinationPage);
            }
            else
            {
                await navigationService.NavigateToAsync("LandingPage");
            }
        }

        private string destinationPage;

        public string DestinationPage
        {
            get => destinationPage;
            set => Set(ref destinationPage, value);
        }

        public ICommand NavigateToHome { get; set; }

        private string confirmationMessageWithFirstName = string.Empty;

        public string ConfirmationMessageWithFirstName
        {
            get => confirmationMessageWithFirstName;

            set => Set(ref confirmationMessageWithFirstName, value);
        }
    }
}
