/*
 * Code-behind for the outage screen, which shows outages as pins on a map, as a list, or as a
 * legend, plus an optional storm alert panel. The constructor wires controls to a shared view
 * model, hands it the map, and subscribes to a timer message that redraws the pins whenever it
 * fires. OnAppearing attaches the entry behaviors, re-centres the map, awaits the view model's
 * refresh and redraws the pins; OnDisappearing detaches the behaviors again. The tap handlers
 * switch the visible panel and the search bar, while the accordion handlers keep the three alert
 * panels from staying open together.
 */
using System;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;

using DALSALIN.Mobile.Models;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;

namespace DALSALIN.Mobile.Views
{
    public partial class OutagesPage : BaseContentPage
    {
        /// <summary>
        /// Shared instance from App.Locator, so its state survives rebuilding this page; the map is
        /// handed to it in the constructor.
        /// </summary>
        private OutagesViewModel outagesViewModel;

        public OutagesPage()
        {
            try
            {
                InitializeComponent();
                // Each list row is built by CreateOutageCell instead of a template declared in
                // XAML.
                outageListView.ItemTemplate = new DataTemplate(CreateOutageCell);

                CurrentNavIcon = NavigationBarIconType.Outage;
                searchBarName.SearchButtonPressed += SearchBarName_SearchButtonPressed;
                // The page starts in map view: list and legend content are hidden until their tab
                // is tapped.
                slLegendViewContent.IsVisible = slListViewContent.IsVisible = false;

                outagesViewModel = App.Locator.OutagesViewModel;
               
                outagesViewModel.SitecoreContent = App.SitecoreContent?.OutageMapItem;
                this.BindingContext = outagesViewModel;

                // Only Android binds the image picker to the view model's PickerItems and listens
                // for its selection.
                if (Device.RuntimePlatform == "Android")
                {
                    CustomPickerWithImage.SetBinding(Picker.ItemsSourceProperty, "PickerItems");
                    CustomPickerWithImage.ItemSelected += this.CustomPickerWithImageOnItemSelected;
                }

                outageMap.CustomPins = new System.Collections.ObjectModel.ObservableCollection<CustomPin>();
                outageMap.ZoomControlsEnabled = true;

                // Deferred to the UI thread, so the default location is applied after the
                // constructor returns rather than during it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetMapToDefaultLocation(outageMap);
                });
                if (outageMap.IsShowingUser)
                {
                    outageMap.CurrentLocationControlEnabled = true;
                }
                // The view model holds this reference so it can act on the map directly.
                outagesViewModel.OutageMap = outageMap;

