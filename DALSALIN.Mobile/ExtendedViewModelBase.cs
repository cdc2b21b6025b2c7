/*
 * Provides a shared base for view models: injected navigation and dialog services, bindable busy,
 * title, authentication and refresh state, and alert helpers. When a view appears,
 * OnAppearingAsync first asks VersionValidation whether the app must go to an update, redirect or
 * offline page, doing so only once per run through the static App.RedirectChecked flag. It then
 * sets IsAuthenticated from whether a stored auth token exists. VersionValidation compares the
 * device's app version with per-platform minimums from the app-support response. Derived view
 * models override InitializeAsync, OnRefreshed and the appearing hooks, and RefreshCommand awaits
 * OnRefreshed.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using System.Windows.Input;
using System.IdentityModel.Tokens.Jwt;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile
{
    public class ExtendedViewModelBase : ViewModelBase
    {
        // Define backing fields
        private string title = string.Empty;
        private INetworkStateManager networkStateManager;
        /// <summary>
        /// Reset to false at the start of every OnAppearingAsync and set true only when that call
        /// navigates to a redirect page, so a derived override can read it after awaiting the base
        /// call.
        /// </summary>
        public bool isRedirected = false;
        /// <summary>
        /// Written only by NetworkConnectedCheck; as a plain field it raises no change
        /// notification, so bindings do not see updates.
        /// </summary>
        public bool IsNetworkConnected;
        private bool isActivityInProgress;

        public ExtendedViewModelBase(IDalsalinNavigationService navigationService, IDialogService dialogService)
        {
            this.networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();
            this.navigationService = navigationService;
            this.dialogService = dialogService;

            // Routes the bound command into the overridable OnRefreshed, so derived view models
            // supply the refresh work.
            RefreshCommand = new RelayCommand(async () => 
            {
                await OnRefreshed();
            });
        }

        private bool isAuthenticated;
        private bool isUserRefreshing;

        /// <summary>
        /// Gets a reference to the application's setting values
        /// </summary>
        protected IAppSettings Settings => App.Locator.Settings;

        // Define protected services for use with derived view models

        protected IDalsalinNavigationService navigationService;

        protected IAuthenticationService authenticationService;

        protected IDialogService dialogService;
        // All view models will need to change property values.
        // In this PropertyChanged is raise to change their values.
        // Here this is done manually.

        public bool IsActivityInProgress
        {
            get => isActivityInProgress;
            set
            {
                // While IsUserRefreshing is true every assignment is dropped, including a reset to
                // false, so the busy flag keeps the value it had before the refresh began.
                if (this.IsUserRefreshing)
                    return;

                // MvvmLight's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                Set(ref isActivityInProgress, value);
            }
        }

        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }

        public bool IsAuthenticated
        {
            get => isAuthenticated;
            set => Set(ref isAuthenticated, value);
        }
        
        public bool IsUserRefreshing
        {
            get => isUserRefreshing;
            set => Set(ref isUserRefreshing, value);
        }
     
        public ICommand RefreshCommand { get; set; }
        
        public bool IsOnAppearing { get; set; }

        /// <summary>
        /// You can override this if your View Model need to initialize something asynchronously.
        /// </summary>        
        public virtual Task InitializeAsync(object navigationData)
        {
            // Default does nothing and completes at once; the boolean result carries no meaning
            // for callers awaiting a plain Task.
            return Task.FromResult(false);
        }

        /// <summary>
        /// This Method is Invoked on view appearing.
        /// </summary>
        /// <returns></returns>
        public virtual async Task OnAppearingAsync()
        {
  
            isRedirected = false;
            // The version check runs once per app run, because App.RedirectChecked is static and
            // is set true on every path below.
            if (!App.RedirectChecked)
            {

                // Gets an empty string when the version is supported and null when the lookup
                // threw; IsNullOrEmpty treats both as no redirect.
                string redirect = await this.GetAppSupportRedirectPage();
                if (!string.IsNullOrEmpty(redirect))
                {
                    isRedirected = true;
                    App.RedirectChecked = true;
                    await navigationService.NavigateToAsync(redirect);
                }
                else
                {
                    // Set even when the lookup failed, so a failed check is not retried on later
                    // appearances.
                    App.RedirectChecked = true;
                }
            }

            // Only the presence of a token is checked; it is not decoded or validated here.
            if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
            {
                IsAuthenticated = true;
            }
            else
            {
                IsAuthenticated = false;
            }
        }

        /// <summary>
        /// This method is Invoked on view disappearing.
        /// </summary>
        /// <returns></returns>
        public virtual Task OnDisappearingAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Displays the Storm Banner on pages if the outageMapItem's "ShowLandingAlert" field is 1
        /// </summary>
        /// <param name="outageMapItem"></param>
        /// <returns></returns>
        public bool StormBanner(OutageMapItem outageMapItem)
        {
            // Only the exact string "1" shows the banner; a null item, null field, "0" or "true"
            // all return false, and the null-conditional stops the Equals call on a null item.
            if (!string.IsNullOrEmpty(outageMapItem?.ShowLandingAlert) && outageMapItem.ShowLandingAlert.Equals("1"))
            {
                return true;
            }

            return false;
        }

        public Color UIColorConverters(string headerColor)
        {
            var value = headerColor.Replace("#","");
            // Color.FromHex reads eight hex digits as AARRGGBB, so the 1A prefix sets alpha to 26
            // of 255, about 10% opacity; for example "#FF0000" becomes "#1AFF0000", a faint red.
            return Color.FromHex("#1A" + value);
        }


        public void ShowAuthErrorDialog(ServiceAuthenticationException ex)
        {

            dialogService.ShowError(
                     ex.Content,
                     Constants.AlertTitle,
                     Constants.DefaultTextForAlertButton,
                     null);

        }

        public async Task<ErrorResponse> CheckIfAPIReachable(IGeneralInformationService generalInfoService)
        {
            Models.MicroserviceNetworkHealthCheckResponse healthcheckResp = await generalInfoService.PingMicroserviceHealthCheck(1);

            // Turns the health-check response into the app's ErrorResponse shape, so callers
            // handle API reachability like any other service error.
            return GeneralInformationService.ErrorFromMicroserviceNetworkHealthCheckResponse(healthcheckResp);
        }

        /// <summary>
        /// This method will show an alert Dialog
        /// </summary>
        /// <param name="mesage"></param>
        /// <param name="title"></param>
        /// <param name="buttonTitle"></param>
        /// <returns></returns>
        public async Task ShowAlertDialog(string mesage, string title = "", string buttonTitle = "", Action callback = null)
        {

            // Empty or null title, button text and message each fall back to a default, so callers
            // may pass only a message or nothing at all.
            if (string.IsNullOrEmpty(title))
            {
                title = Constants.AlertTitle;
            }

            if (string.IsNullOrEmpty(buttonTitle))
            {
                buttonTitle = Constants.DefaultTextForAlertButton;
            }

            if (string.IsNullOrEmpty(mesage))
            {
                mesage = "We’re experiencing system issues. Please try again.";
            }


            await dialogService.ShowMessage(mesage, title, buttonTitle, callback);
        }

        /// <summary>
        /// Displays Confirmation Alerts
        /// </summary>
        /// <param name="mesage"></param>
        /// <param name="buttonConfirmText"></param>
        /// <param name="buttonCancelText"></param>
        /// <param name="title"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public async Task ShowAlertDialog(string mesage, string buttonConfirmText, string buttonCancelText, string title, Action<bool> callback)
        {

            // Only the title gets a default here; the message and both button texts go to the
            // dialog as given, and the callback receives the user's choice as a bool.
            if (string.IsNullOrEmpty(title))
            {
                title = Constants.AlertTitle;
            }

            await dialogService.ShowMessage(mesage, title, buttonConfirmText, buttonCancelText, callback);

        }

        public virtual Task OnRefreshed()
        {
            return Task.FromResult(true);
        }

        private async Task<string> GetAppSupportRedirectPage()
        {
            return await VersionValidation.GetAppSupportRedirectPage();    
        }

        public async void NetworkConnectedCheck()
        {
            // Resolves the network manager again on each call rather than using the instance field
            // set in the constructor.
            var networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();
            IsNetworkConnected = networkStateManager.IsConnected;
            if (IsNetworkConnected)
            {
                // This goes through the IsActivityInProgress setter, so it has no effect while a
                // user refresh is in progress.
                IsActivityInProgress = true;
            }
            else
            {
                await ShowAlertDialog(AppResources.InternetConnectivity,
                AppResources.Alert,
                AppResources.OKParameter);
                // When offline, the alert is awaited before the busy flag is cleared and the event
                // is logged.
                IsActivityInProgress = false;
                App.Telemetry.Debug("No Ineternt Connection", this.GetType(), nameof(NetworkConnectedCheck));
            }
        }
    }

    public static class VersionValidation
    {
        static INetworkStateManager networkStateManager;

        /// <summary>
        /// Runs once before first use of the class, so App.Locator must already be able to resolve
        /// INetworkStateManager by then.
        /// </summary>
        static VersionValidation()
        {
            networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();
        }

        public static async Task<string> GetAppSupportRedirectPage()
        {
            var redirectPage = string.Empty;

            // Offline devices skip the server call and always get "NotConnectedPage".
            if (networkStateManager.IsConnected)
            {
                try
                {
                    AppSupportResponse appSupportResponse = await App.Locator.AppManager.GetAppSupportInfoAsync();

                    Version minSupportedVersioniOS = new Version("1.0.0"),
                        minSupportedVersionAndroid = new Version("1.0.0"),
                        appVersion = new Version("1.0.0");

                    // Version compares component by component, so 1.10.0 counts as newer than
                    // 1.9.0, which a plain string comparison would get wrong.
                    Version.TryParse(appSupportResponse.minSupportedVersion.iOS, out minSupportedVersioniOS);
                    Version.TryParse(appSupportResponse.minSupportedVersion.android, out minSupportedVersionAndroid);
                    Version.TryParse(Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion(), out appVersion);

                    bool isSupportedVersion = true;

                    // Platforms other than iOS and Android keep isSupportedVersion at true and are
                    // never redirected.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            isSupportedVersion = appVersion >= minSupportedVersioniOS;
                            break;
                        case Device.Android:
                            isSupportedVersion = appVersion >= minSupportedVersionAndroid;
                            break;
                    }

                    bool redirectApp = false;

                    // Any redirectApp text that does not parse as a boolean leaves redirectApp
                    // false, which leads to "UpdatePage".
                    Boolean.TryParse(appSupportResponse.redirectApp, out redirectApp);

                    // Example: app 1.2.0 on Android with an Android minimum of 1.3.0 is
                    // unsupported; redirectApp "true" gives "RedirectPage", anything else gives
                    // "UpdatePage"; app 1.3.0 or higher gives an empty string.
                    if (!isSupportedVersion)
                    {
                        if (redirectApp)
                        {
                            redirectPage = "RedirectPage";
                        }
                        else
                        {
                            redirectPage = "UpdatePage";
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the fetch or parsing is logged and returns null, which
                    // OnAppearingAsync treats the same as no redirect.
                    App.Telemetry.Error(e, typeof(VersionValidation), nameof(GetAppSupportRedirectPage));
                    return null;
                }
            }
            else
            {
                redirectPage = "NotConnectedPage";
            }

            return redirectPage;
        }
    }
}
