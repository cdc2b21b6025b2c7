/*
 * Drives the running app through its start, stop and move service pages the way a user would, by
 * tapping and typing on controls found by automation id and waiting for each page to appear. The
 * tests read view-model state and the backend `Store` to check results. The signed-in customer
 * "kim.hale" has two premises: account 200000000501, which offers stop and move, and 200000000502,
 * a pending start ten days out. `ServiceTest` adds the gestures these pages need, each run on the
 * main thread: choosing a premise action, picking a value with a focus-in and focus-out around it,
 * and tapping a list row.
 */
using System;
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
    /// <summary>Start, stop and move service for guests (the hubs) and the signed-in customer's premises.</summary>
    public class ServiceTests : ServiceTest
    {
        /// <summary>
        /// For each hub: the button that opens it, the landing page it leads to, the automation-id
        /// prefix of that page, and the two website addresses it should open.
        /// </summary>
        [Theory]
        [InlineData("StartServiceButtonAutoId", typeof(StartServiceLandingPage), "StartService", "/service-type", "https://localhost:5443/service-type")]
        [InlineData("StopServiceButtonAutoId", typeof(StopServiceLandingPage), "StopService", "/service-info", "https://localhost:5443/service-id")]
        [InlineData("MoveServiceButtonAutoId", typeof(MoveServiceLanding), "MoveService", "/service-info", "https://localhost:5443/service-info")]
        public async Task AGuestIsSentToTheWebsiteOrToCreateAnAccount(string hubButton, Type landing, string prefix, string newServicePath, string existingCustomerUri)
        {
            await StartAsync();
            Tap("LandingStartMoveStop_AutoId");
            await WaitFor<StartMoveStopLandingPage>();
            Tap(hubButton);
            await Until(() => landing.IsInstanceOfType(Current), landing.Name);
            // Launches made by earlier steps or tests are counted here, so the checks below look
            // only at the ones this test causes.
            var opened = Xamarin.Essentials.Launcher.OpenedUris.Count;

            // Choosing the website option and pressing Next should open exactly one address, the
            // new-service path.
            Tap(prefix + "GridGoToWebAutoId");
            Tap(prefix + "NextButtonAutoId");
            await Until(() => Xamarin.Essentials.Launcher.OpenedUris.Count == opened + 1, "the website");
            Assert.Equal("https://localhost:5443" + newServicePath, Xamarin.Essentials.Launcher.OpenedUris.Last().OriginalString);

            // Choosing create account and pressing Next stays on this page and reveals the
            // existing-account section, read from the binding context on the UI thread.
            Tap(prefix + "GridCreateAccountAutoId");
            Tap(prefix + "NextButtonAutoId");
            Assert.True(DesktopHost.Run(() => (bool)((dynamic)Current.BindingContext).IsExistingAccountVisible));
            Tap(prefix + "BtnGoToWebAutoId");
            await Until(() => Xamarin.Essentials.Launcher.OpenedUris.Count == opened + 2, "the website");
            Assert.Equal(existingCustomerUri, Xamarin.Essentials.Launcher.OpenedUris.Last().OriginalString);

            // With create account still chosen, Next followed by the create-account button finally
            // leaves for `CreateAccountPage`.
            Tap(prefix + "NextButtonAutoId");
            Tap(prefix + "BtnCreateAccountAutoId");
            await WaitFor<CreateAccountPage>();
        }

        [Fact]
        public async Task AGuestWithAnOnlineAccountSignsInToManageTheirService()
        {
            await StartAsync();
            Tap("LandingStartMoveStop_AutoId");
            await WaitFor<StartMoveStopLandingPage>();
            Tap("StartServiceButtonAutoId");
            await WaitFor<StartServiceLandingPage>();
            // Choosing sign in on the start-service landing page leads to sign-in, and then
            // straight to the customer's two premises.
            Tap("StartServiceGridSignInAutoId");
            Tap("StartServiceNextButtonAutoId");
            await WaitFor<SignInPage>();
            Type("eUserName", "kim.hale");
            Type("ePassword", Password);
            Tap("SignIn_AutoId");

            await WaitFor<ManageMyPremisesPage>();
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count == 2, "the premises");
        }

        [Fact]
        public async Task ManageMyServiceListsThePremisesAndEachActionOpensItsFlow()
        {
            await OpenPremisesAsync("kim.hale");

            var premises = ViewModel<ManageMyPremisesViewModel>().PremisesModels;
            // Each address is expected to end in ", ", and each account number to be shown with a
            // leading '#'.
            Assert.Equal(new[] { "77 Orchard Rd, ", "410 Elm St, " }, premises.Select(p => p.Premisesaddress));
            Assert.Equal(new[] { "#200000000501", "#200000000502" }, premises.Select(p => p.InstallaccountNumberWithHash));
            // Only the pending start (the second premise) shows a move-in date, ten days from
            // today in MM/dd/yyyy.
            Assert.Equal(new[] { false, true }, premises.Select(p => p.IsMoveInDateVisible));
            Assert.Equal("Move in Date: " + DateTime.Today.AddDays(10).ToString("MM/dd/yyyy"), premises[1].MoveInDate);
            // The active premise offers stop, move and edit; the pending start offers change,
            // cancel and edit.
            Assert.Equal(new[] { "Stop Service", "Move Service", "Edit Mailing Address" }, premises[0].StartActionItem);
            Assert.Equal(new[] { "Change Start Service Request", "Cancel Start Service Request", "Edit Mailing Address" }, premises[1].StartActionItem);

            // Stop and Move open the same first page, and only the `StopServiceManager`
            // singleton's `Workflow` tells them apart.
            Choose(0, "Stop Service");
            await WaitFor<StopServiceLeasedServiceInstallationPage>();
            Assert.Equal(Utilities.WorkflowType.Stop, Utilities.StopServiceManager.StopServiceManagerInstance.Workflow);
            await BackToPremisesAsync();
            Choose(0, "Move Service");
            await WaitFor<StopServiceLeasedServiceInstallationPage>();
            Assert.Equal(Utilities.WorkflowType.Move, Utilities.StopServiceManager.StopServiceManagerInstance.Workflow);
            await BackToPremisesAsync();
            Choose(1, "Change Start Service Request");
            await WaitFor<StartDateChangePage>();
            await BackToPremisesAsync();
            Choose(1, "Cancel Start Service Request");
            await WaitFor<CancelStartServicePage>();
            await BackToPremisesAsync();
            // The service-location control opens the tenant/owner question rather than a premise
            // action.
            Tap("ServiceLocation_AutoId");
            await WaitFor<TenantOwnerPage>();
        }

        [Fact]
        public async Task CancellingAPendingStartDropsItFromTheCustomersPremises()
        {
            await OpenPremisesAsync("kim.hale");
            Choose(1, "Cancel Start Service Request");
            await WaitFor<CancelStartServicePage>();
            // The cancel page must be showing the pending account 200000000502.
            Assert.Equal("200000000502", ViewModel<CancelStartServiceViewModal>().AccountNumber);

            Tap("CancelConfirmAuto_ID");
            await WaitFor<CanelStartServiceConfirmationPage>();
            Tap("CancelStartConfirmation_AutoId");

            await WaitFor<ManageMyPremisesPage>();
            // After the confirmation, the premises list reloads with only the active account left,
            // and the backend keeps only 200000000501 for the customer.
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count == 1, "the premises left");
            Assert.Equal("#200000000501", ViewModel<ManageMyPremisesViewModel>().PremisesModels.Single().InstallaccountNumberWithHash);
            Assert.Equal(new[] { "200000000501" }, Store.CustomerByUsername("kim.hale").Accounts);
        }

        [Fact]
        public async Task EditMailingAddressOnAPremiseSavesItToThatPremisesAccount()
        {
            await OpenPremisesAsync("kim.hale");
            Choose(1, "Edit Mailing Address");
            await WaitFor<AccountInformationPage>();
            var model = ViewModel<AccountInformationViewModel>();
            // The form is used only after loading ends and the state list holds more than one
            // entry.
            await Until(() => !model.IsActivityInProgress && model.States.Count > 1, "the page loaded");

            Toggle("OtherMailingAddress_AutoId", true);
            Type("Line1_AutoId", "410 Elm St");
            Type("City_AutoId", "Everett");
            Pick("StateSelectedItem.Value_AutoId", "WA");
            Type("entZipCodeMailingAddress", "98201");
            Tap("ValidateMailingAddress_AutoId");
            await Until(() => model.IsValidatedMailingAddressVisible, "the validated address");
            // `a => true` takes the first validated suggestion.
            TapRow<Models.FormattedMailingAddress>("validatedAddressListView", a => true);
            Tap("MailingAddressUpdate_AutoId");

            await Until(() => Alerts.Any(a => a.Contains("Your mailing address has been updated")), "the update");
            // The backend stores the validated form in upper case on account 502 only, while
            // account 501 keeps its own address.
            Assert.Equal(("410 ELM ST", "77 Orchard Rd"), (Store.Account("200000000502").MailingAddress.Line1, Store.Account("200000000501").MailingAddress.Line1));
        }

        [Fact]
        public async Task ChangingAPendingStartMovesItsDate()
        {
            // The date window runs from tomorrow to thirty days out.
            await OpenPremisesAsync("kim.hale");
            Choose(1, "Change Start Service Request");
            await WaitFor<StartDateChangePage>();
            var model = ViewModel<StartDateChangeViewModel>();
            await Until(() => model.Date.Count > 0, "the dates to choose from");
            Assert.Equal(DateTime.Today.AddDays(1), model.ChangeStartServiceDateFrom);
            Assert.Equal(DateTime.Today.AddDays(30), model.ChangeStartServiceDateTo);

            var newDate = DateTime.Today.AddDays(20);
            PickDate("ChangeStartDatePickerAID", newDate);
            Tap("ChangeDateSubmitAuto_ID");

            await WaitFor<ChangeStartServiceDateConfirmationPage>();
            // The confirmation text shows the date as MM/dd/yyyy, while the backend stores it as
            // yyyy-MM-dd.
            Assert.EndsWith(newDate.ToString("MM/dd/yyyy"), ViewModel<ChangeStartDateConfirmationViewModel>().ContentWithNewDate);
            Assert.Equal(newDate.ToString("yyyy-MM-dd"), Store.Account("200000000502").StartDate);
            Tap("ChangeConfirmation_AutoId");
            await WaitFor<ManageMyPremisesPage>();
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count == 2, "the premises");
            // Back on the list, the moved date replaces the old one on the pending premise.
            Assert.Equal("Move in Date: " + newDate.ToString("MM/dd/yyyy"), ViewModel<ManageMyPremisesViewModel>().PremisesModels[1].MoveInDate);

            // Changed a second time: the page offers the dates again and takes the new one.
            Choose(1, "Change Start Service Request");
            // Checks that the page loads its dates again on a second change and accepts the new
            // pick.
            await WaitFor<StartDateChangePage>();
            await Until(() => ViewModel<StartDateChangeViewModel>().Date.Count > 0, "the dates to choose from again");
            PickDate("ChangeStartDatePickerAID", DateTime.Today.AddDays(25));
            Tap("ChangeDateSubmitAuto_ID");
            await WaitFor<ChangeStartServiceDateConfirmationPage>();
            Assert.Equal(DateTime.Today.AddDays(25).ToString("yyyy-MM-dd"), Store.Account("200000000502").StartDate);
        }

        [Fact]
        public async Task APendingStartCannotBeChangedToTheDateItHas()
        {
            await OpenPremisesAsync("kim.hale");
            Choose(1, "Change Start Service Request");
            await WaitFor<StartDateChangePage>();
            await Until(() => ViewModel<StartDateChangeViewModel>().Date.Count > 0, "the dates to choose from");

            // Today plus ten is the start date the premise already has, so submitting it must
            // raise the same-date alert and leave the stored date as it was.
            PickDate("ChangeStartDatePickerAID", DateTime.Today.AddDays(10));
            Tap("ChangeDateSubmitAuto_ID");

            await Until(() => Alerts.Any(a => a.Contains("The new date is same as old date.")), "the same-date alert");
            Assert.Equal(DateTime.Today.AddDays(10).ToString("yyyy-MM-dd"), Store.Account("200000000502").StartDate);
        }
    }

    /// <summary>What a finger does on the start, stop and move pages: pick from lists and pickers, leave a field.</summary>
    public abstract class ServiceTest : AppTest
    {
        /// <summary>Signs in and opens Manage My Service from My Account, waiting for the premises.</summary>
        protected async Task OpenPremisesAsync(string username)
        {
            // Reused by the premise tests; it returns once at least one premise is listed, so
            // `Choose` has rows to use.
            await SignInAsync(username);
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("ManageMyPremises_AutoId");
            await WaitFor<ManageMyPremisesPage>();
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count > 0, "the premises");
        }

        protected async Task BackToPremisesAsync()
        {
            // Pops the current page on the main thread without awaiting the pop; the waits that
            // follow stand in for it.
            OnMain(() => Current.Navigation.PopAsync());
            await WaitFor<ManageMyPremisesPage>();
            // Also waits for loading to end, because the list reloads on return and a `Choose`
            // during the reload could act on rows that are being replaced.
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count > 0 && !ViewModel<ManageMyPremisesViewModel>().IsActivityInProgress, "the premises");
        }

        /// <summary>Opens a date picker, picks the day and closes it.</summary>
        protected static void PickDate(string picker, DateTime day) => OnMain(() =>
        {
            // `IsFocused` is read-only, so it is set through its property key as a renderer would;
            // the focus-out afterwards lets any handler that acts when the picker closes see the
            // new date.
            var view = Find<DatePicker>(picker);
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            view.Date = day;
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });

        /// <summary>Picks an action for the n-th premise listed and taps its GO button.</summary>
        protected static void Choose(int premise, string action) => OnMain(() =>
        {
            // `TemplatedItems[premise]` is the cell made for that index in the list's item source.
            var cell = (ViewCell)Find<ListView>("ServiceLocationList_AutoId").TemplatedItems[premise];
            // Each cell should hold exactly one picker, and setting its selection is what the GO
            // button then acts on.
            Descendants(cell.View).OfType<Picker>().Single().SelectedItem = action;
            Descendants(cell.View).OfType<Button>().Single(b => b.AutomationId == "GO_AutoId").SendClicked();
        });
        /// <summary>Opens a picker, picks the item and closes it.</summary>
        protected static void Pick(string picker, string item) => OnMain(() =>
        {
            // Same focus-in, set, focus-out order as `PickDate`, so handlers that run when the
            // picker closes see the item.
            var view = Find<Picker>(picker);
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            view.SelectedItem = item;
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });

        /// <summary>Types into an entry and leaves it for the next one.</summary>
        protected static void TypeAndLeave(string entry, string text) => OnMain(() =>
        {
            // The focus-out after setting the text is what makes page logic that runs on leaving a
            // field take effect.
            var view = Find<Entry>(entry);
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            view.Text = text;
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });

        /// <summary>Taps the row of a list whose item matches.</summary>
        protected static void TapRow<T>(string list, Func<T, bool> which) => OnMain(() =>
        {
            var view = Find<ListView>(list);
            // Index of the first item that is a `T` and matches; items of other types are skipped.
            var index = view.ItemsSource.Cast<object>().ToList().FindIndex(item => item is T row && which(row));
            var cell = (ViewCell)view.TemplatedItems[index];
            // Fires every tap recognizer on the row's view, with the view as the sender.
            foreach (var tap in cell.View.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(cell.View);
        });
    }
}
