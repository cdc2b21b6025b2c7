/*
 * Offers one command that navigates to the landing page with the Home bar icon set as the selected
 * icon. The constructor stores the injected services and wires the command to that navigation.
 * None of the stored services is called by the code in this class.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.UserPreference;
using DALSALIN.Mobile.Utilities;
using System;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class EmailVerificationGreetingViewModel : ExtendedViewModelBase
    {
        INotificationService _notificationService;
        IAuthenticationService _authenticationService;
        ICustomerService customerService;
        IAppManager appManager;
        IAccountService accountService;
        ICredentialsService credentialsService;
        public RelayCommand EmailVerificationGreetingReturnClicked { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref=" EmailVerificationGreetingViewModel"/> class. When it creates, the navigationSevice Parameter should be iniitialized from constructor
        /// </summary>
        public EmailVerificationGreetingViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService,
            INotificationService notificationService, IAuthenticationService authenticationService,
            ICustomerService customerService, IAccountService accountService, IAppManager appManager, ICredentialsService credentialsService) 
            : base(navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            this.customerService = customerService;
            this.accountService = accountService;
            this.appManager = appManager;
            this.credentialsService = credentialsService;
            _notificationService = notificationService;

            EmailVerificationGreetingReturnClicked = new RelayCommand(async () => await OnEmailVerificationReturnClickedAsync());
        }

        private async Task OnEmailVerificationReturnClickedAsync()
        {
            // The NavigationInfo is the navigation parameter, so the landing page receives Home as
            // the selected bar icon.
            var navInfo = new NavigationInfo();
            navInfo.SelectedBarIcon = NavigationBarIconType.Home;

            // Goes to the page by its route name "LandingPage" instead of going back, so it does
            // not return to the page the user came from.
            await navigationService.NavigateToAsync("LandingPage", navInfo);           
        }

    }
}
