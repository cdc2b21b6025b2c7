/*
 * Drives the home landing page, bound to the shared landing view model from App.Locator, with an
 * outage map and a storm alert accordion filled from App.SitecoreOutageMapItem. On appearing it
 * first looks for an app-support redirect and navigates there if one is found. Otherwise it
 * refreshes the alert and the map, then lets the view model load its data. "Outages" and "Storm"
 * messages from a timer activity and the content service refresh the map and the alert while the
 * page lives. Links in the alert HTML open outside the app, and the back button asks the platform
 * to close the app.
 */
using System;
using System.Net.NetworkInformation;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Interfaces;
using Polly.Retry;
using DALSALIN.Mobile.Enums;
using Polly;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Dependency;
using DependencyService = Xamarin.Forms.DependencyService;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
    {
        private LandingViewModel landingViewModel;
        private OutagesViewModel outagesViewModel;
        protected IDalsalinNavigationService navigationService;

        public LandingPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.Home;
            landingViewModel = App.Locator.LandingViewModel;
            landingViewModel.SitecoreContent = App.SitecoreContent?.HomePageItem;
            outagesViewModel = App.Locator.OutagesViewModel;
            BindingContext = landingViewModel;

            // Subscriptions are keyed by sender type and message name, so only "Outages" messages
            // sent by an OutagesTimerActivity reach this handler.
            MessagingCenter.Subscribe<OutagesTimerActivity>(this, "Outages", (sender) =>
            {
                // The message may arrive off the UI thread, so map updates are marshalled to the
                // main thread before touching the view.
                Device.BeginInvokeOnMainThread(() =>
                {
                    outageMap.SetOutages(outagesViewModel.OutageMapEvents);
                    SetMapToDefaultLocation(outageMap);

                });
            });

            MessagingCenter.Subscribe<SitecoreContentService>(this, "Storm", (sender) =>
            {
                StormLandingAlert();
            });

            outageMap.ZoomControlsEnabled = false;
            outageMap.CurrentLocationControlEnabled = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Reapplies the platform status bar colour on every layout pass, for example after a
            // rotation.
            DependencyService.Get<IDevicePlatform>().SetStatusbarColor();
        }

        public void StormLandingAlert()
        {
            // The flag is a string, so only the exact value "1" shows the alert; null, empty, "0"
            // or "true" all hide it.
            if (!string.IsNullOrEmpty(App.SitecoreOutageMapItem?.ShowLandingAlert) && App.SitecoreOutageMapItem.ShowLandingAlert.Equals("1"))
            {
                StormLandingAccordion.IsVisible = true;
                StormLandingAccordion.Title = App.SitecoreOutageMapItem.AlertLandingTitle;
                htmlData.Html = App.SitecoreOutageMapItem.AlertLandingText;
                StormLandingAccordion.HeaderBackgroundColor = ColorConverters.FromHex(App.SitecoreOutageMapItem.AlertLandingHeaderColor);
            }
            else
            {
                StormLandingAccordion.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs when the page is loaded to refresh the site and load the 
        /// data.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                //check for app support redirection
                string appSupportRedirectPage = null;
                bool isRedirected = false;

                // RedirectChecked is set only when a redirect page is returned, so an empty result
                // means the lookup runs again on each later appearance.
                if (!App.RedirectChecked)
                {
                    appSupportRedirectPage = await GetAppSupportRedirectPage();

                    if (!string.IsNullOrEmpty(appSupportRedirectPage))
                    {
                        isRedirected = true;
                        App.RedirectChecked = true;
                    }
                }

                if (isRedirected && !string.IsNullOrWhiteSpace(appSupportRedirectPage))
                {
                    await App.Locator.Navigation.NavigateToAsync(appSupportRedirectPage);
                    // Returning here skips base.OnAppearing, the map reset and the view model load
                    // for this appearance.
                    return;
                }

                StormLandingAlert();
                outageMap.ZoomControlsEnabled = false;
                outageMap.CurrentLocationControlEnabled = false;
                base.OnAppearing();
                SetMapToDefaultLocation(outageMap);

                await landingViewModel.OnAppearingAsync();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OnAppearing));
            }
        }

        public void htmllabel_Navigating(object sender, WebNavigatingEventArgs args)
        {
            if (args.Url.StartsWith("file://"))
            {
                return;
            }

            Device.OpenUri(new Uri(args.Url));
            args.Cancel = true;
        }

        protected void btnGasLeak_Click(object sender, EventArgs e)
        {
            frGasLeakPopup.IsVisible = true;
        }

        protected void btnOk_Click(object sender, EventArgs e)
        {
            frGasLeakPopup.IsVisible = false;
        }
        private void StormOutageAccordion_AccordionClickEvent(object sender, EventArgs e)
        {
            if (StormLandingAccordion.IsOpen)
            {
                htmllabel.HeightRequest = Convert.ToDouble(App.SitecoreOutageMapItem.LandingAlertHeight);
                AlertBGColor();
            }
            else
            {
                // When the accordion is collapsed the surrounding frame drops its alert colour and
                // shows no background.
                StormLandingFrameLayer.BackgroundColor = Color.Transparent;
            }
        }

        public void AlertBGColor()
        {
            var WVColor = landingViewModel.UIColorConverters(App.SitecoreOutageMapItem.AlertLandingHeaderColor);
            StormLandingFrameLayer.BackgroundColor = WVColor;
        }

        protected override bool OnBackButtonPressed()
        {
            var closeApplication = DependencyService.Get<ICloseApplication>();
            closeApplication?.closeApplication();
            return true;
        }

        /// <summary>
        /// This overload also records the navigation service and passes destinationPage to the view
        /// model.
        /// </summary>
        public LandingPage(IDalsalinNavigationService navigationService, string destinationPage = null)
        {
            InitializeComponent();
            this.navigationService = navigationService;
            CurrentNavIcon = NavigationBarIconType.Home;
            landingViewModel = App.Locator.LandingViewModel;
            landingViewModel.SitecoreContent = App.SitecoreContent?.HomePageItem;
            BindingContext = landingViewModel;
            landingViewModel.DestinationPage = destinationPage;
        }
    }
}