                // The OutagesTimerActivity sender posts "Outages" to signal that OutageMapEvents
                // has changed; the pins are redrawn on the UI thread because the message may
                // arrive on another thread.
                MessagingCenter.Subscribe<Utilities.OutagesTimerActivity>(this, "Outages", (sender) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        outageMap.SetOutages(outagesViewModel.OutageMapEvents);
                    });

                });

                StormAlert();
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so a failed build still surfaces to whoever
                // navigated here.
                App.Telemetry.Error(ex, GetType());
                throw;
            }
        }

        public void StormAlert()
        {
            // The panel is shown only when ShowOutageAlert is exactly "1"; null, empty or any
            // other value hides it.
            if (!string.IsNullOrEmpty(App.SitecoreOutageMapItem?.ShowOutageAlert) && App.SitecoreOutageMapItem.ShowOutageAlert.Equals("1"))
            {
                StormOutageAccordion.IsVisible = true;
                StormOutageAccordion.Title = App.SitecoreOutageMapItem.AlertOutageTitle;
                // The hex string is parsed by Xamarin.Essentials and cast to a Xamarin.Forms
                // Color.
                StormOutageAccordion.HeaderBackgroundColor = (Color)Xamarin.Essentials.ColorConverters.FromHex(App.SitecoreOutageMapItem.AlertOutageHeaderColor);
                html.Html = App.SitecoreOutageMapItem.AlertOutageText;
                AlertOutagecolor();

            }
            else
            {
                StormOutageAccordion.IsVisible = false;
                if (Device.RuntimePlatform == "iOS")
                {
                    // On iOS the report-outage block moves up 15 units to close the space left by
                    // the hidden panel.
                    reportOutageStack.Margin = new Thickness(0, -15, 0, 0);
                }
            }
        }

        // stormoutage webview
        void htmllabel_Outage_Navigating(System.Object sender, Xamarin.Forms.WebNavigatingEventArgs value)
        {
            if (value.Url.StartsWith("file://"))
            {
                return;
            }

            // Any other link opens outside the app and the in-view navigation is cancelled.
            Device.OpenUri(new Uri(value.Url));
            value.Cancel = true;
        }

        /// <summary>
        /// Handles ItemSelected event for accounts selection picker
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void CustomPickerWithImageOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The cast throws if the picker ever holds an item of another type.
            this.outagesViewModel.SelectedAccount = (CustomImagePickerItem)e.SelectedItem;
        }

        private void AddBehaviors()
        {
            // This fix added due to the entry fields going outside of the popup
            if (this.emailEntry.Behaviors.Count == 0)
            {
               
                    phoneNumberEntry.Behaviors.Add(this.PhoneNumberFormatBehavior);
                    phoneNumberEntry.Behaviors.Add(this.phonenumberTextChangedBehavior);
                    emailEntry.Behaviors.Add(this.emailTextChangedBehavior);
               
            }
        }

        private void RemoveBehaviors()
        {
            this.phoneNumberEntry.Behaviors.Clear();
            this.emailEntry.Behaviors.Clear();
        }

        protected async override void OnAppearing()
        {
            // Behaviors are re-added on every appearance because OnDisappearing strips them.
            AddBehaviors();
            StormAlert();

            outageMap.ZoomControlsEnabled = true;

            // The last viewed account from local storage picks the starting map location; with no
            // stored account the number is null.
            AccountInfo selectedAccount = App.Locator.AppManager.GetLastViewedAccountFromLocalDB();
            string defaultAccountNumber = selectedAccount?.AccountNumber;

            SetMapToDefaultLocation(outageMap, defaultAccountNumber);
            if (outageMap.IsShowingUser)
            {
                outageMap.CurrentLocationControlEnabled = true;
            }

            // base.OnAppearing runs only after the view model finishes its refresh, since this
            // method is async void.
            await outagesViewModel.OnAppearingAsync();
            base.OnAppearing();

            // When the view model reports a redirect, the remaining reset steps are skipped.
            if (outagesViewModel.isRedirected)
                return;

            outagesViewModel.IsOutageDetailsVisible = false;
            // Pins are redrawn from the freshly loaded events after the details panel is closed.
            outageMap.SetOutages(outagesViewModel.OutageMapEvents);
            outagesViewModel.ResetSubscribeToNotificationContent();
        }

        // for UI testing
        private void MakeTestPins()
        {
            outagesViewModel.OutageMapEvents.Clear();
            outagesViewModel.OutageMapEvents.Add(new OutageMapEvent() { StartDateTime = DateTime.Now, Name = "Test1", CompleteAddress = "400 Broad St,Seattle, WA 98109", Status = "Outage reported", OutageEventId = "Space Needle", Cause = "Dog got out", DisplayName = "Test1", Longitude = -122.343506, Latitude = 47.617004 });
            outagesViewModel.OutageMapEvents.Add(new OutageMapEvent() { StartDateTime = DateTime.Now, Name = "Test2", CompleteAddress = "400 Broad St,Seattle, WA 98109", Status = "", OutageEventId = "Pike Place Market", Cause = "Dog got out", DisplayName = "Test2", Longitude = -122.3406, Latitude = 47.6087 });
            outagesViewModel.OutageMapEvents.Add(new OutageMapEvent() { StartDateTime = DateTime.Now, Name = "Test3", CompleteAddress = "400 Broad St,Seattle, WA 98109", Status = "Crew assigned", OutageEventId = "Museum of Pop Culture", Cause = "Dog got out", DisplayName = "Test3", Longitude = -122.3481, Latitude = 47.6515 });
            outagesViewModel.OutageMapEvents.Add(new OutageMapEvent() { StartDateTime = DateTime.Now, Name = "Test4", CompleteAddress = "400 Broad St,Seattle, WA 98109", Status = "Repair crew onsite", OutageEventId = "Seattle Center", Cause = "Dog got out", DisplayName = "Test4", Longitude = -122.3321, Latitude = 47.6762 });
            outagesViewModel.OutageMapEvents.Add(new OutageMapEvent() { StartDateTime = DateTime.Now, Name = "Test5", CompleteAddress = "400 Broad St,Seattle, WA 98109", Status = "Waiting for repairs", OutageEventId = "Olympic Sculpture Park", Cause = "Dog got out", DisplayName = "Test5", Longitude = -122.3553, Latitude = 47.7166 });
        }

        private void NavigateToReportOutage_Tapped(object sender, EventArgs e)
        {
            outagesViewModel.ReportOutageCommand.Execute(null);
        }

        private void ListView_Tapped(object sender, EventArgs e)
        {
            // List view: the map, legend and list toggle are hidden, while the map toggle appears
            // so the user can switch back.
            slListView.IsVisible = outageMap.IsVisible = slLegendViewContent.IsVisible = false;
            slListViewContent.IsVisible = slMapView.IsVisible = true;

            searchGridName.IsVisible = false;
        }

        private void MapView_Tapped(object sender, EventArgs e)
        {
            // Map view: the inverse of ListView_Tapped, showing the map and the list toggle.
            slListViewContent.IsVisible = slMapView.IsVisible = slLegendViewContent.IsVisible = false;
            outageMap.IsVisible = slListView.IsVisible = true;
        }

        private void LegendView_Tapped(object sender, EventArgs e)
        {
            // Legend view: hides the map and list content and hides the search grid.
            slListView.IsVisible = outageMap.IsVisible = slListViewContent.IsVisible = false;
            slLegendViewContent.IsVisible = slMapView.IsVisible = true;

            searchGridName.IsVisible = false;
        }

        private void Search_Tapped(object sender, EventArgs e)
        {
            // Acts as a toggle: a visible search bar is only hidden; otherwise the map view is
            // restored and an empty search bar is shown.
            if (searchBarName.IsVisible)
            {
                searchBarName.IsVisible = false;
            }
            else
            {
                slListViewContent.IsVisible = slMapView.IsVisible = slLegendViewContent.IsVisible = false;
                outageMap.IsVisible = slListView.IsVisible = true;

                searchBarName.IsVisible = true;
                searchBarName.Text = string.Empty;
            }
        }

        async void SearchBarName_SearchButtonPressed(object sender, EventArgs e)
        {
            try
            {
                // The view model runs the search and returns a position to centre on.
                var p = await outagesViewModel.ExecuteSearchPressedAsync();
                // A zero latitude or a zero longitude means no usable result, so the map stays
                // where it is; for example (47.6, 0) is ignored.
                if (p.Latitude != 0 && p.Longitude != 0)
                {
                    outageMap.MoveToRegion(MapSpan.FromCenterAndRadius(p, Distance.FromMiles(1)));
                }

                // The text is cleared after a successful search; if the search throws, the error
                // is logged and the text is kept.
                searchBarName.Text = string.Empty;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
            }

        }

        protected override void OnDisappearing()
        {
            RemoveBehaviors();
            base.OnDisappearing();
        }

        protected void btnUserDetailsClose_Clicked(object sender, EventArgs e)
        {
            outagesViewModel.IsUserOutageDetailsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model decides; returning true tells Xamarin.Forms the press was handled and
            // stops the default back navigation.
            return this.outagesViewModel.BackButtonPressed();
        }

        public void OnMapList_ItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Selections that are not OutageMapEvent items are ignored.
            if (args.SelectedItem is OutageMapEvent item)
            {
                searchGridName.IsVisible = false;
                slListViewContent.IsVisible = slMapView.IsVisible = slLegendViewContent.IsVisible = false;
                // Selecting a list row switches to map view and centres a one-mile radius on that
                // outage.
                outageMap.IsVisible = slListView.IsVisible = true;
                outageMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(item.Latitude, item.Longitude), Distance.FromMiles(1)));
            }
        }

        public void MyOutageAccordionEvent(object sender, EventArgs e)
        {
            // Opening this panel closes the active-outage and storm panels if the active one is
            // open.
            if (ActiveOutageAccordion.IsOpen == true)
            {
                ActiveOutageAccordion.IsOpen = false;
                StormOutageAccordion.IsOpen = false;
            }
        }

        public void ActiveOutageAccordionEvent(object sender, EventArgs e)
        {
            // Mirror of MyOutageAccordionEvent: closes the my-outage and storm panels when the
            // my-outage one is open.
            if (MyOutageAccordion.IsOpen == true)
            {
                MyOutageAccordion.IsOpen = false;
                StormOutageAccordion.IsOpen = false;
            }
        }

        #region Acordian Onclick

        private void StormOutageAccordion_AccordionClickEvent(object sender, EventArgs e)
        {
            // When IsOpen reads false, a negative bottom margin tucks the panel up and the frame
            // layer behind it turns transparent.
            if (StormOutageAccordion.IsOpen == false)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    StormOutageAccordion.Margin = new Thickness(-5, -10, -5, -17);
                }
                if (Device.RuntimePlatform == "Android")
                {
                    StormOutageAccordion.Margin = new Thickness(-5, -2, 0, -16);
                }
                stormOutagesFrameLayer.BackgroundColor = Color.Transparent;
              
            }
            else
            {
                htmllabel.HeightRequest = Convert.ToDouble(App.SitecoreOutageMapItem.OutageAlertHeight);
                if (Device.RuntimePlatform == "iOS")
                {
                    StormOutageAccordion.Margin = new Thickness(-5, -10, -5, 0);
                }
                if (Device.RuntimePlatform == "Android")
                {
                    StormOutageAccordion.Margin = new Thickness(-5, -2, 0, 0);
                }
                // The bottom margin returns to zero and the header colour is reapplied to both the
                // panel and its frame layer.
                AlertOutagecolor();


            }
        }
        public void AlertOutagecolor()
        {
            // The colour comes from the view model's converter instead of the hex parse in
            // StormAlert, so both the accordion and the frame layer behind it receive the same
            // value.
            Color color = outagesViewModel.UIColorConverters(App.SitecoreOutageMapItem.AlertOutageHeaderColor);
            StormOutageAccordion.BackgroundColor = color;
            stormOutagesFrameLayer.BackgroundColor = color;
        }

        #endregion Acordian Onclick
    }

}
