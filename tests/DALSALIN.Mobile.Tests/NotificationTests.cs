/*
 * These tests drive the notification preferences page through the app's UI and then check what
 * reached the backend store. OpenNotificationsAsync signs in and walks Home, My Account and
 * Notifications, and Saved reads back one stored preference by account, preference type and
 * channel. Each test toggles a switch, uses Until to wait for the store to reflect it, and then
 * asserts contact values, terms status or device tokens. Text and call channels go through a terms
 * prompt before anything is saved. The last test sets the host's push token and notification
 * permission before sign-in and checks device enrolment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Notification preferences (NotificationsPage) and push enrolment, against the backend stand-in.</summary>
    public class NotificationTests : AppTest
    {
        /// <summary>
        /// Single throws unless exactly one preference matches, so a duplicated or missing row
        /// fails the test rather than passing silently.
        /// </summary>
        private static Preference Saved(string account, string type, string channel) =>
            Store.Preferences[account].Single(p => p.PreferenceType == type && p.Channel == channel);

        private async Task OpenNotificationsAsync(string username)
        {
            await SignInAsync(username);
            await HomeSettledAsync();
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("Notifications_AutoId");
            await WaitFor<NotificationsPage>();
            // Reaching the page is not enough, because the list fills asynchronously and an
            // account change may still be running. Switch states read before both conditions hold
            // would not reflect the loaded preferences.
            await Until(() => ViewModel<NotificationsViewModel>().preferenceInfos.Count > 0 && !ViewModel<NotificationsViewModel>().IsContractAccountChangedInProgress, "the preferences");
        }

        [Fact]
        public async Task ChangedPreferencesAreSavedAndShowOnTheNextVisit()
        {
            await OpenNotificationsAsync("pat.rivera");
            Assert.True(Find<Switch>("swUnEmail").IsToggled);
            Assert.True(Find<Switch>("swBdrnEmail").IsToggled);
            Assert.False(Find<Switch>("swPromoEmail").IsToggled);

            // Each change is awaited in the store before the next toggle, so every later wait
            // checks only the effect of its own switch.
            Toggle("swPromoEmail", true);
            await Until(() => Saved("200000000001", "PROMO", "EMAIL").IsSubscribed, "promotions saved");
            Toggle("swUnSms", true);
            // Turning on a text channel first raises the terms prompt. The preference is stored
            // only after btnOk, which is why the wait on the store comes after the tap.
            await Until(() => ViewModel<NotificationsViewModel>().CanShowTermsAndConditions, "the text terms");
            Tap("btnOk");
            await Until(() => Saved("200000000001", "UOUTAGE", "SMS").IsSubscribed, "outage texts saved");
            // Do-not-disturb is a flag on the outage SMS preference, not a row of its own. Its
            // stored start time is checked at the end of the test.
            Toggle("swUnDnd", true);
            await Until(() => Saved("200000000001", "UOUTAGE", "SMS").DoNotDisturb, "do not disturb saved");

            // The promotions change also logs an interaction record with this reason ID, and it is
            // awaited before the page is opened again.
            await Until(() => Store.Interactions["1000000001"].Any(r => (string)r["InteractionRecordReasonID"] == "A1-ZPRF-PRMO"), "the interaction record");
            // Reopening signs in again and reloads from the store, so switches shown on here prove
            // the changes were persisted and not just held in memory.
            await OpenNotificationsAsync("pat.rivera");
            Assert.True(Find<Switch>("swPromoEmail").IsToggled);
            Assert.True(Find<Switch>("swUnSms").IsToggled);
            Assert.True(Find<Switch>("swUnDnd").IsToggled);
            Assert.Equal("4255550101", Saved("200000000001", "UOUTAGE", "SMS").ContactValue);
            Assert.Contains("T22:00:00", Saved("200000000001", "UOUTAGE", "SMS").DoNotDisturbStart);
        }

        [Fact]
        public async Task EachChannelIsSavedWithItsTarget()
        {
            // The token is set before the page opens, and each saved PUSH preference ends up
            // carrying it as its only device token.
            DesktopHost.PushToken = "fcm-token-pat";
            await OpenNotificationsAsync("pat.rivera");

            Toggle("swUnEmail", false);
            await Until(() => !Saved("200000000001", "UOUTAGE", "EMAIL").IsSubscribed, "outage e-mail off");
            Toggle("swUnCall", true);
            await Until(() => ViewModel<NotificationsViewModel>().CanShowTermsAndConditions, "the call terms");
            Tap("btnOk");
            await Until(() => Saved("200000000001", "UOUTAGE", "CALLME").IsSubscribed, "outage calls on");
            // Both push switches are flipped back to back, and one wait covers both stored rows.
            Toggle("swUnPush", true);
            Toggle("swAccPush", true);
            await Until(() => Saved("200000000001", "ACCTSERV", "PUSH").IsSubscribed && Saved("200000000001", "UOUTAGE", "PUSH").IsSubscribed, "push on");
            Toggle("swBdrnSms", true);
            await Until(() => ViewModel<NotificationsViewModel>().CanShowTermsAndConditions, "the text terms");
            Tap("btnOk");
            await Until(() => Saved("200000000001", "BILLING", "SMS").IsSubscribed, "bill reminder texts on");

            // The outage e-mail row keeps the account's e-mail as its contact value even after it
            // has been switched off.
            Assert.Equal("pat.rivera@mail.test", Saved("200000000001", "UOUTAGE", "EMAIL").ContactValue);
            Assert.Equal("4255550101", Saved("200000000001", "UOUTAGE", "CALLME").ContactValue);
            Assert.Equal(3, Saved("200000000001", "UOUTAGE", "CALLME").TermsAcceptedStatus);
            Assert.Equal(new[] { "fcm-token-pat" }, Saved("200000000001", "UOUTAGE", "PUSH").MobileDeviceTokens);
            Assert.Equal(new[] { "fcm-token-pat" }, Saved("200000000001", "ACCTSERV", "PUSH").MobileDeviceTokens);
            Assert.Equal("4255550101", Saved("200000000001", "BILLING", "SMS").ContactValue);
        }

        [Fact]
        public async Task TextsNeedAMobileNumberAndCallsAcceptedTerms()
        {
            // Leaving the customer only a home phone means there is no mobile number, which
            // triggers the missing-number alert when texts are turned on.
            Store.CustomerByUsername("pat.rivera").Phones = new() { new Phone { Type = "home", Number = "4255550199" } };
            await OpenNotificationsAsync("pat.rivera");

            Toggle("swAccSms", true);
            await Until(() => Alerts.Any(a => a.Contains(Text("MissingMobileNumberPopupMessage"))), "the mobile number alert");
            await Until(() => !Find<Switch>("swAccSms").IsToggled, "texts switched back off");
            // Calls also need terms. Cancelling the prompt turns the switch back off.
            Toggle("swUnCall", true);
            await Until(() => ViewModel<NotificationsViewModel>().CanShowTermsAndConditions, "the call terms");
            Tap("btnCancel");

            Assert.False(Find<Switch>("swUnCall").IsToggled);
            // No preference of the account has LastUpdated set, so neither the refused text nor
            // the cancelled call wrote anything.
            Assert.DoesNotContain(Store.Preferences["200000000001"], p => p.LastUpdated != null);
        }

        [Fact]
        public async Task ApplyToAllCopiesTheAccountsPreferencesButNotTheUsageAlert()
        {
            // This user has several accounts, and the page opens on 200000000011.
            await OpenNotificationsAsync("sam.okafor");
            Assert.Equal("200000000011", ViewModel<NotificationsViewModel>().AccountNumber);
            Toggle("swPromoEmail", true);
            await Until(() => Saved("200000000011", "PROMO", "EMAIL").IsSubscribed, "promotions saved");

            // Apply to all first shows a popup. Only its OK button copies the preferences, and the
            // confirmation popup appears after that.
            Tap("NotificationsApplyChangesAID");
            Assert.True(ViewModel<NotificationsViewModel>().IsApplyAllPopUpVisible);
            Tap("NotificationsApplyAllOkAID");
            await Until(() => ViewModel<NotificationsViewModel>().IsConfirmationPopUpVisible, "the confirmation");

            // The other two accounts receive the first account's promotions, outage texts and
            // do-not-disturb, while their usage alert stays unsubscribed.
            foreach (var account in new[] { "200000000012", "200000000013" })
            {
                Assert.True(Saved(account, "PROMO", "EMAIL").IsSubscribed);
                Assert.True(Saved(account, "UOUTAGE", "SMS").IsSubscribed);
                Assert.True(Saved(account, "UOUTAGE", "SMS").DoNotDisturb);
                Assert.False(Saved(account, "USGALT", "EMAIL").IsSubscribed);
            }
        }

        [Fact]
        public async Task TheUsageAlertAmountMustBeInTheAllowedRange()
        {
            await OpenNotificationsAsync("sam.okafor");
            var model = ViewModel<NotificationsViewModel>();
            // The stored threshold is shown with a dollar sign, so 150 becomes "$150".
            Assert.Equal("$150", model.ThresholdWithDollarSign);

            Tap("NotificationsBillingAlertEditAID");
            // 5000 lies outside the allowed $10 to $1000 range, so the field gets the error and
            // Update is disabled. 200 is then accepted and saved as the usage alert's "threshold"
            // attribute.
            Type("NotificationsBillingAlertAmountAID", "5000");
            Assert.Contains("Enter an amount from $10 to $1000.", model.ThresholdAmount.Errors);
            Assert.False(Find<Button>("NotificationsBillingAlertUpdateAID").IsEnabled);
            Type("NotificationsBillingAlertAmountAID", "200");
            Tap("NotificationsBillingAlertUpdateAID");

            // GetValueOrDefault yields null while the attribute is absent, so Until keeps polling
            // instead of throwing.
            await Until(() => Saved("200000000011", "USGALT", "EMAIL").Attributes.GetValueOrDefault("threshold") == "200", "the new amount");
            Assert.Equal("$200", model.ThresholdWithDollarSign);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task SignInEnrolsThisPhoneForPushOnlyWhileItsNotificationsAreOn(bool notificationsOn)
        {
            // Both host values must be set before sign-in, because enrolment happens during
            // sign-in.
            DesktopHost.PushToken = "fcm-token-sam";
            DesktopHost.NotificationsEnabled = notificationsOn;

            await SignInAsync("sam.okafor");
            await HomeSettledAsync();

            var pushAlert = Text("PushNotificationPopupTitle");
            // With notifications off, no push alert is expected, so the wait is only for the
            // device record. With them on, the wait also covers the alert, so both assertions see
            // the final state.
            await Until(() => Store.Devices.ContainsKey("fcm-token-sam") && (!notificationsOn || Alerts.Any(a => a.Contains(pushAlert))), "the device status");
            Assert.Equal(notificationsOn, Store.Devices["fcm-token-sam"].Enrolled);
            Assert.Equal(notificationsOn, Alerts.Any(a => a.Contains(pushAlert)));
        }
    }
}
