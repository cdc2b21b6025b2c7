using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// MoveServiceLandingViewModel
    /// </summary>
    /// <seealso cref="DALSALIN.Mobile.ViewModels.ExtendedViewModelBase" />
    public class MoveServiceLandingViewModel : ExtendedViewModelBase
    {
        IHelper helper;

        public bool IsOnlineAccount { get; set; }

        public bool IsNewAccount { get; set; }

        public bool IsExistingAccount { get; set; }

        bool isExistingAccountVisible;

        /// <summary>
        /// Gets or sets the go to web popup.
        /// </summary>
        /// <value>
        /// The go to web popup.
        /// </value>
        public ICommand GotoWebPopup { get; set; }

        /// <summary>
        /// Gets or sets the create account popup.
        /// </summary>
        /// <value>
        /// The create account popup.
        /// </value>
        public ICommand CreateAccountPopup { get; set; }

        /// <summary>
        /// Gets or sets the move service command.
        /// </summary>
        /// <value>
        /// The move service command.
        /// </value>
        public RelayCommand MoveServiceCommand { get; set; }

       

        /// <summary>
        /// Gets or sets the on dismiss popup.
        /// </summary>
        /// <value>
        /// The on dismiss popup.
        /// </value>
        public ICommand OnDismissPopup { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveServiceLandingViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="helper">The helper.</param>
        public MoveServiceLandingViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper) : base(navigationService, dialogService)
        {
            this.navigationService = navigationService;
            this.helper = helper;
            MoveServiceCommand = new RelayCommand(async () => await NavigateToNewValidPageAsync());
            GotoWebPopup = new Command(async () => await ExecutPopupCloseAsync());
            CreateAccountPopup = new Command(async () => await ExecutPopupCreateAccountCloseAsync());
            OnDismissPopup = new Command(ClosePopup);
        }
        void ClosePopup(object obj)
        {
            IsExistingAccountVisible = false;
        }
     
        /// <summary>
        /// Navigates to new valid page asynchronous.
        /// </summary>
        public async Task NavigateToNewValidPageAsync()
        {
            if (IsOnlineAccount)
            {
                StartServiceManager.Instance.IsMoveServiceOnlineAccount = IsOnlineAccount;
                NavigationInfo navigationInfo = new NavigationInfo();
                navigationInfo.SelectedBarIcon = Enums.NavigationBarIconType.MyAccount;
                navigationInfo.DestinagePage = "ManageMyPremisesPage";
                await navigationService.NavigateToAsync("SignInPage", navigationInfo);
            }
            else if(IsExistingAccount)
            {
                    StartServiceManager.Instance.IsMoveServiceExistingAccount = IsExistingAccount;
                    IsExistingAccountVisible = true;
            }
            else
            {
                StartServiceManager.Instance.IsMoveServiceNewAccount = IsNewAccount;
                string url = this.helper.FormatURlWithHttps(GlobalSetting.Instance.MoveServiceWebSiteUrl);
                await helper.OpenUrlAsync(url);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is existing account visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is existing account visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsExistingAccountVisible {
            get { return isExistingAccountVisible; }
            set { Set(ref isExistingAccountVisible , value); } 
        }

        /// <summary>
        /// Executes opening url
        /// </summary>
        public async Task ExecutPopupCloseAsync()
        {
            try
            {
                this.IsExistingAccountVisible = false;
                string url = this.helper.FormatURlWithHttps(GlobalSetting.Instance.GuestFlowMoveServiceForgotAccountNumberWebsiteUrl);
                await helper.OpenUrlAsync(url);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecutPopupCloseAsync));
            }
        }

        /// <summary>
        /// Executes createing the account.
        /// </summary>
        public async Task ExecutPopupCreateAccountCloseAsync()
        {
            try
            {
                this.IsExistingAccountVisible = false;
                App.Locator.CreateAccountCredentialsViewModel.ResetContents();
                App.Locator.CreateAccountIdentityVM.ResetContents();
                await navigationService.NavigateToAsync("CreateAccountPage", "ManageMyPremisesPage");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecutPopupCreateAccountCloseAsync));
            }
        }
    }
}
