/*
 * Home screen that wires view models taken from App.Locator to an outage map, an outage
 * notifications view and a storm alert accordion. The constructor binds those view models, draws
 * the current outages and subscribes to MessagingCenter messages ("Outages", "Storm",
 * "SelectedAccountChanged") that later refresh the map or the alert. OnAppearing awaits a content
 * reset and the view model's appearing work, then reapplies the map settings, recentres the map
 * and shows or hides the storm alert. The page also toggles a gas leak popup, sends non-local
 * links from embedded HTML to the system browser and handles the back button itself.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Dependency;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DependencyService = Xamarin.Forms.DependencyService;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        /// <summary>
        /// Supplies OutageMapEvents, the outage data drawn on the map, and is read again each time
        /// outages are refreshed.
        /// </summary>
        OutagesViewModel outagesViewModel;
        HomeViewModel homeVM;

        public HomePage()
        {
            try
            {
                InitializeComponent();
                outagesViewModel = App.Locator.OutagesViewModel;
                CurrentNavIcon = DALSALIN.Mobile.Enums.NavigationBarIconType.Home;
                homeVM = App.Locator.HomeViewModel;
                // If Sitecore content has not loaded, the null-conditional leaves SitecoreContent
                // null instead of throwing.
                homeVM.SitecoreContent = App.SitecoreContent?.HomePageItem;
                homeVM.ResetContent();
                // The notifications view binds to a child view model, while the rest of the page
                // binds to homeVM.
                outageNotificationViewHolder.BindingContext = homeVM.OutageNotificationsViewModel;
                BindingContext = homeVM;

                // Indicate activity until all content has loaded

                homeVM.IsActivityInProgress = true;

                // Outage updates change the map, a UI element, so the redraw and recentre run on
                // the main thread.
                MessagingCenter.Subscribe<OutagesTimerActivity>(this, "Outages", (sender) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        outageMap.SetOutages(outagesViewModel.OutageMapEvents);
                        SetMapToDefaultLocation(outageMap, homeVM?.SelectedAccount?.AccountNumber);
                    });
                }, null);

                MessagingCenter.Subscribe<SitecoreContentService>(this, "Storm", (sender) =>
                {
                    StormHomeAlert();
                }, null);

                // The message argument is the newly selected account number, used to recentre the
                // map.
                MessagingCenter.Subscribe<HomeViewModel,string>(this, "SelectedAccountChanged", (sender, arg) =>
                {
                    SetMapToDefaultLocation(outageMap, arg);
                }, null);

                // Draws the outages already known, so the map is filled before any "Outages"
                // message arrives.
                outageMap.SetOutages(outagesViewModel.OutageMapEvents);
                outageMap.ZoomControlsEnabled = false;
                outageMap.CurrentLocationControlEnabled = false;
                

                homeVM.IsActivityInProgress = false;
                StormHomeAlert();
            }
            catch (Exception ex)
            {
                // Construction errors are logged to telemetry instead of being thrown, so the page
                // is still created.
                App.Telemetry.Error(ex, this.GetType(), ".ctor");
            }

        }

        public void StormHomeAlert()
        {
            // The alert shows only when ShowLandingAlert is exactly "1"; a missing item, an empty
            // value or "0" hides it.
            if(!string.IsNullOrEmpty(App.SitecoreOutageMapItem?.ShowLandingAlert) && App.SitecoreOutageMapItem.ShowLandingAlert.Equals("1")) {
                StormHomeAccordion.IsVisible = true;
                StormHomeAccordion.Title = App.SitecoreOutageMapItem.AlertLandingTitle;
                htmlcontent.Html = App.SitecoreOutageMapItem.AlertLandingText;
                // The header colour is parsed from the hex string in the same content item.
                StormHomeAccordion.HeaderBackgroundColor = Color.FromHex(App.SitecoreOutageMapItem.AlertLandingHeaderColor);
            } else {
                StormHomeAccordion.IsVisible = false;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Reapplies the platform status bar colour on every layout pass, such as after a
            // rotation.
            DependencyService.Get<DALSALIN.Mobile.Interfaces.IDevicePlatform>().SetStatusbarColor();
        }

        protected async override void OnAppearing()
        {
            // The content reset is awaited before the notifications view and the view model's
            // appearing work run.
            await homeVM.ResetContent();
            outageNotificationViewHolder.ParentPageOnAppearing();

            await homeVM.OnAppearingAsync();
            base.OnAppearing();

            outageMap.SetOutages(outagesViewModel.OutageMapEvents);
            outageMap.ZoomControlsEnabled = false;
            outageMap.CurrentLocationControlEnabled = false;
            // Map settings are applied again on every appearance, and here the user's location is
            // also hidden.
            outageMap.IsShowingUser = false;

            // The map is recentred only when an account is selected.
            if (homeVM.SelectedAccount != null) 
            { 
                SetMapToDefaultLocation(outageMap, homeVM?.SelectedAccount?.AccountNumber); 
            }

            

            homeVM.IsActivityInProgress = false;
            StormHomeAlert();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            homeVM.OnDisappearingAsync();
        }

        protected void btnGasLeak_Click(object sender, EventArgs e)
        {
            frGasLeakPopup.IsVisible = true;
        }

        protected void btnOk_Click(object sender, EventArgs e)
        {
            frGasLeakPopup.IsVisible = false;
        }

        private void StormHomeAccordion_AccordionClickEvent(object sender, EventArgs e)
        {
            if (StormHomeAccordion.IsOpen)
            {
                // When the accordion opens, the label height comes from LandingAlertHeight, so
                // "250" gives 250.0, and the frame takes the header colour.
                htmllabel.HeightRequest = Convert.ToDouble(App.SitecoreOutageMapItem.LandingAlertHeight);
                Color viewBackgroundColor = homeVM.UIColorConverters(App.SitecoreOutageMapItem.AlertLandingHeaderColor);
                StormHomeFrameLayer.BackgroundColor = viewBackgroundColor;

            }
            else
            {
                StormHomeFrameLayer.BackgroundColor = Color.Transparent;
            }

        }

        public void htmllabel_home_Navigating(object sender, WebNavigatingEventArgs data)
        {
            if (data.Url.StartsWith("file://"))
            {
                return;
            }

            Device.OpenUri(new Uri(data.Url));
            data.Cancel = true;
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // With one page on the stack, the page asks the platform service to close the app.
                if (App.Locator.Navigation.NavigationPage.Navigation.NavigationStack.Count == 1)
                {
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                    return true;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnBackButtonPressed");
            }

            // Returning true marks back as handled on every path, so this page never lets the
            // default back navigation run.
            return true;
        }
    }
}
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
