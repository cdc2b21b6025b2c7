namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Resx;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// Update App View Model
    /// </summary>
    public class UpdateAppViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Contains the upgrade app message.
        /// </summary>
        public string UpgradeAppMessage { get; }

        /// <summary>
        /// Open app store command
        /// </summary>
        public ICommand OpenAppStoreCommand
        {
            get
            {
                return new RelayCommand(async () => await this.OpenAppStoreAsync());
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateAppViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">reference to <see cref="IDalsalinNavigationService"/> instance coming from the constructor</param>
        /// <param name="dialogService">reference to <see cref="IDialogService"/> instance coming from the constructor</param>
        public UpdateAppViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            UpgradeAppMessage = string.Empty;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    UpgradeAppMessage = AppResources.iOSUpdateMsgText;
                    break;
                case Device.Android:
                    UpgradeAppMessage = AppResources.AndroidUpdateMsgText;
                    break;
            }
        }

        /// <summary>
        /// Open App Store
        /// </summary>
        /// <returns>An awaitable <see cref="Task" />.</returns>
        public async Task OpenAppStoreAsync()
        {
            var uriString = string.Empty;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    uriString = "itms-apps://itunes.apple.com/us/app/myapp/id000000000?mt=8";
                    break;
                case Device.Android:
                    uriString = "market://details?id=com.example.selfservice";
                    break;
            }

            try
            {
                await Launcher.OpenAsync(new Uri(uriString));
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.OpenAppStoreAsync));
            }
        }

        /// <summary>
        /// Called when [appearing asynchronous].
        /// </summary>
        /// <returns>An awaitable <see cref="Task" />.</returns>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
        }
    }
}
