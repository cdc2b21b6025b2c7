/*
 * A shared base page that hosts a derived page's content inside a placeholder and drives a bottom
 * navigation bar of selected and unselected tab images. Setting CurrentNavIcon shows the selected
 * image for that tab. Tapping an unselected image routes through App.Locator.Navigation to a
 * target page, choosing sign-in or landing pages when no auth token is stored. Outage and bill
 * taps first try to clear an SST flow stack. The class also lets derived pages recenter a map from
 * device coordinates or session outage events, pick an app-support redirect page, and report each
 * appearance to telemetry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseContentPage : ContentPage
    {
        /// <summary>
        /// Backing field for CurrentNavIcon; holds the default enum value until a derived page
        /// assigns a tab.
        /// </summary>
        Enums.NavigationBarIconType currentNavIcon;

        /// <summary>
        /// Resolved from App.Locator on every access rather than cached in a field.
        /// </summary>
        protected IAppSettings Settings => App.Locator.Settings;

        protected IHelper Helper => App.Locator.Helper;
        /// <summary>
        /// The tap handlers compare against this value to ignore a tap on the tab already marked as
        /// current.
        /// </summary>
        protected Enums.NavigationBarIconType CurrentNavIcon
        {
            get
            {
                return currentNavIcon;
            }
            set
            {
                currentNavIcon = value;
                // Assigning the property is what updates the images, so writing the backing field
                // directly would leave the bar showing the wrong tab.
                SetNavigationBarIcon();
            }
        }

        /// <summary>
        /// Read by GetAppSupportRedirectPage to decide between the remote version check and the
        /// not-connected page.
        /// </summary>
        INetworkStateManager networkStateManager;

        /// <summary>
        /// Derived pages place their view here, which swaps the placeholder's Content.
        /// </summary>
        public View BaseContent
        {
            get => ContentPlaceHolder.Content;
            set => ContentPlaceHolder.Content = value;
        }

        public BaseContentPage()
        {
            InitializeComponent();
            // Taken once in the constructor and reused for every later connectivity check.
            networkStateManager = App.Locator.DependencyService.Get<INetworkStateManager>();

            // Every constructed page subscribes to the same message, so each live instance
            // receives it.
            MessagingCenter.Subscribe<Application>(this, "ConnectionLost", async (sender) =>
            {
                // Only the page currently on top of the navigation page reacts, so a single
                // "ConnectionLost" message leads to one navigation instead of one per subscribed
                // page.
                if (App.Locator.Navigation.NavigationPage?.CurrentPage != this) return;
                await App.Locator.Navigation.NavigateToAsync("NotConnectedPage");
            });

            //Remove the text of the back button on the navigation bar
            NavigationPage.SetBackButtonTitle(this, " ");
        }

        /// <summary>
        /// Only turns on the selected image for the current tab and hides its unselected one; it
        /// never restores the other tabs, so each page is expected to set its tab once.
        /// </summary>
        void SetNavigationBarIcon()
        {
            switch (CurrentNavIcon)
            {
                case Enums.NavigationBarIconType.MyBill:
                    imgBillUnSelected.IsVisible = false;
                    imgBillSelected.IsVisible = true;
                    break;
                case Enums.NavigationBarIconType.Outage:
                    imgOutageUnSelected.IsVisible = false;
                    imgOutageSelected.IsVisible = true;
                    break;
                case Enums.NavigationBarIconType.MyAccount:
                // CreateAccount shares the account tab images with MyAccount.
                case Enums.NavigationBarIconType.CreateAccount:
                    imgAccountUnSelected.IsVisible = false;
                    imgAccountSelected.IsVisible = true;
                    break;
                // Home and any other enum value fall here, so the home tab is highlighted by
                // default.
                default:
                    imgHomeUnSelected.IsVisible = false;
                    imgHomeSelected.IsVisible = true;
                    break;
            }
        }

        async void imgHomeUnSelected_Tapped(object sender, EventArgs e)
        {
            if (CurrentNavIcon == Enums.NavigationBarIconType.Home) return;
            // A non-empty auth token is the logged-in test here; with no token the user goes to
            // "LandingPage" instead of "HomePage".
            if (!String.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
            {
                await App.Locator.Navigation.NavigateToAsync("HomePage");
            }
            else
            {
                await App.Locator.Navigation.NavigateToAsync("LandingPage");
            }
        }

        /// <summary>
        /// Taps on this tab are ignored when Outage is already the current tab.
        /// </summary>
        async void imgOutagesUnSelected_Tapped(object sender, EventArgs e)
        {
            if (CurrentNavIcon == Enums.NavigationBarIconType.Outage) return;

            try
            {
                if (IsCustomerInSSTFlow())
                {
                    //If user is in one of SST flow
                    await ((NavigationService)App.Locator.Navigation).ClearSSTFlowStack("ManageMyPremisesPage");
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(imgOutagesUnSelected_Tapped));
            }
            finally
            {
                // Runs in finally, so the outages page opens even if the cast to NavigationService
                // or ClearSSTFlowStack throws; that exception is only logged.
                await App.Locator.Navigation.NavigateToAsync("OutagesPage");
            }
        }

        async void imgBillUnSelected_Tapped(object sender, EventArgs e)
        {
            if (CurrentNavIcon == Enums.NavigationBarIconType.MyBill) return;

            try
            {
                if (IsCustomerInSSTFlow())
                {
                    //If user is in one of SST flow
                    await ((NavigationService)App.Locator.Navigation).ClearSSTFlowStack("ManageMyPremisesPage");
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(imgBillUnSelected_Tapped));
            }
            finally
            {
                //Check whether user has already logged in
                if (!String.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                {
                    await App.Locator.Navigation.NavigateToAsync("DetailedBillPage");
                }
                else
                {
                    // The chosen tab travels with the sign-in navigation, so the sign-in page
                    // receives MyBill as the requested tab.
                    NavigationInfo navigationInfo = new NavigationInfo();
                    navigationInfo.SelectedBarIcon = Enums.NavigationBarIconType.MyBill;
                    await App.Locator.Navigation.NavigateToAsync("SignInPage", navigationInfo);
                }
            }
        }

        async void imgAccountUnSelected_Tapped(object sender, EventArgs e)
        {
            if (CurrentNavIcon == Enums.NavigationBarIconType.MyAccount)
            {
                // On the account tab but on a deeper page than "MyAccountPage" and logged in: the
                // user is asked to confirm before returning, and nothing happens on the root page
                // or with no token.
                if (App.Locator.Navigation.CurrentPageKey != "MyAccountPage" &&
                    !String.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                {
                    await App.Locator.DialogService.ShowMessage("By navigating away from this page, any changes you have made may be lost. Would you like to continue?",
                                "Return to Account Settings",
                                "Let's go!",
                                "No thanks",
                                async (x) =>
                                {
                                    // The dialog reports the user's choice as a bool, and only
                                    // true leads to navigation.
                                    await CancelCurrentMyAccountFlowPopupCallBackAsync(x);
                                });
                }
            }
            else
            {
                // A CreateAccount tab is not equal to MyAccount, so it also reaches this branch
                // and navigates without the confirmation dialog.
                if (!String.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                {
                    await App.Locator.Navigation.NavigateToAsync("MyAccountPage");
                }
                else
                {
                    NavigationInfo navigationInfo = new NavigationInfo();
                    navigationInfo.SelectedBarIcon = Enums.NavigationBarIconType.MyAccount;
                    await App.Locator.Navigation.NavigateToAsync("SignInPage", navigationInfo);
                }
            }
        }

        /// <summary>
        /// To check whether customer is under one of start service flows
        /// </summary>
        /// <returns></returns>
        bool IsCustomerInStartFlow()
        {
            bool isInStartFlow = false;
            // Matching is on the exact page key string, so renamed or added start-service pages
            // must be listed here to count.
            switch (App.Locator.Navigation.CurrentPageKey)
            {
                case "StartServiceServiceAddressPage":
                case "StartServiceStartDateRenewablePage":
                case "StartServiceAccountAdditionsPage":
                case "LeasedServicesInstallationPage":
                case "TenantOwnerPage":
                case "StartServiceCreatePersonalIdentifierPage":
                case "StartServiceLeasedServicesCustomerInformationPage":
                case "StartServiceMailingAddressPage":
                case "StartServiceMailingServiceNavigationPage":
                case "LeasedServiceTermsAndConditionPage":
                case "StartServiceSummaryPage":
                case "StartServiceConfirmationPage":
                    isInStartFlow = true;
                    break;
            }
            return isInStartFlow;
        }

        /// <summary>
        /// To check whether customer is under one of stop service flows
        /// </summary>
        /// <returns></returns>
        bool IsCustomerInStopFlow()
        {
            bool isInStopFlow = false;
            switch (App.Locator.Navigation.CurrentPageKey)
            {
                case "StopServiceSummaryPage":
                case "StopServiceConfirmSummaryPage":
                case "StopServiceDateSelectionPage":
                case "StopServiceIntolightPage":
                case "StopServiceLandingPage":
                case "StopServiceLeasedEquipmentPage":
                case "StopServiceLeasedServiceInstallationPage":
                    isInStopFlow = true;
                    break;
            }
            return isInStopFlow;
        }

        /// <summary>
        /// To check whether customer is in any one of the service change flows (e.g. start, stop or transfer)
        /// </summary>
        /// <returns></returns>
        bool IsCustomerInSSTFlow()
        {
            // True when the current key is a start or stop flow page, or exactly
            // "TransferServiceConfirmationPage".
            return IsCustomerInStartFlow() || IsCustomerInStopFlow() || App.Locator.Navigation.CurrentPageKey == "TransferServiceConfirmationPage";
        }

        /// <summary>
        /// Handle the popup response message on the MyAccount page after the user has clicked on any of the tabs on the navigation bar.
        /// </summary>
        /// <param name="isAgreed"></param>
        async Task CancelCurrentMyAccountFlowPopupCallBackAsync(bool isAgreed)
        {
            if (isAgreed)
            {
                // When this page's ClassId equals this identifier it navigates forward to
                // "MyAccountPage" instead of popping the stack back to it.
                if (this.ClassId == "PaymentusRedirectWebView")
                {
                    await App.Locator.Navigation.NavigateToAsync("MyAccountPage");
                }
                else
                {
                    // Casts the navigation service to NavigationService; a different
                    // implementation would throw here.
                    await ((NavigationService)App.Locator.Navigation).PopToPage("MyAccountPage");
                }
            }
        }

        /// <summary>
        /// Set a map zoom level and area to start.
        /// </summary>
        /// <param name="contractAccountId">Focus on user or provided outage location by default</param>
        public void SetMapToDefaultLocation(CustomMap map, string contractAccountId = null)
        {
            // Coordinates of exactly 0,0 count as no device location, so the user marker is
            // hidden.
            if (App.DeviceLatitude == 0 && App.DeviceLongitude == 0)
            {
                map.IsShowingUser = false;
            }
            else if (AppSession.UserOutageMapEvents?.Count == 0)
            {
                // Set only when the event list exists and is empty; with a null list, 0,0
                // excluded, IsShowingUser keeps its earlier value.
                map.IsShowingUser = true;
            }

            // Three zoom levels: a matching outage event gets a 0.5 mile radius around it,
            // otherwise a shown user gets 2 miles around the device, otherwise a 15 mile radius
            // around a fixed default point.
            if (AppSession.UserOutageMapEvents?.Count > 0 && contractAccountId != null && AppSession.UserOutageMapEvents.Any(x => x.Name == contractAccountId))
            {
                // Any has already confirmed a match, so Find returns the first event whose Name
                // equals the contract account id and is not null.
                var targetOutageMapEvent = AppSession.UserOutageMapEvents.Find(x => x.Name == contractAccountId);
                var latValue = targetOutageMapEvent.Latitude;
                var longValue = targetOutageMapEvent.Longitude;
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latValue, longValue), Distance.FromMiles(0.5)));
            }
            else if (map.IsShowingUser)
            {
                //set map location to the device location
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(App.DeviceLatitude, App.DeviceLongitude), Distance.FromMiles(2)));
            }
            else
            {
                //set map location to a default spot
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(47.614033, -122.195030), Distance.FromMiles(15)));
            }
        }

        /// <summary>
        /// Returns an empty string when no redirect is needed, "UpdatePage" or "RedirectPage" when
        /// the installed version is below the platform's minimum, and "NotConnectedPage" when
        /// offline.
        /// </summary>
        public async Task<string> GetAppSupportRedirectPage()
        {
            // Stays empty if the remote call throws, so a failed check lets the caller continue as
            // if supported.
            string appSupportRedirectPage = string.Empty;

            //If app is connected
            if (networkStateManager.IsConnected)
            {
                try
                {
                    // Any exception here, including a null response or null version fields, is
                    // logged and the method then returns the empty string.
                    AppSupportResponse appSupportResult = await App.Locator.AppManager.GetAppSupportInfoAsync();
                    Version validVersion = new Version("1.0.0");
                    // Each platform's minimum is parsed separately, and only the one matching
                    // Device.RuntimePlatform is compared.
                    Version.TryParse(appSupportResult.minSupportedVersion.iOS, out validVersion);
                    Version validVersionA = new Version("1.0.0");
                    Version.TryParse(appSupportResult.minSupportedVersion.android, out validVersionA);
                    Version deviceApp = new Version("1.0.0");
                    Version.TryParse(Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion(), out deviceApp);
                    bool didSupport = true;
                    // Example: device "1.2.0" against an iOS minimum "1.3.0" gives didSupport
                    // false on iOS.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            didSupport = (deviceApp >= validVersion) ? true : false;
                            break;
                        case Device.Android:
                            didSupport = (deviceApp >= validVersionA) ? true : false;
                            break;
                        // Platforms other than iOS and Android keep didSupport true and get no
                        // redirect.
                        default:

                            break;
                    }

                    bool redirectVal = false;
                    // redirectApp must parse as a boolean "true"; any other text, or a failed
                    // parse, leaves false and selects "UpdatePage".
                    Boolean.TryParse(appSupportResult.redirectApp, out redirectVal);

                    //If not supported redirect to app support page.
                    if (!didSupport)
                    {
                        if (redirectVal)
                        {
                            appSupportRedirectPage = "RedirectPage";
                        }
                        else
                        {
                            appSupportRedirectPage = "UpdatePage";
                        }
                    }

                    return appSupportRedirectPage;
                }
                catch (Exception ex)
                {
                    // Falls through to the final return, which yields the empty string.
                    App.Telemetry.Error(ex, this.GetType(), nameof(GetAppSupportRedirectPage));
                }
            }
            else
            {
                // No version check is attempted while offline.
                appSupportRedirectPage = "NotConnectedPage";
            }

            return appSupportRedirectPage;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Uses the runtime type name, so each derived page logs its own class name rather than
            // BaseContentPage.
            App.Telemetry.UserEvent($"{this.GetType().Name}", null);
        }
    }
}
