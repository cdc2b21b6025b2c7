/*
 * Backs the contact-us confirmation page. At construction it takes the contact page content item
 * from App.SitecoreContent into ContactModel, so the view can bind to that content.
 * LaunchHomeCommand routes to HomePage or LandingPage depending on
 * AuthenticationService.IsAuthenticated. MessageText is a bindable message for the view.
 */
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Services.UserPreference;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class ContactUsConfirmViewModel : ExtendedViewModelBase
    {
        private INotificationService _notificationService;
        private string _MessageText;
        //nav
        public RelayCommand LaunchHomeCommand { get; set; }

        public string MessageText
        {
            get => _MessageText;
            set => Set(ref _MessageText, value);
        }

        /// <summary>
        /// Sitecore object 
        /// </summary>
        public MobContactPageItem ContactModel { get => _ContactModel; set => Set(ref _ContactModel, value); }
        /// <summary>
        /// The initializer gives ContactModel a non-null default, which the constructor then
        /// replaces with the loaded content item.
        /// </summary>
        private MobContactPageItem _ContactModel = new MobContactPageItem();

        public ContactUsConfirmViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, INotificationService notificationService)
            : base(navigationService, dialogService)
        {
            // Read once when the view model is built, so content loaded afterwards is only shown
            // if ContactModel is assigned again.
            ContactModel = App.SitecoreContent.MobContactPageItem;
            this._notificationService = notificationService;
            LaunchHomeCommand = new RelayCommand(async () => await NavigateToHomePageAsync());

        }

        public async Task NavigateToHomePageAsync()
        {
            // The destination is decided by the authentication service's flag at the moment the
            // command runs.
            if (App.Locator.AuthenticationService.IsAuthenticated)
            {
                await navigationService.NavigateToAsync("HomePage");
            }
            else
            {
                await navigationService.NavigateToAsync("LandingPage");
            }
            await Task.FromResult(0);
        }
    }
}
