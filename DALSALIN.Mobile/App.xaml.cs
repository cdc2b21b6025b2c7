/*
 * Boots the Xamarin.Forms app and decides which page the user sees at launch and on every resume.
 * The constructor registers one navigation service and one dialog service in the SimpleIoc
 * container, maps page keys to page types, picks a data store and shows a startup page. OnStart
 * starts App Center and the timer activities, subscribes to sign-out requests, then calls
 * NavigateToDefaultPageAsync with AppSupportNavigate. That method loads content if none is loaded
 * and then builds the navigation root or pushes onto it. AppSupportNavigate chooses the page from
 * connectivity, the server's minimum version, email verification, the existing stack and
 * remember-me, and OnSleep and OnResume stop and restart the timers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.AppTelemetry;
using DALSALIN.Mobile.FeatureToggle;
using DALSALIN.Mobile.Services.ApiEnvironment;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;


namespace DALSALIN.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Set in the constructor, then read again from the container in
        /// NavigateToDefaultPageAsync, so it always ends up holding the registered
        /// IDalsalinNavigationService instance.
        /// </summary>
        private NavigationService navigationService;
        /// <summary>
        /// Assigned only in the constructor. NavigateToDefaultPageAsync calls Initialize on it with
        /// the same root view as the navigation service, so both services share one navigation
        /// root.
        /// </summary>
        private DialogService dialogService;
        /// <summary>
        /// Read by AppSupported to choose between the online version check and the
        /// NotConnectedPage, so it must be set before OnStart runs.
        /// </summary>
        private INetworkStateManager networkStateManager;
        private static ViewModelLocator _locator;
        private static OutagesPage outagesPage;
        public static string StorageAppName => "StoreAccountInfoApp";
        private static SiteCoreRepositoryModel sitecoreContent;
        /// <summary>
        /// The setter always passes the new value, null included, to
        /// Constants.InitializeSitecoreContent. Assign through this property rather than the
        /// backing field, or Constants will hold stale content.
        /// </summary>
        public static SiteCoreRepositoryModel SitecoreContent
        {
            get => sitecoreContent; 
            set
            {
                sitecoreContent = value;
                Constants.InitializeSitecoreContent(sitecoreContent);
            }
        }

        public static double ScreenHeight;
        public static double ScreenWidth;

        public static double DeviceLatitude;
        public static double DeviceLongitude;

        /// <summary>
        /// The constructor reads this once to choose the data store. While it is true,
        /// MockDataStore is registered with the Xamarin.Forms DependencyService and CloudDataStore
        /// is not.
        /// </summary>
        public static bool UseMockDataStore = true;
        /// <summary>
        /// Set to true by AppSupportNavigate once the support check has run, and reset to false by
        /// OnResume before the check runs again.
        /// </summary>
        public static bool RedirectChecked = false;

        public static string _notificationServiceResponse;

        public static OutageMapItem SitecoreOutageMapItem;

        public static string BackendUrl = "https://localhost:5000";

        /// <summary>
        /// Created on first read and reused after that. The constructor reaches it before anything
        /// else, through Locator.DependencyService.
        /// </summary>
        public static ViewModelLocator Locator
        {
            get { return _locator ?? (_locator = new ViewModelLocator()); }
        }

        /// <summary>
        /// The same lazily created OutagesPage instance is returned on every read. The navigation
        /// service is also given OutagesPage as a type under the key "OutagesPage", and that
        /// mapping is separate from this instance.
        /// </summary>
        public static OutagesPage OutagesPage
        {
            get { return outagesPage ?? (outagesPage = new OutagesPage()); }
        }

        // base.MainPage is the main page of your application.  IOW when your app starts, this is the 
        //     first page to be created
        public App()
        {
            // Any failure here is logged and swallowed, so the App still exists but later steps
            // may be skipped. For example, if the failure comes before the dialog service is
            // assigned, dialogService stays null.
            try
            {
                Telemetry.Debug("App()", GetType(), ".ctor");
                InitializeComponent();
                // The result is kept for AppSupported, which checks IsConnected before it makes
                // any server call.
                networkStateManager = Locator.DependencyService.Get<INetworkStateManager>();
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(this, WindowSoftInputModeAdjust.Resize);
                // Register the navigation service to your view model so that we can retreive it with the ServiceLocator on a ViewModel
                if (!SimpleIoc.Default.IsRegistered<IDalsalinNavigationService>())
                {
                    // Only the first App instance in a process creates the service and configures
                    // its page keys. A later instance finds the registration in place and reuses
                    // the already configured service.
                    navigationService = new NavigationService();
                    ConfigurePagesInNavigationServices(navigationService);
                    SimpleIoc.Default.Register<IDalsalinNavigationService>(() => navigationService);
                }
                else
                {
                    // The cast needs the registered object to be the concrete NavigationService.
                    // Any other implementation would throw here, and the catch block would log the
                    // exception.
                    navigationService = (NavigationService)SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
                }
                // This follows the same register-once, reuse-otherwise pattern as the navigation
                // service, so every App instance shares one dialog service.
                if (!SimpleIoc.Default.IsRegistered<IDialogService>())
                {
                    dialogService = new DialogService();
                    SimpleIoc.Default.Register<IDialogService>(() => dialogService);
                }
                else
                {
                    dialogService = (DialogService)SimpleIoc.Default.GetInstance<IDialogService>();
                }
    
                // Register a Dataservice to be used throught the application
                if (UseMockDataStore)
                    Xamarin.Forms.DependencyService.Register<MockDataStore>();
                else
                    Xamarin.Forms.DependencyService.Register<CloudDataStore>();

                // On iOS and Android only the major part is kept; for example, "4.12.3" becomes
                // "4". On other platforms AppSession.AppVersion is left as it was.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        AppSession.AppVersion = Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion();
                        AppSession.AppVersion = AppSession.AppVersion.Split('.')[0];
                        break;
                    case Device.Android:
                        AppSession.AppVersion = Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion();
                        AppSession.AppVersion = AppSession.AppVersion.Split('.')[0];
                        break;
                }
                // The handler publishes "ConnectionLost" only when network access drops to None.
                // Any other change, such as moving from Wi-Fi to cellular, is ignored.
                Connectivity.ConnectivityChanged += (sender, args) =>
                {
                    if (args.NetworkAccess != NetworkAccess.None) return;
                    MessagingCenter.Send<Application>(this, "ConnectionLost");
                };
                
                // This page stays in place only until NavigateToDefaultPageAsync first runs and
                // replaces MainPage with the navigation root.
                MainPage = new AppStartupPage(navigationService, dialogService);
            }
            catch (Exception ex)
            {
                Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        /// <summary>
        /// This is a static initializer, so the service exists before any constructor runs, and the
        /// constructor can log on its very first line.
        /// </summary>
        public static ITelemetryService Telemetry { get; } = new TelemetryService();

        /// <summary>
        /// Content is loaded only when SitecoreContent is still null, so on a resume after a
        /// successful load the page is chosen straight away.
        /// </summary>
        private async Task NavigateToDefaultPageAsync(Func<Page> choosePage)
        {
            if (SitecoreContent is null)
            {
                await Locator.SitecoreContentService.LoadStormBasedContentAsync();
                SitecoreContent = await Locator.AppManager.GetSitecoreContentAsync();
            }

            // Chosen after the content load: where that load's token refresh was refused, its sign-out has turned remember-me off.
            var navigationPage = choosePage();
            Telemetry.Debug($"Navigate To: {navigationPage?.GetType().Name}", GetType());

            // The instance is read back from the container so that this method and the navigation
            // service registered in the constructor always work on the same object.
            navigationService = (NavigationService)SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
            // The first call, with no navigation stack yet, wraps the chosen page in a
            // CustomNavigationView. It points both services at that view and makes it MainPage.
            // Later calls, such as those from OnResume, push onto the existing stack instead.
            if (null != navigationService && null == navigationService.NavigationPage)
            {
                var navigationView = new CustomNavigationView(navigationPage);
                navigationService.Initialize(navigationView);
                dialogService.Initialize(navigationView);
                MainPage = navigationView;
                MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
                return;
            }

            // The page returned by choosePage is pushed as is. When AppSupportNavigate kept the
            // current page, that same page is pushed again.
            await navigationService.NavigateToAsync(navigationPage);
        }

        /// <summary>
        /// These keys belong to the pages AppSupported shows for a blocked start. Once the app
        /// passes the check, AppSupportNavigate will not keep one of them as the page to return to.
        /// The strings must match the keys configured at the end of
        /// ConfigurePagesInNavigationServices.
        /// </summary>
        private static List<string> UnsupportedAppPageKeys = new List<string>
        {
            "NotConnectedPage",
            "RedirectPage",
            "UpdatePage"
        };

        /// <summary>
        /// Maps string keys to page types. Callers navigate by key, and CurrentPageKey reports
        /// these keys, which is what UnsupportedAppPageKeys is compared against.
        /// </summary>
        private void ConfigurePagesInNavigationServices(NavigationService navigationService)
        {
            // A key does not have to match its type's name, so code that navigates must use the
            // key string exactly as it is configured here.
            navigationService.Configure("OmsOutage", typeof(OmsOutage));

            //Email Verification
            navigationService.Configure("EmailVerification", typeof(EmailVerification));

            // Email Verification Greeting
            navigationService.Configure("EmailVerificationGreeting", typeof(EmailVerificationGreeting));

            // Landing
            navigationService.Configure("LandingPage", typeof(LandingPage));

            // Login Page
            navigationService.Configure("SignInPage", typeof(SignInPage));

            // Security Question Page
            navigationService.Configure("SetUpSecurityQuestion", typeof(SetUpSecurityQuestion));

            // Outages Page
            navigationService.Configure("OutagesPage", typeof(OutagesPage));

            // Create account landing page
            navigationService.Configure("CreateAccountPage", typeof(CreateAccountPage));

            // CreateAccountIdentityPage
            navigationService.Configure("CreateAccountIdentityPage", typeof(CreateAccountIdentityPage));

            navigationService.Configure("CreateAccountCredentialsPage",
                typeof(CreateAccountCredentialsPage));

            navigationService.Configure("CreateAccountConfirmationPage",
                typeof(CreateAccountConfirmationPage));

            // ContactUsPage
            navigationService.Configure("ContactUsLandingPage", typeof(ContactUsLandingPage));
            navigationService.Configure("ContactUsFormPage", typeof(ContactUsFormPage));
            navigationService.Configure("ContactUsConfirmPage", typeof(ContactUsConfirmPage));

            // HomePage
            navigationService.Configure("HomePage", typeof(HomePage));

            //BillingAndPaymentPage
            navigationService.Configure("BillingAndPaymentPage", typeof(BillingAndPaymentPage));

            // ForgotUsernamePage
            navigationService.Configure("ForgotUsernamePage", typeof(ForgotUsernamePage));

            // ForgotPasswordPage
            navigationService.Configure("ForgotPasswordPage", typeof(ForgotPasswordPage));

            // FAQPage
            navigationService.Configure("FAQPage", typeof(FAQPage));
            navigationService.Configure("FAQResultsPage", typeof(FAQResultsPage));

            navigationService.Configure("AccountInformationPage", typeof(AccountInformationPage));


            // ForgotUsernameSuccessPopup
            navigationService.Configure("ForgotUsernameSuccessPopup", typeof(ForgotUsernameSuccessPopup));

            // ForgotPasswordSuccessPopup
            navigationService.Configure("ForgotPasswordSuccessPopup", typeof(ForgotPasswordSuccessPopup));

            // ReportOutagePage
            navigationService.Configure("ReportOutagePage", typeof(ReportOutagePage));

            // ReportPhoneNumberOutagePage
            navigationService.Configure("ReportPhoneNumberOutagePage", typeof(ReportPhoneNumberOutagePage));

            // VerifyNearByAddressPage
            navigationService.Configure("VerifyNearByAddressPage", typeof(VerifyNearByAddressPage));

            // ConfirmationOutagePage
            navigationService.Configure("ConfirmationOutagePage", typeof(ConfirmationOutagePage));

            //MakePayment
            navigationService.Configure("MakePaymentUnauthenticatedPage",
                typeof(MakePaymentUnauthenticatedPage));

            //MakePaymentRedirect
            navigationService.Configure("PaymentuRedirectPage",
                typeof(PaymentusRedirectWebView));

            //PowerUsagePage
            navigationService.Configure("PowerUsagePage", typeof(PowerUsagePage));

            // Navigate to FAQ Web view 
            navigationService.Configure("FAQWebViewPage", typeof(FAQWebViewPage));

            // PDFView
            navigationService.Configure("PDFView", typeof(PDFView));

            //Webview
            navigationService.Configure("DetailedBillPage", typeof(DetailedBillPage));

            //Navigate to Payment Arrangement page
            navigationService.Configure("PaymentArrangementPage", typeof(PaymentArrangementPage));

            //Navigate to Payment Arrangement cancellation confirmation page
            navigationService.Configure("PACancellationConfirmationPage",
                typeof(PACancellationConfirmationPage));

            navigationService.Configure("PaymentArrangementIneligiblePage",
                typeof(PaymentArrangementIneligiblePage));

            navigationService.Configure("CreatePaymentArrangementPage",
                typeof(CreatePaymentArrangementPage));

            // StartServiceCreatePersonalIdentifierPage
            navigationService.Configure("StartServiceCreatePersonalIdentifierPage",
                typeof(StartServiceCreatePersonalIdentifierPage));

            // StartServiceStartDateRenewablePage
            navigationService.Configure("StartServiceStartDateRenewablePage",
                typeof(StartServiceStartDateRenewablePage));

            // StartServiceInstallationPage
            navigationService.Configure("LeasedServicesInstallationPage",
                typeof(LeasedServicesInstallationPage));

            // StartServiceCanelStartServiceConfirmationPage
            navigationService.Configure("CanelStartServiceConfirmationPage",
                typeof(CanelStartServiceConfirmationPage));

            navigationService.Configure("ChangeStartServiceDateConfirmationPage",
                typeof(ChangeStartServiceDateConfirmationPage));

            // StartDateChangePage
            navigationService.Configure("StartDateChangePage",
                typeof(StartDateChangePage));

            // StopServiceCancelStartServicePage
            navigationService.Configure("CancelStartServicePage",
                typeof(CancelStartServicePage));

            // StartServiceServiceAddressPage
            navigationService.Configure("StartServiceServiceAddressPage",
                typeof(StartServiceServiceAddressPage));

            // ManageApplicationsPage
            navigationService.Configure("ManageApplicationsPage", typeof(ManageApplicationsPage));

            // ManageApplicationInfoPage
            navigationService.Configure("ManageApplicationInfoPage", typeof(ManageApplicationInfoPage));

            // OpenSavedApplicationWebPage
            navigationService.Configure("OpenSavedApplicationWebPage", typeof(OpenSavedApplicationWebPage));

            // MyAccountPage
            navigationService.Configure("MyAccountPage", typeof(MyAccountPage));

            // ManageMyPremisesPage
            navigationService.Configure("ManageMyPremisesPage", typeof(ManageMyPremisesPage));

            // TenantOwnerPage
            navigationService.Configure("TenantOwnerPage", typeof(TenantOwnerPage));

            // LeasedServicesTermsAndConditionPage
            navigationService.Configure("LeasedServiceTermsAndConditionPage",
                typeof(LeasedServiceTermsAndConditionPage));

            // NotificationsPage
            navigationService.Configure("NotificationsPage", typeof(NotificationsPage));

            // Two keys point at the same page type, so navigating by either key opens
            // StartServiceLeasedServicesCustomerInformationPage.
            navigationService.Configure("StartServiceLeasedServicesCustomerInformationPage", typeof(StartServiceLeasedServicesCustomerInformationPage));
            navigationService.Configure("StartServiceCustomerInformationPage", typeof(StartServiceLeasedServicesCustomerInformationPage));
            // StartServiceMailingAddressPage
            navigationService.Configure("StartServiceMailingAddressPage",
                typeof(StartServiceMailingAddressPage));

            // StartServiceAccountAdditionsPage
            navigationService.Configure("StartServiceAccountAdditionsPage",
                typeof(StartServiceAccountAdditionsPage));

            // StartServiceSummaryPage
            navigationService.Configure("StartServiceSummaryPage",
                typeof(StartServiceSummaryPage));

            // StartServiceConformationPage
            navigationService.Configure("StartServiceConfirmationPage",
                typeof(StartServiceConfirmationPage));


            // Start Service MoveStopLandingPage
            navigationService.Configure("StartMoveStopLandingPage", typeof(StartMoveStopLandingPage));

            // StartServiceLandingPage
            navigationService.Configure("StartServiceLandingPage", typeof(StartServiceLandingPage));

            // AccountSecurityPage
            navigationService.Configure("AccountSecurityPage", typeof(AccountSecurityPage));

            // StopServiceLandingPage
            navigationService.Configure("StopServiceLandingPage", typeof(StopServiceLandingPage));

            // MoveServiceLandingPage
            navigationService.Configure("MoveServiceLanding", typeof(MoveServiceLanding));

            // BillSettingsPage
            navigationService.Configure("BillSettingsPage", typeof(BillSettingsPage));

            //StopServiceLeasedServiceInstallationPage
            navigationService.Configure("StopServiceLeasedServiceInstallationPage", typeof(StopServiceLeasedServiceInstallationPage));

            //StopServiceIntolightPage
            navigationService.Configure("StopServiceIntolightPage", typeof(StopServiceIntolightPage));

            //StopServiceLeasedEquipmentPage
            navigationService.Configure("StopServiceLeasedEquipmentPage", typeof(StopServiceLeasedEquipmentPage));

            // StopServiceDateSelectionPage
            navigationService.Configure("StopServiceDateSelectionPage", typeof(StopServiceDateSelectionPage));

            // StopServiceConfirmSummaryPage
            navigationService.Configure("StopServiceConfirmSummaryPage", typeof(StopServiceConfirmSummaryPage));

            // Enroll in Ebill
            navigationService.Configure("EbillEnrollPage", typeof(EbillEnrollPage));

            navigationService.Configure("EbillUnenrollPage", typeof(EbillUnenrollPage));

            // StopServiceDateSelectionPage
            navigationService.Configure("StopServiceDateSelectionPage", typeof(StopServiceDateSelectionPage));

            // StopServiceSummaryPage
            navigationService.Configure("StopServiceSummaryPage", typeof(StopServiceSummaryPage));

            // StartServiceMailingServcieNavigationPage
            navigationService.Configure("StartServiceMailingServiceNavigationPage", typeof(StartServiceMailingServiceNavigationPage));

            // TransferServiceConfirmationPage
            navigationService.Configure("TransferServiceConfirmationPage", typeof(TransferServiceConfirmationPage));

            //NotConnectedPage
            navigationService.Configure("NotConnectedPage", typeof(NotConnectedPage));

            //Redirect Page
            navigationService.Configure("RedirectPage", typeof(RedirectPage));

            // Update Page
            navigationService.Configure("UpdatePage", typeof(UpdatePage));
        }

        /// <summary>
        /// Returns whether this build may run and outputs the page for the outcome. Offline it
        /// returns false with a NotConnectedPage. A version below the platform minimum gives false
        /// with a RedirectPage or an UpdatePage. A supported version gives true with a LandingPage,
        /// or with a HomePage when remember-me is on.
        /// </summary>
        private bool AppSupported(out Page navigationPage)
        {
            Telemetry.Debug("AppSupported", GetType(), "AppSupported");
            bool appsupported = true;
            navigationPage = null;
            // When offline, no server call is made at all, so an offline start never reaches the
            // version comparison.
            if (networkStateManager.IsConnected)
            {
                try
                {
                    // The async fetch runs on a thread-pool thread, and the caller blocks until it
                    // finishes, because this method and the choosePage delegate that calls it are
                    // synchronous.
                    var appsupport = Task.Run(async () =>
                    {
                        return await Locator.AppManager.GetAppSupportInfoAsync();

                    }).GetAwaiter().GetResult();

                    Version currentAppVersion = new Version("1.0.0");
                    Version iOSminVersion = new Version("1.0.0");
                    Version droidMinVersion = new Version("1.0.0");
                    // Only the minimum version for the running platform is used. For example, a
                    // minimum of "2.4" with an installed version of "2.3.0" compares 3 against 4
                    // in the minor part, so the app is unsupported.
                    Version.TryParse(appsupport.minSupportedVersion.iOS, out iOSminVersion);
                    Version.TryParse(appsupport.minSupportedVersion.android, out droidMinVersion);
                    Version.TryParse(Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion(), out currentAppVersion);

                    // On any platform other than iOS or Android, appsupported keeps its initial
                    // true value.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            appsupported = currentAppVersion >= iOSminVersion;
                            break;
                        case Device.Android:
                            appsupported = currentAppVersion >= droidMinVersion;
                            break;
                        default:
                            break;
                    }
                    if (!appsupported)
                    {
                        bool isRedirectApp = false;
                        // redirectApp arrives as a string. bool.TryParse accepts "true" in any
                        // letter case, and any other value leaves the flag false, so the user is
                        // sent to UpdatePage.
                        bool.TryParse(appsupport.redirectApp, out isRedirectApp);

                        if (isRedirectApp)
                        {
                            navigationPage = new RedirectPage();
                        }
                        else
                        {
                            navigationPage = new UpdatePage();
                        }
                    }
                    else if (!Settings.IsOptedForRememberMe)
                        navigationPage = new LandingPage();
                    else
                        navigationPage = new HomePage();

                }
                catch (Exception ex)
                {
                    // Any exception, whether from the fetch, a missing field or the comparison, is
                    // logged and treated as supported. navigationPage then keeps whatever was
                    // assigned before the failure, which may be null.
                    Telemetry.Error(ex, GetType(), "AppSupported");
                    appsupported = true;
                }
            }
            else
            {
                navigationPage = new NotConnectedPage();
                return false;
            }
            return appsupported;
        }

        /// <summary>
        /// Read through Locator on each access, so it always reflects the locator's current
        /// settings object.
        /// </summary>
        protected IAppSettings Settings => Locator.Settings;

        /// <summary>
        /// OnStart is async void, so the rethrow in the catch block does not return to any caller.
        /// It is raised on the synchronization context that was active when the method started.
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                Telemetry.Debug("OnStart", GetType(), "OnStart");
                base.OnStart();
                var ev = EnvironmentService.Instance;

                // Both platform keys go in one string, and App Center uses the entry that matches
                // the running platform. Analytics and Crashes are the two services started.
                AppCenter.Start($"ios={ev.Settings.IOSAppCenterKey};android={ev.Settings.AndroidAppCenterKey}",
                    typeof(Analytics), typeof(Crashes));
                Crashes.FailedToSendErrorReport += OnCrashesFailedToSendErrorReport;
                // Handle when your app starts
                Settings.UserFullName = string.Empty;

                // Singleton to manage navigation between views
                NavigationService ns =
                    (NavigationService)SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
                // Singleton to manage dialogs
                DialogService d = (DialogService)SimpleIoc.Default.GetInstance<IDialogService>();

                // The outages activity is registered before the timers start. OnSleep stops the
                // timers and ResumeTimerActivities starts them again.
                TimerManager.TimerManagerInstance.RegisterTimerActivity(Locator.OutagesTimerActivity);
                TimerManager.TimerManagerInstance.StartTimerActivities();

                

                // The handler acts only when the user is authenticated. It runs the sign-out on
                // the main thread and passes the current page key, so the sign-out knows where it
                // was triggered from.
                MessagingCenter.Subscribe<Application>(this, "LogOut", async (obj) =>
                {
                    if (Locator.AuthenticationService.IsAuthenticated)
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await Locator.Helper.PerformSignoutAsync(Locator.Navigation.CurrentPageKey);
                        });
                    }
                });

                // Handle when your app starts
                Settings.BiometricAuthComplete = false;
                
                // The first navigation happens only after App Center, the timers and the LogOut
                // subscription are set up.
                await NavigateToDefaultPageAsync(AppSupportNavigate);

            }
            catch (Exception exc)
            {
                Telemetry.Error(exc, GetType(), "OnStart");
                throw;
            }
        }

        /// <summary>
        /// The UTC time is saved to settings before the timers stop, and the timers stay stopped
        /// until OnResume calls ResumeTimerActivities.
        /// </summary>
        protected override void OnSleep()
        {
            base.OnSleep();
            Settings.EnteredBackgroundTime = DateTime.UtcNow;
            TimerManager.TimerManagerInstance.StopTimerActivities();
            // Handle when your app sleeps
        }

        /// <summary>
        /// Picks the page in this order. A failed support check keeps the page from AppSupported.
        /// Required email verification comes next when that feature is enabled. After that comes
        /// the existing stack, adjusted for remember-me, and finally a fresh LandingPage or
        /// HomePage.
        /// </summary>
        private Page AppSupportNavigate()
        {
            Telemetry.Debug("AppSupportNavigate", GetType(), "AppSupportNavigate");

            Page navigationPage = null; ;

            var ns = (NavigationService)SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
            // If this returns false, the NotConnectedPage, RedirectPage or UpdatePage it produced
            // is returned without further checks.
            bool isSuppotred = AppSupported(out navigationPage);            
            RedirectChecked = true;

            if (isSuppotred)
            {
                // Send to Email Verification Page if required & is enabled
                if (Features.EmailVerification.Enabled && Locator.CredentialsService.RequiresEmailVerification)
                {
                    // This branch runs only when the EmailVerification feature is enabled and the
                    // credentials service reports that verification is required, and it takes
                    // precedence over the existing stack and remember-me.
                    navigationPage = new EmailVerification(); ;
                }
                else if (!(ns.NavigationPage is null))
                {
                    // On a resume, the current page is kept unless its key is one of the
                    // blocked-start pages. This means a user who was left on UpdatePage moves on
                    // once the version passes.
                    if (!UnsupportedAppPageKeys.Contains(ns.CurrentPageKey))
                        navigationPage = ns.NavigationPage.CurrentPage;

                    // With remember-me on and the session not expired, HomePage replaces whatever
                    // page the step above kept.
                    if (Settings.IsOptedForRememberMe && !Locator.AuthenticationService.isSessionExpired)
                    {
                        //when opt for remember me, if application is manually closed and opened then 
                        // it should navigate to home page.
                        navigationPage = new HomePage();

                    }
                }
                else if (navigationPage is null)
                {
                    // AppSupported already assigns LandingPage or HomePage whenever it reports
                    // support, so this branch applies when its catch block ran before any page was
                    // assigned.
                    if (!Settings.IsOptedForRememberMe)
                        navigationPage = new LandingPage();
                    else
                        navigationPage = new HomePage();
                }
            }

            return navigationPage;
        }

        /// <summary>
        /// RedirectChecked is cleared first, so the full connectivity and version check runs again
        /// on every resume before any page is chosen.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            RedirectChecked = false;
            // Handle when your app resumes
            await NavigateToDefaultPageAsync(AppSupportNavigate);
            // The timers restart only after the await completes, so they stay stopped while
            // content loads and the new page is pushed.
            ResumeTimerActivities();
        }

        /// <summary>
        /// When ReduceCountForBackgroundDateTime returns true, the registered activities run
        /// immediately. The schedule then starts again in either case.
        /// </summary>
        public void ResumeTimerActivities()
        {
            if (TimerManager.TimerManagerInstance.ReduceCountForBackgroundDateTime())
            {
                TimerManager.TimerManagerInstance.InvokeTimerActivities();
            }

            TimerManager.TimerManagerInstance.StartTimerActivities();

        }

        private void OnCrashesFailedToSendErrorReport(object sender, FailedToSendErrorReportEventArgs e)
        {
            // A failed crash upload is only written to the console with its report id, and it is
            // not retried here.
            Console.WriteLine($"Crash failed to send. Id: {e.Report.Id}");
        }
    }
}
