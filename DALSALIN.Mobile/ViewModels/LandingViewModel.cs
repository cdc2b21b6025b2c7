namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using Xamarin.Forms;

    using DALSALIN.Mobile.Enums;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Models.Sitecore;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Services.ApiEnvironment;

    /// <summary>
    ///     Class LandingViewModel.
    /// </summary>
    public class LandingViewModel : ExtendedViewModelBase
    {
        private string destinationPage;
        private HomePageItem sitecoreContent;
        private string appVersion;
        private bool isSwitchEnvironmentVisible;
        private string switchEnvironmentText;

        #region Properties

        /// <summary>
        ///     Gets or sets the sign in command.
        /// </summary>
        /// <value>The sign in command.</value>
        public RelayCommand SignInCommand { get; set; }

        /// <summary>
        /// Create account landing page command
        /// </summary>
        public RelayCommand CreateAccountCommand { get; set; }

        /// <summary>
        ///     Gets or sets the Navigate to Unauthenticated Payment command.
        /// </summary>
        /// <value>The Navigate to Unauthenticated Payment command.</value>
        public RelayCommand NavigateToUnauthenticatedPaymentCommand { get; set; }

        /// <summary>
        ///     Gets or sets the Navigate To Unauthenticated StartMoveStop command.
        /// </summary>
        /// <value>The Navigate To Unauthenticated StartMoveStop command.</value>
        public RelayCommand NavigateToUnauthenticatedStartMoveStopCommand { get; set; }

        /// <summary>
        ///     Gets or sets the Navigate to view outage map command.
        /// </summary>
        /// <value>The Navigate to view outage map command.</value>
        public RelayCommand ViewOutageMapCommand { get; set; }

        /// <summary>
        /// The report elric outage command
        /// </summary>
        public RelayCommand ReportElectricOutageCommand { get; set; }

        /// <summary>
        /// Gets or sets the view FAQ command
        /// </summary>
        public RelayCommand ViewFAQCommand  {   get; set;  }

        /// <summary>
        /// Gets or sets the view contact us command
        /// </summary>
        public RelayCommand ViewContactUsCommand { get; set; }

        /// <summary>
        ///     Gets or sets the Navigate to Inline outage map command.
        /// </summary>
        /// <value>The Navigate to Inline outage map command.</value>
        public RelayCommand OutageMapCommand { get; set; }

        /// <summary>
        /// Gets the switch environment command.
        /// </summary>
        /// <value>The switch environment command.</value>
        public RelayCommand SwitchEnvironmentCommand => new RelayCommand(async () => await this.SwitchEnvironmentCommandAsync());

        /// <summary>
        ///     Initializes a new instance of the <see cref="LandingViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">
        ///     The navigation service.
        /// </param>
        /// <param name="dialogService">
        ///     The dialog service.
        /// </param>
        public LandingViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.IsActivityInProgress = true;
            this.navigationService = navigationService;

            this.SignInCommand = new RelayCommand(async () => await this.NavigateToSignInAsync());
            this.CreateAccountCommand = new RelayCommand(async () => await this.NavigateCreateAccountAsync());
            this.NavigateToUnauthenticatedPaymentCommand = new RelayCommand(async () => await this.OnNavigateToUnauthenticatedPaymentAsync());
            this.NavigateToUnauthenticatedStartMoveStopCommand = new RelayCommand(async () => await this.OnNavigateToUnauthenticatedStartMoveStopCommandAsync());
            this.ViewOutageMapCommand = new RelayCommand(async () => await this.NavigateToViewOutageAsync());
            this.ReportElectricOutageCommand = new RelayCommand(async () => await this.NavigateToReportOutageAsync());
            this.ViewFAQCommand = new RelayCommand(async () => await this.NavigateToFAQPageAsync());
            this.ViewContactUsCommand = new RelayCommand(async () => await this.NavigateToContactUsAsync());
            this.OutageMapCommand = new RelayCommand(async () => await this.NavigateToViewOutageAsync());

            this.FetchAppVersion();
            this.IsSwitchEnvironmentVisible = EnvironmentService.Instance.AvailableEnvironments.Length > 1;
            this.SwitchEnvironmentText = $"Switch from {EnvironmentService.Instance.Settings.Type:g} environment";
        }

        /// <summary>
        /// Gets or sets the the destination page.
        /// </summary>
        public string DestinationPage
        {
            get => this.destinationPage;
            set
            {
                this.Set(ref this.destinationPage, value);
            }
        }

        /// <summary>
        /// Gets or sets the SitecoreContent.
        /// </summary>
        public HomePageItem SitecoreContent
        {
            get => this.sitecoreContent;
            set
            {
                this.Set(ref this.sitecoreContent, value, nameof(this.SitecoreContent));
            }
        }

        /// <summary>
        /// Gets or sets the App version.
        /// </summary>
        /// <value>The App version.</value>
        public string AppVersion
        {
            get => this.appVersion;
            set
            {
                this.Set(ref this.appVersion, value, nameof(this.AppVersion));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether switch environment button is visible.
        /// </summary>
        /// <value><c>true</c> if switch environment button is visible; otherwise, <c>false</c>.</value>
        public bool IsSwitchEnvironmentVisible
        {
            get => this.isSwitchEnvironmentVisible;
            set => this.Set(ref this.isSwitchEnvironmentVisible, value);
        }

        /// <summary>
        /// Gets or sets the switch environment text.
        /// </summary>
        /// <value>The switch environment text.</value>
        public string SwitchEnvironmentText
        {
            get => this.switchEnvironmentText;
            set => this.Set(ref this.switchEnvironmentText, value);
        }
        #endregion

        /// <summary>
        /// Navigate to SignIn page Async.
        /// </summary>
        public async Task NavigateToSignInAsync()
        {
            if (this.DestinationPage != null)
            {
                var navigationInfo = new NavigationInfo
                {
                    SelectedBarIcon = NavigationBarIconType.Home,
                    DestinagePage = this.DestinationPage,
                };

                await this.navigationService.NavigateToAsync("SignInPage", navigationInfo);
            }
            else
            {
                var navigationInfo = new NavigationInfo
                {
                    SelectedBarIcon = NavigationBarIconType.Home,
                };

                await this.navigationService.NavigateToAsync("SignInPage", navigationInfo);
            }
        }


        /// <summary>
        ///     On Appearing to the screen.
        /// </summary>
        /// <returns><see cref="Task" />representing the asynchronous operation.</returns>
        public override async Task OnAppearingAsync()
        {
            try
            {
                await base.OnAppearingAsync();

                if (this.isRedirected)
                {
                    return;
                }

                this.SitecoreContent = App.SitecoreContent?.HomePageItem;
            }
            finally
            {
                this.IsActivityInProgress = false;

                var networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();
                this.IsNetworkConnected = networkStateManager.IsConnected;

                if (this.IsNetworkConnected)
                {
                    var errorResponse = await this.CheckIfAPIReachable(App.Locator.GeneralInfoService);
                    if (errorResponse != null)
                    {
                        await this.ShowAlertDialog(errorResponse.Message, AppResources.Alert, AppResources.OKParameter, null);
                    }
                }
                else
                {
                    await this.ShowAlertDialog($"{AppResources.InternetConnectivity}", AppResources.Alert, AppResources.OKParameter, null);
                }
            }
            
        }

        /// <summary>
        ///     Set the App version based on the Device
        /// </summary>
        public void FetchAppVersion()
        {
            try
            {
                var appVersion = new Version("1.0.0");
                Version.TryParse(Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion(), out appVersion);

                var environment = EnvironmentService.Instance.Settings;

                this.AppVersion = AppResources.AppVersionText + " " + appVersion?.ToString() + $" ({environment.Type})";
            }
            catch (Exception ex)
            {
                this.AppVersion = string.Empty;

                App.Telemetry.Error(ex, this.GetType(), nameof(this.FetchAppVersion));
            }
        }

        /// <summary>
        ///     Navigate To the View Outage Page
        /// </summary>
        /// <returns>
        ///     The <see cref="Task" />
        /// </returns>
        public async Task NavigateToViewOutageAsync()
        {
            await this.navigationService.NavigateToAsync("OutagesPage");
        }

        /// <summary>
        ///     Navigate To the Report Outage Page
        /// </summary>
        /// <returns>
        ///     The <see cref="Task" />
        /// </returns>
        public async Task NavigateToReportOutageAsync()
        {
            var isOmsContentLoaded = await App.Locator.SitecoreContentService.LoadAndStoreOmsOutageContentAsync();

            if (isOmsContentLoaded != null)
            {
                await this.navigationService.NavigateToAsync("OmsOutage");
            }
            else
            {
                await this.navigationService.NavigateToAsync("ReportOutagePage");
            }
        }
        /// <summary>
        /// Navigate to FAQReportPage
        /// </summary>
        /// <returns>awaitable task</returns>
        public async Task NavigateToFAQPageAsync()
        {
            await this.navigationService.NavigateToAsync("FAQPage");
        }

        /// <summary>
        /// Navigate to ContactUsPage
        /// </summary>
        /// <returns>awaitable task</returns>
        public async Task NavigateToContactUsAsync()
        {
            await this.navigationService.NavigateToAsync("ContactUsLandingPage");
        }

        /// <summary>
        /// Navigate to create account page
        /// </summary>
        /// <returns></returns>
        public async Task NavigateCreateAccountAsync()
        {
            try
            {
                App.Locator.CreateAccountCredentialsViewModel.ResetContents();
                App.Locator.CreateAccountIdentityVM.ResetContents();
                await this.navigationService.NavigateToAsync("CreateAccountPage");
            }
            catch(Exception e)
            {
                App.Telemetry.Error(e, this.GetType(), nameof(this.NavigateCreateAccountAsync));
            }
        }

        /// <summary>
        ///     Navigate to Unauthenticated Payment Page
        /// </summary>
        /// <returns> The <see cref="OnNavigateToUnauthenticatedPaymentAsync" /></returns>
        public async Task OnNavigateToUnauthenticatedPaymentAsync()
        {
            await this.navigationService.NavigateToAsync("MakePaymentUnauthenticatedPage");
        }

        /// <summary>
        ///     Navigate to StartMoveStopLandingPage
        /// </summary>
        /// <returns> The <see cref="OnNavigateToUnauthenticatedStartMoveStopCommandAsync" /></returns>
        public async Task OnNavigateToUnauthenticatedStartMoveStopCommandAsync()
        {
            await this.navigationService.NavigateToAsync("StartMoveStopLandingPage");
        }

        private async Task SwitchEnvironmentCommandAsync()
        {
            var envSrv = EnvironmentService.Instance;
            var envOptions = envSrv.AvailableEnvironments.Where(x =>
                string.Compare(x, envSrv.Settings.Type.ToString("g")) != 0).ToArray();
            var envSelectedText = await Application.Current.MainPage.DisplayActionSheet(
                $"Switch from {envSrv.Settings.Type:g} environment to:",
                "Cancel",
                null,
                envOptions);

            if (!System.Enum.TryParse(envSelectedText, true, out EnvironmentType envSelected))
            {
                return;
            }

            envSrv.SwitchTo(envSelected);
            this.SwitchEnvironmentText = $"Switch from {envSelected:g} environment";
            this.FetchAppVersion();

            App.Locator.HomeViewModel?.FetchAppVersion();
            App.Locator.HomeViewModel?.RaisePropertyChanged(() => this.AppVersion);

            // Tell the UI to update the app version
            this.RaisePropertyChanged(() => this.AppVersion);

            // Tell the UI to update the switch text
            this.RaisePropertyChanged(() => this.SwitchEnvironmentText);
        }
    }
}
