/*
 * These tests drive the outage features through the app's UI. They cover the map's pins, details,
 * list, search and links, subscribing to an outage, reporting one as a customer or as a guest,
 * storm mode, and the outage banners on Home. Shared helpers do the navigation: OpenOutageMapAsync
 * goes from Landing to the map, GuestReportAsync fills the guest address form, SignInToHomeAsync
 * waits for Home's first account, and RefreshOutageMapAsync expires the cache and runs the timer
 * fifteen times. Geocoder.Places is seeded before any lookup, and Launcher.OpenedUris is counted
 * before and after taps so that only new links are compared. OutageNotificationRuleTests builds
 * the notification timer directly and saves and restores the AppSession state it changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>The outage map, subscribing to an outage, reporting one signed in and as a guest, storm mode and the outage banners on Home.</summary>
    public class OutageTests : AppTest
    {
        [Fact]
        public async Task TheOutageMapShowsEachOutageAsAPinWithItsDetailsAListAndTheLinks()
        {
            // The position is seeded before the map opens so that the search resolves the typed
            // address to it. The map is later expected to centre on this latitude.
            Geocoder.Places["520 Market St, Tacoma"] = new Position(47.2530, -122.4443);
            var map = await OpenOutageMapAsync();
            Assert.Equal(new[] { "OE-1001", "OE-1002", "OE-1003" }, DesktopHost.Run(() => map.CustomPins.Select(p => p.Label).ToArray()));

            // The map's renderer hands a tapped pin's label to the callback.
            OnMain(() => map.PinClickedCallback("OE-1001"));
            // The pin callback fills the outage details on the view model, and the details are
            // checked there.
            var model = ViewModel<OutagesViewModel>();
            Assert.True(model.IsOutageDetailsVisible);
            Assert.Equal("Crew assigned", model.OutagePinsDetail.Status);
            Assert.Equal("Equipment failure", model.OutagePinsDetail.Cause);
            Assert.Equal(42, model.OutagePinsDetail.CustomersAffected);
            Tap("OutageDetailsClose_AutoId");
            Assert.False(model.IsOutageDetailsVisible);

            Tap("OutagesSearch_AutoId");
            OnMain(() =>
            {
                var search = Find<SearchBar>("OutagesSearchBar_AutoId");
                search.Text = "520 Market St, Tacoma";
                // Setting the text and pressing search in one main-thread call means the search
                // always runs with the full address.
                search.OnSearchButtonPressed();
            });
            // Until polls because the region moves only after the asynchronous geocode completes.
            await Until(() => map.VisibleRegion.Center.Latitude == 47.2530, "the map centred on the address");

            // The list view hides the map, and the legend in turn hides the list.
            Tap("slListView");
            Assert.True(!map.IsVisible && Find<StackLayout>("slListViewContent").IsVisible);
            Assert.Equal(new[] { "1. Downtown Tacoma", "2. Kirkland", "3. Kent" }, model.OutageMapEvents.Select(e => e.DisplayName));
            // 64 is the sum of customers affected over the three events, with OE-1001 contributing
            // 42.
            Assert.Equal(64, model.TotalCustomerAffected);
            Tap("OutagesLegend_AutoId");
            Assert.True(Find<StackLayout>("slLegendViewContent").IsVisible && !Find<StackLayout>("slListViewContent").IsVisible);

            // The count is taken before tapping so that only the two URIs opened by these taps are
            // compared, whatever earlier steps opened.
            var opened = Launcher.OpenedUris.Count;
            Tap("OutagesTwitter_AutoId");
            Tap("OutagesRestorePower_AutoId");
            await Until(() => Launcher.OpenedUris.Count == opened + 2, "the two links opened");
            Assert.Equal(new[] { "https://twitter.com/UtilityTalk", "https://localhost:5443/outage/how-power-gets-restored" },
                Launcher.OpenedUris.Skip(opened).Select(u => u.OriginalString));
        }

        [Fact]
        public async Task FromAnOutagesDetailsAGuestSubscribesToItsUpdatesByEmailAndText()
        {
            var map = await OpenOutageMapAsync();
            OnMain(() => map.PinClickedCallback("OE-1002"));

            // Notify Me opens the subscription form for the outage whose details are shown.
            // Submitting stores one subscription per channel given, tagged with OE-1002, with
            // e-mail listed before SMS.
            Tap("OutageDetailsNotifyMe_AutoId");
            var model = ViewModel<OutagesViewModel>();
            Assert.True(model.IsSubscribeNotificationVisible);
            Type("SubscribeEmail_AutoId", "neighbour@mail.test");
            Type("SubscribePhoneNumber_AutoId", "4255550177");
            Tap("SubscribeSubmit_AutoId");

            await Until(() => model.IsNotificationSubscriptionConfirmationVisible, "the subscription confirmed");
            Assert.Equal(new[] { "EMAIL neighbour@mail.test", "SMS 4255550177" },
                Store.OutageSubscriptions.Where(x => x.OrderId == "OE-1002").Select(x => $"{x.Channel} {x.Target}"));
        }

        [Fact]
        public async Task ASignedInCustomerReportsAnOutageAtTheirAddressAndTheMapShowsIt()
        {
            await SignInToHomeAsync("pat.rivera");
            Tap("HomeReportOutage_AutoId");
            await WaitFor<ReportOutagePage>();
            var picker = Find<Picker>("ReportOutageAddressPickerAID");
            // The picker lists the customer's service addresses followed by a manual-entry item,
            // so one address gives two items.
            await Until(() => picker.Items.Count == 2, "the customer's service addresses");
            Assert.Equal(new[] { "1420 Lakeview Dr, Bellevue, WA US 98004", "Enter power outage address" }, picker.Items);

            // Choosing a service address skips the address form and goes straight to the
            // callback-number page.
            OnMain(() => picker.SelectedIndex = 0);
            await WaitFor<ReportPhoneNumberOutagePage>();
            Type("outagePhoneNumber", "4255550101");
            // With the switch on, the number is also subscribed to text updates. The subscription
            // is tied to the address's device location, not to an outage order.
            Toggle("outagePhoneNumberSwitch", true);
            Tap("outagePhoneNumberButton");

            await WaitFor<ConfirmationOutagePage>();
            // For a service address, the street goes on the first line and the rest on the second.
            // The guest confirmation in the next test keeps a trailing comma instead.
            Assert.Equal("1420 Lakeview Dr" + Environment.NewLine + "Bellevue, WA US 98004", Find<Label>("ConfirmOutagePageLabel").Text);
            await Until(() => Store.OutageSubscriptions.Any(), "the text updates subscribed");
            Assert.Equal((300000000001L, "SMS", "4255550101"), (Store.OutageSubscriptions.Single().DeviceLocationId.Value, Store.OutageSubscriptions.Single().Channel, Store.OutageSubscriptions.Single().Target));
            var outage = Store.Outages.Single(o => o.Circuit == "BEL-04");
            // No outage was known on circuit BEL-04, so the report creates one with a single
            // customer affected and the callback number.
            Assert.Equal(("Outage reported", 1, "4255550101"), (outage.Status, outage.CustomersAffected, outage.Reports.Single().CallbackPhoneNumber));

            // The next refresh of the map, 15 minutes on, shows it.
            await RefreshOutageMapAsync();
            // The map only picks up the new outage after the refresh.
            Assert.Contains(App.Locator.OutagesViewModel.OutageMapEvents, e => e.OutageEventId == outage.OutageEventId && e.Name == "Bellevue");
        }

        [Fact]
        public async Task AGuestPicksASuggestedAddressChoosesTheNearestMatchAndReportsAnOutage()
        {
            await StartAsync();
            Tap("LandingReportOutage_AutoId");
            await WaitFor<ReportOutagePage>();
            var model = ViewModel<ReportOutageViewModel>();
            // A partial street brings up suggestions. Picking one splits it into Line1, Line2,
            // City and ZipCode.
            Type("ReportOutageStreetAID", "2301 Pi");
            await Until(() => model.IsAddressSuggestionsShowing, "the address suggestions");
            Assert.Equal(new[] { "2301 Pine St Apt 4, Redmond, WA 98052", "2301 Pine St Apt 5, Redmond, WA 98052" }, model.ServiceAddressSuggestionList);
            OnMain(() => Find<ListView>("ReportOutageSuggestionsAID").SelectedItem = model.ServiceAddressSuggestionList[0]);
            Assert.Equal(("2301 Pine St", "Apt 4", "Redmond", "98052"), (model.Line1.Value, model.Line2.Value, model.City.Value, model.ZipCode.Value));

            // With the unit cleared, Verify leads to the nearby-address page instead of straight
            // to the callback page. Row 1 is the Apt 5 address, as the confirmation label shows.
            Type("ReportOutageUnitAID", "");
            Tap("ReportOutageVerifyAID");
            await WaitFor<VerifyNearByAddressPage>();
            TapRow("SelectAddressAid", 1);
            Tap("SubmitSelectAddressAid");
            await WaitFor<ReportPhoneNumberOutagePage>();
            Type("outagePhoneNumber", "2065550123");
            Tap("outagePhoneNumberButton");

            await WaitFor<ConfirmationOutagePage>();
            Assert.Equal("2301 Pine St Apt 5," + Environment.NewLine + "Redmond, 98052", Find<Label>("ConfirmOutagePageLabel").Text);
            var report = Store.Outages.Single(o => o.Circuit == "RED-07").Reports.Single();
            // A guest report carries the chosen device location but no contract account.
            Assert.Equal((300000000022L, null, "2065550123"), (report.DeviceLocationId, report.ContractAccountId, report.CallbackPhoneNumber));
        }

        [Fact]
        public async Task InStormModeReportingAnOutageShowsTheCallUsPage()
        {
            // An item named "OMS Outage" in the content list puts the app in storm mode, so Report
            // Outage opens the OmsOutage page instead of the report form.
            Store.SitecoreItems.Add(new System.Text.Json.Nodes.JsonObject { ["ItemName"] = "OMS Outage", ["TemplateName"] = "Text" });
            await StartAsync();
            Tap("LandingReportOutage_AutoId");
            await WaitFor<OmsOutage>();

            var call = DesktopHost.Run(() => Current.FindByName<Span>("lblTab2Call"));
            // The number's tap recognizers are attached after the page appears, so the test waits
            // for them.
            await Until(() => call.GestureRecognizers.Count > 0, "the number callable");
            // A Span is not a view, so the tap is sent with the label whose formatted text
            // contains the span.
            var label = DesktopHost.Run(() => Descendants(Current).OfType<Label>().Single(l => l.FormattedText?.Spans.Contains(call) == true));
            // A tap runs each recognizer the number has.
            void TapCall() => OnMain(() => call.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(r => r.SendTapped(label)));
            var opened = Launcher.OpenedUris.Count;
            TapCall();
            await Until(() => Launcher.OpenedUris.Count > opened, "the call");
            Assert.Equal("tel:1-555-010-0199", Launcher.OpenedUris.Last().OriginalString);

            // Shown again after another page, the number still calls once a tap.
            OnMain(() => Current.Navigation.PushAsync(new ContentPage()));
            await Until(() => !(Current is OmsOutage), "another page");
            OnMain(() => Current.Navigation.PopAsync());
            await WaitFor<OmsOutage>();
            await Task.Delay(500);
            opened = Launcher.OpenedUris.Count;
            TapCall();
            await Task.Delay(500);
            Assert.Equal(opened + 1, Launcher.OpenedUris.Count);
        }

        [Fact]
        public async Task HomeShowsABannerForAnOutageAtTheCustomersAddressAndADeletedOneStaysAway()
        {
            await SignInToHomeAsync("sam.okafor");
            var banners = Find<NotificationsHolderView>("outageNotificationViewHolder");
            // Of this customer's addresses, only the Kirkland one has an outage, so a single
            // banner is expected. Its restoration time shows as "Under Investigation".
            await Until(() => Banners(banners).Length == 1, "the outage banner");
            Assert.Equal("88 Cedar Ln, Kirkland, WA US 98033", Banners(banners).Single().ServiceAddress);
            Assert.Equal("Under Investigation", Banners(banners).Single().FormattedETR);

            // Deleting hides the banner immediately. The timer run that follows does not bring it
            // back, because deleted outages are left out of each run's list, as
            // OutageNotificationRuleTests checks.
            OnMain(() => Descendants(banners).OfType<OutageNotificationView>().Single().DeleteButton.SendClicked());
            Assert.Empty(Banners(banners));
            await App.Locator.OutagesNotificationTimerActivity.OnScheduleAsync();
            Assert.Empty(Banners(banners));
            Assert.Empty(AppSession.ActiveOutagesNotifications);
        }

        [Fact]
        public async Task HomeShowsTheOutageBannersOfTheAccountPicked()
        {
            await SignInToHomeAsync("sam.okafor");
            var banners = Find<NotificationsHolderView>("outageNotificationViewHolder");
            await Until(() => Banners(banners).Length == 1, "the outage banner");
            // Home is allowed to settle before the picker changes, so the banner count read
            // afterwards reflects the picked account.
            await HomeSettledAsync();

            OnMain(() => Find<Picker>("HomeAccountsPicker_AutoId").SelectedIndex = 1);
            await Until(() => ViewModel<HomeViewModel>().AccountNumber == "200000000012", "the account picked");
            await Until(() => Banners(banners).Length == 0, "no banner for the Redmond account");
        }

        [Fact]
        public async Task ASignedInCustomersOutageShowsAsTheirHomePinWithItsDetails()
        {
            // Both service addresses are geocoded so that the session's list of the customer's
            // outage map events reaches two entries.
            Geocoder.Places["88 Cedar Ln, Kirkland, WA US 98033"] = new Position(47.6815, -122.2087);
            Geocoder.Places["2301 Pine St, Apt 4, Redmond, WA US 98052"] = new Position(47.6739, -122.1215);
            await SignInToHomeAsync("sam.okafor");
            await Until(() => AppSession.UserOutageMapEvents.Count == 2, "the customer's addresses placed");
            Tap("HomeViewOutageMap_AutoId");
            await WaitFor<OutagesPage>();
            var map = Find<CustomMap>("OutagesMap_AutoId");
            var model = ViewModel<OutagesViewModel>();
            await Until(() => map.CustomPins.Count == 4, "the pins");

            // The Kirkland outage's pin gives way to the customer's home there.
            Assert.Equal(new[] { "300000000011 Outage reported", "300000000021 ", "OE-1001 Crew assigned", "OE-1003 Repair crew onsite" },
                DesktopHost.Run(() => map.CustomPins.Select(p => $"{p.Label} {p.Status}").ToArray()));
            Assert.Equal(new[] { "accountSelector_reported.png", "accountSelector_NoOutage.png" }, model.PickerItems.Select(i => i.Image));

            // Tapping the home pin selects the account that owns it and shows its outage details,
            // including the 7 customers affected.
            OnMain(() => map.PinClickedCallback("300000000011"));
            Assert.True(DesktopHost.Run(() => Find<Frame>("UserOutageDetailsPopup_AutoId").IsVisible));
            Assert.Equal(("200000000011", "Outage reported", 7), (model.SelectedAccount.AccountNumber, model.MyOutagePinsDetail.Status, model.MyOutagePinsDetail.CustomersAffected));
        }

        [Theory]
        [InlineData("", "SearchBarPlaceHolder")]
        [InlineData("1 Nowhere Rd, Tacoma", "SearchBarNoAddressFound")]
        public async Task SearchingTheMapForNothingOrAnUnknownAddressSaysSo(string address, string message)
        {
            await OpenOutageMapAsync();
            Tap("OutagesSearch_AutoId");
            OnMain(() =>
            {
                var search = Find<SearchBar>("OutagesSearchBar_AutoId");
                search.Text = address;
                search.OnSearchButtonPressed();
            });
            // Alerts are matched on their message after the ": " separator.
            await Until(() => Alerts.Any(a => a.EndsWith(": " + Text(message))), "the alert");
        }

        [Fact]
        public async Task TheMapIsRefreshedEveryFifteenMinutes()
        {
            var map = await OpenOutageMapAsync();
            // Removing OE-1003 and expiring the cache makes the next fetch return two outages.
            Store.Outages.RemoveAll(o => o.OutageEventId == "OE-1003");
            Akavache.BlobCache.Secure.InvalidateAll();

            // Fourteen timer ticks, one per minute, are not enough to refresh the map, so the
            // three pins remain.
            OnMain(() => { for (var minute = 0; minute < 14; minute++) TimerManager.TimerManagerInstance.InvokeTimerActivities(); });
            await Task.Delay(500);
            Assert.Equal(3, DesktopHost.Run(() => map.CustomPins.Count));

            // The fifteenth tick triggers the fetch, and the pin of the removed outage disappears.
            OnMain(() => TimerManager.TimerManagerInstance.InvokeTimerActivities());
            await Until(() => map.CustomPins.Count == 2, "the restored outage gone from the map");
        }

        [Theory]
        [InlineData("", "", false)]
        [InlineData("neighbour@mail", "", false)]
        [InlineData("neighbour@mail.test", "425555017", false)]
        [InlineData("", "4255550177", true)]
        public async Task SubscribingNeedsAValidEmailOrPhoneNumberOrBoth(string email, string phone, bool canSubmit)
        {
            var map = await OpenOutageMapAsync();
            OnMain(() => map.PinClickedCallback("OE-1002"));
            Tap("OutageDetailsNotifyMe_AutoId");
            Type("SubscribeEmail_AutoId", email);
            Type("SubscribePhoneNumber_AutoId", phone);
            Assert.Equal(canSubmit, DesktopHost.Run(() => Find<Button>("SubscribeSubmit_AutoId").IsEnabled));
        }

        [Fact]
        public async Task SubscribingToAnOutageRestoredMeanwhileFails()
        {
            var map = await OpenOutageMapAsync();
            OnMain(() => map.PinClickedCallback("OE-1002"));
            Tap("OutageDetailsNotifyMe_AutoId");
            Type("SubscribeEmail_AutoId", "neighbour@mail.test");
            // The outage is removed after the form is filled but before Submit, so the submit
            // fails with the generic alert and no subscription is stored.
            Store.Outages.RemoveAll(o => o.OutageEventId == "OE-1002");
            Tap("SubscribeSubmit_AutoId");

            await Until(() => Alerts.Any(a => a.EndsWith(": " + Constants.GenricServiceFailureMessage)), "the alert");
            Assert.Empty(Store.OutageSubscriptions);
        }

        [Fact]
        public async Task ACustomerReportingWhereAnOutageIsKnownIsToldSoAndSeesTheConfirmation()
        {
            await SignInToHomeAsync("sam.okafor");
            Tap("HomeReportOutage_AutoId");
            await WaitFor<ReportOutagePage>();
            var picker = Find<Picker>("ReportOutageAddressPickerAID");
            // This customer has three service addresses plus the manual-entry item.
            await Until(() => picker.Items.Count == 4, "the customer's service addresses");
            OnMain(() => picker.SelectedItem = "88 Cedar Ln, Kirkland, WA US 98033");
            await WaitFor<ReportPhoneNumberOutagePage>();
            Type("outagePhoneNumber", "4255550102");
            Toggle("outagePhoneNumberSwitch", true);
            Tap("outagePhoneNumberButton");

            await WaitFor<ConfirmationOutagePage>();
            Assert.Contains(Alerts, a => a.EndsWith(": An outage has already been reported at this address. We'll keep you posted on its restoration."));
            await Until(() => Store.OutageSubscriptions.Any(s => s.Channel == "SMS" && s.Target == "4255550102"), "the text updates subscribed");
            Assert.Equal("88 Cedar Ln" + Environment.NewLine + "Kirkland, WA US 98033", Find<Label>("ConfirmOutagePageLabel").Text);
            // Reporting at an address whose outage is already known leaves that outage's count at
            // 7, while the number is still subscribed to its texts.
            Assert.Equal(7, Store.Outages.Single(o => o.OutageEventId == "OE-1002").CustomersAffected);
        }

        [Fact]
        public async Task ACustomersAddressWithGasServiceOnlyShowsTheGasMessage()
        {
            await SignInToHomeAsync("sam.okafor");
            Tap("HomeReportOutage_AutoId");
            await WaitFor<ReportOutagePage>();
            var picker = Find<Picker>("ReportOutageAddressPickerAID");
            await Until(() => picker.Items.Count == 4, "the customer's service addresses");
            OnMain(() => picker.SelectedItem = "17 Harbor Way, Renton, WA US 98057");

            // An address with only gas service shows the gas message and stays on the report page.
            await Until(() => ViewModel<ReportOutageViewModel>().IsGasMetertypeVisible, "the gas message");
            Assert.IsType<ReportOutagePage>(Current);
        }

        [Theory]
        [InlineData("", "Redmond", "98052", nameof(ReportOutageViewModel.Line1), "AddressRequiredMessage")]
        [InlineData("2301 Pine St", "", "98052", nameof(ReportOutageViewModel.City), "CityRequiredMessage")]
        [InlineData("2301 Pine St", "Redmond", "", nameof(ReportOutageViewModel.ZipCode), "ZipCodeRequiredMessage")]
        [InlineData("2301 Pine St", "Redmond", "98O52", nameof(ReportOutageViewModel.ZipCode), "ZipCodeInvalidMessage")]
        [InlineData("2301 Pine St", "Redmond", "9805", nameof(ReportOutageViewModel.ZipCode), "ZipCodeLengthErrorMessage")]
        public async Task AGuestMustGiveAStreetCityAndFiveDigitZipCode(string street, string city, string zip, string field, string message)
        {
            var model = await GuestReportAsync(street, city, zip);
            // Reflection reads the validatable property named by field and the Constants field
            // named by message, so each case checks the expected error on that one field.
            var errors = ((Validations.ValidatableObject<string>)typeof(ReportOutageViewModel).GetProperty(field).GetValue(model)).Errors;
            Assert.Contains((string)typeof(Constants).GetField(message).GetValue(null), errors);
            Assert.IsType<ReportOutagePage>(Current);
        }

        [Theory]
        [InlineData("12 Orchard Rd", "Kent", "98032", "OE-1003", 16, false)]
        [InlineData("88 Cedar Ln", "Kirkland", "98033", "OE-1002", 7, true)]
        public async Task AGuestReportJoinsTheOutageOnItsCircuitOrIsToldItIsKnown(string street, string city, string zip, string outage, int affected, bool known)
        {
            await GuestReportAsync(street, city, zip);
            await WaitFor<ReportPhoneNumberOutagePage>();
            Type("outagePhoneNumber", "2065550123");
            Tap("outagePhoneNumberButton");

            await WaitFor<ConfirmationOutagePage>();
            Assert.Equal(known, Alerts.Any(a => a.Contains("An outage has already been reported at this address.")));
            Assert.Equal(affected, Store.Outages.Single(o => o.OutageEventId == outage).CustomersAffected);
        }

        [Fact]
        public async Task AGuestAddressWithNoElectricServiceIsNotFound()
        {
            var model = await GuestReportAsync("14 Orchard Rd", "Kent", "98032");
            // An address with no electric service shows the address-not-found popup, and the page
            // does not move on.
            await Until(() => model.IsGasUnauthenticatedPopUpDetailVisible, "the address-not-found popup");
            Assert.IsType<ReportOutagePage>(Current);
        }

        [Theory]
        [InlineData("", true)]
        [InlineData("206555012", false)]
        public async Task TheCallbackNumberIsRequiredAndHasTenDigits(string phone, bool missing)
        {
            await GuestReportAsync("12 Orchard Rd", "Kent", "98032");
            await WaitFor<ReportPhoneNumberOutagePage>();
            Type("outagePhoneNumber", phone);
            Tap("outagePhoneNumberButton");

            var errors = ViewModel<ReportOutagePhoneNumberViewModel>().PhoneNumber.Errors;
            Assert.Equal(missing ? Text("PhoneNumberRequiredMessage") : Constants.PhoneNumberValidationErrorMessage, errors.Single());
            Assert.IsType<ReportPhoneNumberOutagePage>(Current);
            Assert.Empty(Store.Outages.Single(o => o.OutageEventId == "OE-1003").Reports);
        }

        /// <summary>Signs in and waits for Home to show the first account, as a user would before tapping on.</summary>
        private async Task SignInToHomeAsync(string username)
        {
            await SignInAsync(username);
            // A non-empty AccountNumber is taken as the sign that Home has loaded its first
            // account.
            await Until(() => !string.IsNullOrEmpty(ViewModel<HomeViewModel>().AccountNumber), "Home showing the account");
        }

        private async Task<CustomMap> OpenOutageMapAsync()
        {
            await StartAsync();
            Tap("LandingViewOutageMap_AutoId");
            await WaitFor<OutagesPage>();
            var map = Find<CustomMap>("OutagesMap_AutoId");
            // The three pins are the outages every map test starts from.
            await Until(() => map.CustomPins.Count == 3, "the outage pins");
            await QuietAsync();
            return map;
        }

        /// <summary>A guest starts a report from Landing, types an address and taps Report.</summary>
        private async Task<ReportOutageViewModel> GuestReportAsync(string street, string city, string zip)
        {
            await StartAsync();
            Tap("LandingReportOutage_AutoId");
            await WaitFor<ReportOutagePage>();
            var model = ViewModel<ReportOutageViewModel>();
            // The fields are typed only once the address form is visible.
            await Until(() => model.IsAddressFillingVisible, "the address form");
            Type("ReportOutageStreetAID", street);
            Type("ReportOutageCityAID", city);
            Type("ReportOutageZipCodeAID", zip);
            Tap("ReportOutageVerifyAID");
            return model;
        }

        /// <summary>
        /// Each banner view's binding context is its OutageNotificationInfo, read in view order.
        /// </summary>
        private static OutageNotificationInfo[] Banners(NotificationsHolderView holder) => DesktopHost.Run(() =>
            Descendants(holder).OfType<OutageNotificationView>().Select(v => (OutageNotificationInfo)v.BindingContext).ToArray());

        /// <summary>Taps a row of a list, as a finger on the row's view.</summary>
        private static void TapRow(string list, int index) => OnMain(() =>
        {
            // The tap goes to the row view's own tap recognizers, not to the ListView's selection.
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)Find<ListView>(list)).TemplatedItems[index];
            foreach (var tap in cell.View.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(cell.View);
        });

        /// <summary>Fifteen minutes pass: the app's cached answers expire and the outage timer's turn comes.</summary>
        private static async Task RefreshOutageMapAsync()
        {
            Akavache.BlobCache.Secure.InvalidateAll();
            // The timestamp is captured before the ticks so that the wait detects a new fetch and
            // not an earlier one.
            var updated = App.Locator.OutagesViewModel.OutagesListUpdateDateTime;
            // Fifteen ticks are used because fourteen do not refresh the map, as the refresh test
            // shows.
            OnMain(() => { for (var minute = 0; minute < 15; minute++) TimerManager.TimerManagerInstance.InvokeTimerActivities(); });
            await Until(() => App.Locator.OutagesViewModel.OutagesListUpdateDateTime != updated, "the outage map refreshed");
        }
    }

    /// <summary>The outage banners' list as each run of the notification timer builds it.</summary>
    [Collection("App")]
    public class OutageNotificationRuleTests
    {
        [Fact]
        public async Task EachRunListsTheNewestOutageFirstOncePerOutageLeavingOutThoseDeleted()
        {
            // Each account maps to the outage it is in and that outage's start hour. A4's empty ID
            // means it has no outage.
            var status = new System.Collections.Generic.Dictionary<string, (string Id, int StartHour)>
            {
                ["A1"] = ("OE-1", 8), ["A2"] = ("OE-2", 9), ["A3"] = ("OE-3", 10), ["A4"] = (string.Empty, 0),
            };
            var outages = Fake<Interfaces.IOutageService>.New();
            outages.Answer = () =>
            {
                // The account number is the argument of the service call being answered, so each
                // account gets its own status.
                var (id, hour) = status[(string)outages.Calls.Last()];
                return new Services.DTO.OutageStatusMicroResponse { status = new Services.OutageStatusMicroModel { status = id == string.Empty ? string.Empty : "Crew assigned", outagteEventId = id, startTime = DateTime.Today.AddHours(hour) } };
            };
            // AppSession's members are shared, so they are saved here and restored in finally. The
            // "App" collection keeps xUnit from running these tests in parallel with others in it.
            var saved = (AppSession.Accounts, AppSession.UsagePoints, AppSession.UserDeletedNotifications, AppSession.ActiveOutagesNotifications);
            try
            {
                // A1 has two meters at one address, both in the same outage; the customer deleted the banner of A3's outage.
                AppSession.Accounts = status.Keys.Select(a => new AccountInfo { AccountNumber = a }).ToList();
                AppSession.UsagePoints = status.Keys.ToDictionary(a => a, a => Enumerable.Range(1, a == "A1" ? 2 : 1).Select(n => new LegacyUsagePoint { Id = a + n, CompleteAddress = a + " St" }).ToList());
                AppSession.UserDeletedNotifications = new System.Collections.Generic.List<OutageNotificationInfo> { new OutageNotificationInfo { ID = "OE-3" } };
                var app = AppFixture.Make<AppManager>();
                // A completed task means the timer does not wait for accounts to be fetched.
                app.AccountsFetchingTaskAsync = Task.CompletedTask;
                var timer = AppFixture.Make<OutagesNotificationTimerActivity>(outages.Object, app);

                // One timer run builds ActiveOutagesNotifications from the session's accounts,
                // usage points and deleted list.
                await timer.CheckWhetherCustomerNavigatingThrougSpecificContractAndProceed();

                // OE-3 is deleted and A4 has no outage, so both are left out. OE-1 is listed once
                // despite A1's two meters. OE-2, which starts at 9, comes before OE-1, which
                // starts at 8.
                Assert.Equal(new[] { "OE-2 A2 St", "OE-1 A1 St" }, AppSession.ActiveOutagesNotifications.Select(n => $"{n.ID} {n.ServiceAddress}"));
            }
            finally
            {
                (AppSession.Accounts, AppSession.UsagePoints, AppSession.UserDeletedNotifications, AppSession.ActiveOutagesNotifications) = saved;
            }
        }
    }
}
