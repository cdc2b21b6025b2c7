namespace DALSALIN.Mobile.ViewModels
{
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Services.DTO;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// RedirectApp view model
    /// </summary>
    public class RedirectAppViewModel : ExtendedViewModelBase
    {
        private string _redirectMessage;
        private string _redirectUrl;
        private IGeneralInformationService generalInformationService;

        /// <summary>
        /// Gets or sets the Redirect navigate command.
        /// </summary>
        public ICommand RedirectNavigateCommand { get; set; }

        private IHelper _helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectAppViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service</param>
        /// <param name="dialogService">The dialog service</param>
        /// <param name="generalInformationService">The generalinformation service</param>
        /// <param name="helper">the helper.</param>
        public RedirectAppViewModel(
                                        IDalsalinNavigationService navigationService,
                                        IDialogService dialogService,
                                        IGeneralInformationService generalInformationService,
                                        IHelper helper)
                                    : base(navigationService, dialogService)
        {
            this.generalInformationService = generalInformationService;
            _helper = helper;
            this.RedirectNavigateCommand = new RelayCommand(async () => await this.RedirectUser(), false);
        }

        /// <summary>
        /// Method to redirect to respective App Store
        /// </summary>
        /// <returns>return is an object of type Task</returns>
        private async Task RedirectUser()
        {
            try
            {
                await this._helper.OpenUrlAsync(_redirectUrl);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "RedirectUser");
            }
        }

        /// <summary>
        /// Method called when App is on Appearing state.
        /// </summary>
        /// <returns>return is an object of type Task</returns>
        public async override Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            if (this.isRedirected)
            {
                return;
            }

            AppSupportResponse appsupportResponse = await this.generalInformationService.GetAppSupport();
            this.RedirectMessage = appsupportResponse.redirectMessage;
            this.RedirectUrl = appsupportResponse.redirectUrl;
        }

        /// <summary>
        /// Gets or sets the getResponse message string.
        /// </summary>
        /// <value>
        /// The getResponse message the string.
        /// </value>
        public string RedirectMessage
        {
            get
            {
                return this._redirectMessage;
            }

            set
            {
                this.Set(ref this._redirectMessage, value, false);
            }
        }

        /// <summary>
        /// Gets or sets the Redirect URL.
        /// </summary>
        /// <value>
        /// The Redirect URL.
        /// </value>
        public string RedirectUrl
        {
            get
            {
                return this._redirectUrl;
            }

            set
            {
                this.Set(ref this._redirectUrl, value, false);
            }
        }
    }
}
