/*
 * Walks the stop-service and move-service flows page by page for a signed-in user through the
 * ServiceTest base. OpenPremisesAsync opens a user's premises, Choose picks an action for a
 * premise by index, and Tap, Type, Toggle and PickDate act on controls by automation id. StopAsync
 * is the shared path from the installation list to a submitted stop summary, so it must follow a
 * Stop or Move choice. KeepMailingAddressAsync serves both the stop and start flows. Assertions
 * check the view models on screen and what the backend Store recorded; one theory calls the
 * installation validations directly, without pages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Stop service signed in, and moving service (a stop here, then a start there).</summary>
    public class StopServiceTests : ServiceTest
    {
        /// <summary>
        /// This is computed once when the class is first used, so every test and StopAsync pick the
        /// same day. Ten days ahead keeps it inside the today-to-30-days range that StopAsync
        /// asserts.
        /// </summary>
        private static readonly DateTime StopDay = DateTime.Today.AddDays(10);

        [Fact]
        public async Task StoppingServiceEndsTheAccountAtTheDateChosen()
        {
            await OpenPremisesAsync("kim.hale");
            Choose(0, "Stop Service");
            await StopAsync();

            await WaitFor<StopServiceConfirmSummaryPage>();
            var confirmation = ViewModel<StopServiceConfirmSummaryViewModel>();
            // Final billing comes three days after the stop and the due date twenty-four days
            // after it, both in short M/d/yy, while the stop date uses MM/dd/yyyy. For example, a
            // stop on day 10 of a 31-day month gives final billing on day 13 and a due date on day
            // 3 of the next month.
            Assert.Equal((StopDay.ToString("MM/dd/yyyy"), StopDay.AddDays(3).ToString("M/d/yy"), StopDay.AddDays(24).ToString("M/d/yy"), false),
                (confirmation.StopServiceDate, confirmation.DateOfFinalBilling, confirmation.FinalBillDueDate, confirmation.IsFlowMove));
            // Single also proves that the submission recorded exactly one move-out.
            var stop = Store.MoveOuts.Single();
            // The reason code is compared exactly as stored; the move flow below records a
            // different code for its stop.
            Assert.Equal(("200000000501", StopDay, "wEBO"), (stop.ContractAccountId, stop.MoveOutDate, stop.StopReason));
            Assert.Equal(new long[] { 5100000041, 5100000042 }, stop.InstallationIds);
            // The account's stop date is stored as yyyy-MM-dd, unlike the display formats above.
            Assert.Equal(StopDay.ToString("yyyy-MM-dd"), Store.Account("200000000501").StopDate);
            Assert.Equal("A1-ZWEB-MOP", (string)Store.Interactions["1000000050"].Single()["InteractionRecordReasonID"]);

            Tap("StopServiceConfirmReturnHomeAID");
            await WaitFor<HomePage>();
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("ManageMyPremises_AutoId");
            await WaitFor<ManageMyPremisesPage>();
            // The premises list loads asynchronously, so the test waits for both premises before
            // reading the first.
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count == 2, "the premises");
            var stopped = ViewModel<ManageMyPremisesViewModel>().PremisesModels[0];
            // StartActionItem is joined with "|" so the whole action list is compared at once. A
            // stopped premise is expected to offer only the mailing-address edit.
            Assert.Equal(("Move out Date: " + StopDay.ToString("MM/dd/yyyy"), "Edit Mailing Address"), (stopped.MoveOutDate, string.Join("|", stopped.StartActionItem)));
        }

        [Fact]
        public async Task MovingStopsServiceHereAndStartsItAtTheNewAddress()
        {
            await OpenPremisesAsync("kim.hale");
            Choose(0, "Move Service");
            await StopAsync();
            await WaitFor<StopServiceConfirmSummaryPage>();
            // IsFlowMove marks the confirmation as part of a move, which the start-service button
            // tapped next continues.
            Assert.True(ViewModel<StopServiceConfirmSummaryViewModel>().IsFlowMove);

            Tap("StopServiceConfirmStartServiceAID");
            await WaitFor<TenantOwnerPage>();
            Tap("grdTenant_AutoId");
            Tap("btnTenantOwnerNext_AutoId");
            await WaitFor<StartServiceServiceAddressPage>();
            Type("ServiceAddressStreetAID", "1200 Maple Ave");
            Type("ServiceAddressCityAID", "Everett");
            Type("ServiceAddressZipCodeAID", "98201");
            Tap("ServiceAddressValidateAID");
            await Until(() => ViewModel<StartServiceServiceAddressViewModel>().ServiceAddressItems.Count > 0, "the addresses found");
            // Of the verified addresses found, the one without a second address line is picked.
            TapRow<FormattedServiceAddress>("ServiceAddressVerifiedListAID", a => string.IsNullOrEmpty(a.ServiceAddressInfo.Address2));
            Tap("ServiceAddressNextAID");
            await WaitFor<LeasedServicesInstallationPage>();
            await Until(() => ViewModel<LeasedServicesInstallationViewModel>().Installations.Count > 0, "the installations");

            // The customer's details come from the stop: no customer information or identifier pages.
            Tap("LeasedInstalltionButtonAutoId");
            await WaitFor<StartServiceStartDateRenewablePage>();
            // Twelve days ahead puts the start two days after StopDay.
            var startDay = DateTime.Today.AddDays(12);
            PickDate("StartDateRenewablePickerAID", startDay);
            Tap("StartDateRenewableNextAID");
            await KeepMailingAddressAsync();
            await WaitFor<StartServiceAccountAdditionsPage>();
            Tap("AccountAdditionsNextAID");
            await WaitFor<StartServiceSummaryPage>();
            Tap("StartServiceSummarySubmitAID");

            await WaitFor<TransferServiceConfirmationPage>();
            var transfer = ViewModel<TransferServiceConfirmationViewModel>();
            var moveIn = Store.MoveIns.Single();
            // The account number shown is the one the store gave the new move-in, so it is read
            // from the store rather than fixed.
            Assert.Equal((StopDay.ToString("MM/dd/yyyy"), $"Your account number is: {moveIn.ContractAccountId}", "Start Service Date\n" + startDay.ToString("M/d/yy")),
                (transfer.StopServiceDate, transfer.AccountNumber, transfer.StartServiceDetails));
            Assert.Equal("You have a deposit due. Deposit amount: $120", transfer.SecurityDeposit);
            // The move records its own stop reason but keeps the stop day chosen in StopAsync.
            Assert.Equal(("mOVE", StopDay), (Store.MoveOuts.Single().StopReason, Store.MoveOuts.Single().MoveOutDate));
            Assert.Equal((7000000101L, "Tenant", startDay), (moveIn.PremiseId, moveIn.CustomerRole, moveIn.MoveInDate));
            // The new account is appended after the customer's two existing accounts, in that
            // order.
            Assert.Equal(new[] { "200000000501", "200000000502", moveIn.ContractAccountId }, Store.CustomerByUsername("kim.hale").Accounts);
        }

        [Fact]
        public async Task LeasedEquipmentAtThePremiseComesBeforeTheDate()
        {
            // sam.okafor: a leased water heater at 88 Cedar Ln.
            await OpenPremisesAsync("sam.okafor");
            Choose(0, "Stop Service");
            await WaitFor<StopServiceLeasedServiceInstallationPage>();

            Tap("StopServiceLeasedSerInstalNextBtnAID");
            await WaitFor<StopServiceLeasedEquipmentPage>();
            // Trim only strips the padding around the text; the double space inside is part of the
            // expected string.
            Assert.Equal("Lease Type: Water Heater  Lease Amount: $18.5", ViewModel<StopServiceLeasedEquipmentViewModel>().DepreciatedAmount.Trim());
            // Choosing to pay the depreciated amount is what lets Next reach the date selection.
            Toggle("PayDepreciatedAmountSelectAID", true);
            Tap("btnNext");
            await WaitFor<StopServiceDateSelectionPage>();
        }

        [Theory]
        [InlineData(null, null, false, 0)]
        [InlineData("X", null, false, 1)]
        [InlineData(null, "X", true, 0)]
        [InlineData("X", "X", true, 1)]
        public void StreetLightsLeadToTheIntoLightPageAndLeasesToTheLeasedEquipmentPage(string lease, string streetLight, bool intoLight, int leased)
        {
            // The first installation has neither flag, so each row is decided by the second one
            // alone. For example, the row ("X", null) gives no IntoLight page and one leased
            // installation.
            var installations = new System.Collections.Generic.List<Installation>
            {
                new Installation { InstallationId = 1, DivisionId = "10" },
                new Installation { InstallationId = 2, DivisionId = "10", Lease = lease, StreetLight = streetLight },
            };

            Assert.Equal(intoLight, new Validation.IntoLightPageValidation().CanStopFlowNavigateToIntoLightPage(installations));
            // The street-light flag is expected not to affect this count: a lease gives 1 and no
            // lease gives 0.
            Assert.Equal(leased, new Validation.LeasedServiceAvailabilityValidation().GetInstallationOfLeasedAndInCustomerName(installations, "200000000011").Count);
        }

        [Fact]
        public async Task AFullyDisconnectedPremiseCannotBeStoppedOrMovedOnline()
        {
            // sam.okafor's 17 Harbor Way is disconnected ("21").
            await OpenPremisesAsync("sam.okafor");

            // The third premise is the disconnected one; the flow must stop before any page of the
            // move.
            Choose(2, "Move Service");

            // Alerts holds each alert's text, and Contains allows other text around the message.
            await Until(() => Alerts.Any(a => a.Contains("We're unable to complete your request. Please call Customer Service at 1-800-555-0100.")), "the refusal");
            Assert.IsType<ManageMyPremisesPage>(Current);
            // An empty MoveOuts shows that nothing reached the backend.
            Assert.Empty(Store.MoveOuts);
        }

        /// <summary>From the installations at the premise: a date ten days ahead, the profile's details, the mailing address kept, submitted.</summary>
        private async Task StopAsync()
        {
            // Both flows start here, and the test waits until both meters have loaded before
            // checking their order and labels.
            await WaitFor<StopServiceLeasedServiceInstallationPage>();
            var installations = ViewModel<StopServiceLeasedServiceInstallationViewModel>();
            await Until(() => installations.Installations.Count == 2, "the installations");
            Assert.Equal(new[] { "ELECTRIC Meter Number: #E1041", "GAS Meter Number: #G1041" }, installations.Installations.Select(i => $"{i.Name} {i.InstallationIdFormatted}"));
            Tap("StopServiceLeasedSerInstalNextBtnAID");

            await WaitFor<StopServiceDateSelectionPage>();
            var dates = ViewModel<StopServiceDateSelectionViewModel>();
            // The picker offers today through thirty days ahead, so StopDay at ten days is in
            // range.
            Assert.Equal((DateTime.Today, DateTime.Today.AddDays(30)), (dates.StopFromDate, dates.StopToDate));
            PickDate("StopDatePickerAID", StopDay);
            Tap("StopServiceDateNxtBtnAID");

            await WaitFor<StartServiceLeasedServicesCustomerInformationPage>();
            // Next is tapped only after the profile's details have loaded and enabled it.
            await Until(() => ViewModel<StartServiceLeasedServicesCustomerInformationViewModel>().CanEnableSubmitButton, "the profile's contact details");
            Tap("LeasedCustomerInfoNextAID");
            await KeepMailingAddressAsync();

            await WaitFor<StopServiceSummaryPage>();
            var summary = ViewModel<StopServiceSummaryViewModel>();
            // The summary loads its data asynchronously, and IsActivityInProgress turning false
            // marks the end of that load.
            await Until(() => !summary.IsActivityInProgress, "the summary");
            Assert.Equal(("77 Orchard Rd, Bothell, WA, US, 98011", "Services stopped on " + StopDay.ToString("MM/dd/yyyy")), (summary.ServiceAddress, summary.StopServiceDate));
            Tap("StopServiceSummarySubmitAID");
        }

        private async Task KeepMailingAddressAsync()
        {
            // The step waits until the address on file is shown, keeps it, and moves on to
            // whichever page the flow shows next.
            await WaitFor<StartServiceMailingServiceNavigationPage>();
            await Until(() => !string.IsNullOrEmpty(ViewModel<StartServiceMailingServiceNavigationPageVM>().CompleteAddress), "the mailing address on file");
            Toggle("KeepMailingAddressSwitchAID", true);
            Tap("MalingAddressLandingScreenNextButtonAID");
        }
    }
}
