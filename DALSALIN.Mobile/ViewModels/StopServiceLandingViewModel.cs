/*
 * Starts stop service by branching on three account flags set from the view. An online account
 * goes to sign-in, carrying ManageMyPremisesPage as the page to reach afterwards. An existing
 * account shows a popup. Anything else opens the stop-service website in a browser. The popup has
 * two exits, the forgotten-account-number website or the create-account page after its view models
 * are reset, and both hide the popup first. The chosen path is recorded on the StartServiceManager
 * singleton.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using Newtonsoft.Json;

using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceLandingViewModel : ExtendedViewModelBase
    {
        #region private field

        private IHelper helper;
        private bool isExistingAccountVisible;

        #endregion private field

        #region public properties

        /// <summary>
        /// These three flags are plain auto-properties that raise no change notification; they are
        /// read only when StopServiceCommand runs.
        /// </summary>
        public bool IsOnlineAccount { get; set; }

        public bool IsNewAccount { get; set; }

        public bool IsExistingAccount { get; set; }

        public ICommand GotoWebPopup { get; set; }

        public ICommand CreateAccountPopup { get; set; }

        #endregion public properties

        #region commands

        /// <summary>
        /// Gets or sets the action when stop service is selected.
        /// </summary>
        public RelayCommand StopServiceCommand { get; set; }

        /// <summary>
        /// Gets or sets closed popup.
        /// </summary>
        public ICommand OnDismissPopup { get; set; }

        #endregion commands

        #region constructor

        public StopServiceLandingViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.helper = helper;
            this.StopServiceCommand = new RelayCommand(async () => await this.NavigateToNewValidPageAsync().ConfigureAwait(false));
            this.GotoWebPopup = new Command(async () => await ExecutPopupCloseAsync().ConfigureAwait(false));
            this.CreateAccountPopup = new Command(async () => await ExecutPopupCreateAccountCloseAsync().ConfigureAwait(false));
            this.OnDismissPopup = new Command(this.ClosePopup);
        }

        /// <summary>
        /// The command argument is ignored; dismissing just hides the existing-account popup.
        /// </summary>
        private void ClosePopup(object obj)
        {
            this.IsExistingAccountVisible = false;
        }

        #endregion constructor

        #region private methods

        public async Task NavigateToNewValidPageAsync()
        {
            // Order matters: online wins over existing, and if neither is set the else branch
            // opens the website even when IsNewAccount is false, recording that false value.
            if (IsOnlineAccount)
            {
                StartServiceManager.Instance.IsStopServiceOnlineAccount = IsOnlineAccount;

                // Goes to sign-in with the My Account bar icon and ManageMyPremisesPage as
                // DestinagePage.
                NavigationInfo navigationInfo = new NavigationInfo();
                navigationInfo.SelectedBarIcon = NavigationBarIconType.MyAccount;
                navigationInfo.DestinagePage = "ManageMyPremisesPage";
                await navigationService.NavigateToAsync("SignInPage", navigationInfo);
            }
            else if (IsExistingAccount)
            {
                StartServiceManager.Instance.IsStopServiceExistingAccount = IsExistingAccount;
                // No navigation on this path; the popup opens through the bound visibility flag.
                IsExistingAccountVisible = true;
            }
            else
            {
                StartServiceManager.Instance.IsStopServiceNewAccount = IsNewAccount;
                // The configured address is passed through FormatURlWithHttps before it is opened.
                string url = this.helper.FormatURlWithHttps(GlobalSetting.Instance.StopServiceWebSiteUrl);
                await this.helper.OpenUrlAsync(url);
            }
        }

        public bool IsExistingAccountVisible
        {
            get => this.isExistingAccountVisible;
            set => this.Set(ref this.isExistingAccountVisible, value);
        }

        public async Task ExecutPopupCloseAsync()
        {
            try
            {
                IsExistingAccountVisible = false;
                // The popup is hidden before the address is opened, so it stays closed even if
                // opening fails and the error is logged.
                string forgotUrl = this.helper.FormatURlWithHttps(GlobalSetting.Instance.GuestFlowStopServiceForgotAccountNumberWebsiteUrl);
                await this.helper.OpenUrlAsync(forgotUrl);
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

                // Both create-account view models are cleared so the create-account page starts
                // blank.
                App.Locator.CreateAccountCredentialsViewModel.ResetContents();
                App.Locator.CreateAccountIdentityVM.ResetContents();

                // ManageMyPremisesPage is passed as the navigation parameter along with the target
                // page.
                await this.navigationService.NavigateToAsync("CreateAccountPage", "ManageMyPremisesPage");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecutPopupCreateAccountCloseAsync));
            }
        }

        #endregion private methods
    }
}
