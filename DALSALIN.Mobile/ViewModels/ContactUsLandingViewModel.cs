/*
 * Shows the contact page content and lets the user either open the contact form or start a phone
 * call. Both commands wrap async methods: the form command navigates by page key through the
 * shared navigation service. The phone command hands a tel URL to the injected helper.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Services.UserPreference;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.ViewModels
{
    public class ContactUsLandingViewModel : ExtendedViewModelBase
    {
        private MobContactPageItem _ContactModel = new MobContactPageItem();
        private INotificationService _notificationService;
        private IHelper _helper;
        public RelayCommand LaunchContactFormCommand { get; set; }

        public RelayCommand<object> LaunchPhoneNumberCommand { get; set; }
        public MobContactPageItem ContactModel
        {
            get => _ContactModel;

            set => Set(ref _ContactModel, value);
        }

        public ContactUsLandingViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService,
            INotificationService notificationService, IHelper helper) : base(navigationService, dialogService)
        {
            // Reads the content once, when the view model is constructed, so later changes to
            // App.SitecoreContent are only seen if ContactModel is assigned again.
            ContactModel = App.SitecoreContent.MobContactPageItem;
            _notificationService = notificationService;
            _helper = helper;

            LaunchContactFormCommand = new RelayCommand(async () => { await NavigateToContactUsFormPageAsync(); });

            // The view must pass the number as the command parameter; LaunchPhoneCallAsync
            // receives it as object.
            LaunchPhoneNumberCommand = new RelayCommand<object>(async (obj) => { await LaunchPhoneCallAsync(obj); });
        }

        private async Task LaunchPhoneCallAsync(object obj)
        {
            var phoneNumber = (string) obj;
            await _helper.OpenUrlAsync("tel://" + phoneNumber);
           
        }

        public async Task NavigateToContactUsFormPageAsync()
        {
            await navigationService.NavigateToAsync("ContactUsFormPage");
        }

    }
}
