/*
 * View model for a start-service landing page where the user picks an online, existing or new
 * account and StartServiceCommand acts on that choice. An online choice goes to the sign-in page,
 * an existing choice raises a popup through IsExistingAccountVisible, and any other state opens an
 * external start-service site. The popup's three commands first hide it, then open a web URL, go
 * to account creation, or simply close. Assigning SitecoreContent splits one of its labels into
 * the five bulleted strings the page binds to.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class StartServiceLandingPageViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Opens external URLs for both the new-account branch and the popup's go-to-web command.
        /// </summary>
        private readonly IHelper helper;
        private bool isExistingAccountVisible;
        private StartSvcLandingPageItem sitecoreContent;
        private string bulletedContentName;
        private string bulletedContentTelephoneNumber;
        private string bulletedContentAddress;
        private string bulletedContentIdentifyInformation;
        private string bulletedContentSourceOfInformation;

        // Boolean determines if RadioButton is checked for New or Existing Account
        public bool IsOnlineAccount { get; set; }
        public bool IsNewAccount { get; set; }
        public bool IsExistingAccount { get; set; }

        public ICommand GotoWebPopup { get; set; }

        public ICommand CreateAccountPopup { get; set; }

        public RelayCommand StartServiceCommand { get; set; }

        public ICommand OnDismissPopup { get; set; }

        public StartServiceLandingPageViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper)
            : base(navigationService, dialogService)
        {
            this.helper = helper;
            // The async lambdas are awaited inside the command delegates, so callers of these
            // commands do not wait on navigation or URL opening.
            StartServiceCommand = new RelayCommand(async () => { await NavigateToNewValidPageAsync(); }, false);
            GotoWebPopup = new Command(async () => { await ExecutPopupCloseAsync(); });
            CreateAccountPopup = new Command(async () => { await ExecutPopupCreateAccountCloseAsync(); });
            OnDismissPopup = new Command((obj) => ClosePopup(obj));
        }

        private void ClosePopup(object obj)
        {
            IsExistingAccountVisible = false;
        }

        // Navigates to the appropriate page, depending on which radio button is checked
        public async Task NavigateToNewValidPageAsync()
        {
            // Online is checked before existing, and the final branch catches everything else,
            // including no radio button being checked, so the site opens even when IsNewAccount is
            // false.
            if (IsOnlineAccount)
            {
                // Set StartServiceManager property - IsStartServiceOnlineAccount to check which service journey
                StartServiceManager.Instance.IsStartServiceOnlineAccount = IsOnlineAccount;
                // The sign-in page receives the MyAccount bar icon and ManageMyPremisesPage as its
                // destination page.
                NavigationInfo navObj = new NavigationInfo();
                navObj.SelectedBarIcon = NavigationBarIconType.MyAccount;
                navObj.DestinagePage = "ManageMyPremisesPage";
                await navigationService.NavigateToAsync("SignInPage", navObj);
            }
            else if (IsExistingAccount)
            {
                // Set StartServiceManager property - IsStartServiceExistingAccount to check which service journey
                StartServiceManager.Instance.IsStartServiceExistingAccount = IsExistingAccount;
                // No navigation happens on this branch; the popup's commands carry the journey on.
                IsExistingAccountVisible = true;
            }
            else
            {
                // Set StartServiceManager property - IsStartServiceNewAccount to check which service journey
                StartServiceManager.Instance.IsStartServiceNewAccount = IsNewAccount;

                string url = GlobalSetting.Instance.StartServiceWebSiteUrl;
                if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    url = "https://" + url;
                }

                await helper.OpenUrlAsync(url);
            }
        }

        /// <summary>
        /// Bound by the popup; every popup command sets it false before doing its own work.
        /// </summary>
        public bool IsExistingAccountVisible
        {
            get => isExistingAccountVisible;
            set => Set(ref isExistingAccountVisible, value);
        }

        public StartSvcLandingPageItem SitecoreContent
        {
            get => sitecoreContent;
            set
            {
                Set(ref sitecoreContent, value);
                // The new value must not be null, because its StartSvcHeaderLabel2 is read right
                // after it is stored; the split then refreshes the five bulleted properties.
                SplitMultiLineSitecoreContentIntoIndividualLines(sitecoreContent.StartSvcHeaderLabel2);
            }
        }

        // Bulleted Content
        public string BulletedContentName
        {
            get => bulletedContentName;
            set => Set(ref bulletedContentName, value);
        }

        public string BulletedContentTelephoneNumber
        {
            get => bulletedContentTelephoneNumber;
            set => Set(ref bulletedContentTelephoneNumber, value);
        }

        public string BulletedContentAddress
        {
            get => bulletedContentAddress;
            set => Set(ref bulletedContentAddress, value);
        }

        public string BulletedContentIdentifyInformation
        {
            get => bulletedContentIdentifyInformation;
            set => Set(ref bulletedContentIdentifyInformation, value);
        }

        public string BulletedContentSourceOfInformation
        {
            get => bulletedContentSourceOfInformation;
            set => Set(ref bulletedContentSourceOfInformation, value);
        }

        public async Task ExecutPopupCloseAsync()
        {
            try
            {
                IsExistingAccountVisible = false;
                // Gets the same https prefixing as the new-account branch; any failure, including
                // a null URL, is logged rather than rethrown, with the popup already hidden.
                string url = SitecoreContent.GoToWebUrl;
                if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    url = "https://" + url;
                }

                await helper.OpenUrlAsync(url);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecutPopupCloseAsync));
            }
        }

        public async Task ExecutPopupCreateAccountCloseAsync()
        {
            try
            {
                IsExistingAccountVisible = false;

                // Both create-account view models are reset before navigating, so the
                // create-account pages start from their reset state rather than from an earlier
                // attempt.
                App.Locator.CreateAccountCredentialsViewModel.ResetContents();
                App.Locator.CreateAccountIdentityVM.ResetContents();

                await navigationService.NavigateToAsync("CreateAccountPage", "ManageMyPremisesPage");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecutPopupCreateAccountCloseAsync));
            }
        }

        public void SplitMultiLineSitecoreContentIntoIndividualLines(string bulletedContent)
        {
            try
            {
                // Only "\r\n" separates lines; text using bare "\n" yields one element and no
                // bulleted property changes.
                string[] separatorContent = { "\r\n" };

                // Splits bulleted Content into an array of individual strings
                string[] splitContent = bulletedContent.Split(separatorContent, StringSplitOptions.None);

                // Populates Bulleted Content
                if (splitContent != null && splitContent.Length > 4)
                {
                    BulletedContentName = splitContent[0];
                    BulletedContentTelephoneNumber = splitContent[1];
                    BulletedContentAddress = splitContent[2];
                    BulletedContentIdentifyInformation = splitContent[3];
                    BulletedContentSourceOfInformation = splitContent[4];
                }
            }
            catch (Exception ex)
            {
                // A null label throws inside the try and is only logged, so the SitecoreContent
                // setter still completes.
                App.Telemetry.Error(ex, GetType(), nameof(SplitMultiLineSitecoreContentIntoIndividualLines));
            }
        }
    }
}
