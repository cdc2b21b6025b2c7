/*
 * Finishes the flow after security question setup. Submitting marks sign-in success, runs the app
 * manager's post-authentication setup, resets the home page content, and navigates to
 * DestinationPage or, when none is set, to HomePage. Separately, the class can fetch accounts to
 * decide whether the many-accounts notice applies and handles the user's answer to it.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations;
    using Xamarin.Forms;

    public class SetUpSecurityQuestionViewModal : ExtendedViewModelBase
    {
        private IAppManager appManager;
        private string destinationPage;
        private IHelper helper;

        /// <summary>
        /// is remember me enabled.
        /// </summary>
        private bool isRememberMeEnabled;

        public SetUpSecurityQuestionViewModal(
            IDalsalinNavigationService navigationService,
            GalaSoft.MvvmLight.Views.IDialogService dialogService,
            IAppManager appManager,
            IHelper helper)
            : base(navigationService, dialogService)
        {
            this.appManager = appManager;
            this.helper = helper;
            this.SubmitCommand = new Command(async () => await this.OnSubmitClick());
        }

        /// <summary>
        /// Gets or sets the submit command.
        /// </summary>
        /// <value>
        /// The submit command.
        /// </value>
        public Command SubmitCommand { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is sign in success.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is sign in success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSignInSuccess { get; private set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether [is remember me enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is remember me enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsRememberMeEnabled
        {
            get
            {
                return this.isRememberMeEnabled;
            }

            set
            {
                this.Set(ref this.isRememberMeEnabled, value);
            }
        }

        public string DestinationPage
        {
            get
            {
                return this.destinationPage;
            }

            set
            {
                this.Set(ref this.destinationPage, value);
            }
        }

        public async Task<bool> CheckForMoreThanFiveContractAccounts()
        {
            // The fetch task is stored on appManager before it is awaited, so it stays reachable
            // there.
            this.appManager.AccountsFetchingTaskAsync = this.appManager.GetAccountsAsync(true);
            await this.appManager.AccountsFetchingTaskAsync;
            // True when the session carries this exact service notice or more than five accounts
            // were loaded: six accounts give true, five without the notice give false.
            return string.Equals(
                AppSession.ServiceNotification,
                "Please note: this app is optimized for five accounts or fewer. Only your oldest five accounts will be displayed.")
                || AppSession.Accounts.Count > 5;
        }

        public async Task MoreThanFiveContractAccountsCallbackAsync(bool isChooseToVisit)
        {
            // Both choices end on the landing page; choosing to visit first opens the website URL.
            // The casts require navigationService to be a NavigationService, otherwise an
            // InvalidCastException is thrown.
            if (isChooseToVisit)
            {
                await this.helper.OpenUrlAsync(GlobalSetting.Instance.DALSALINWebSiteUrl);
                await ((NavigationService)this.navigationService).NavigateToLandingPage();
            }
            else
            {
                await ((NavigationService)this.navigationService).NavigateToLandingPage();
            }
        }

        public async Task OnSubmitClick()
        {
            // IsSignInSuccess is set before setup and navigation, and nothing here sets it back.
            this.IsSignInSuccess = true;
            this.appManager.SetupAfterAuthentication();
            await App.Locator.HomeViewModel.ResetContent();
            this.IsActivityInProgress = false;
            // A set DestinationPage is navigated to with a true parameter; otherwise the user goes
            // to HomePage.
            if (this.DestinationPage != null)
            {
                await this.navigationService.NavigateToAsync(this.DestinationPage, true);
            }
            else
            {
                await this.navigationService.NavigateToAsync("HomePage");
            }
        }
    }
}
