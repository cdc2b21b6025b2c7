/*
 * Drives the Bill Settings page through the UI host and checks both what it shows and what the
 * backend Store records. Each test signs in, selects an account on Home, opens Bill Settings from
 * My Account and waits for the view model to settle. It then taps buttons or runs commands and
 * compares the labels with Store data. Shows reads a label's text, and Recorded looks up an
 * interaction reason for a business partner id, which ties a UI action to its backend effect. The
 * page reloads whenever the test returns to it, so each return is followed by SettledAsync before
 * anything is read.
 */
using System;
using System.Globalization;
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
    /// <summary>Paperless billing (eBill) and changing the bill due date on Bill Settings, against the backend stand-in.</summary>
    public class BillSettingsTests : AppTest
    {
        /// <summary>
        /// Reads the label inside DesktopHost.Run, the same way every UI read in these tests is
        /// done.
        /// </summary>
        private static string Shows(string id) => DesktopHost.Run(() => Find<Label>(id).Text);

        /// <summary>
        /// TryGetValue makes a business partner with no interactions yet give false instead of
        /// throwing, so Until can poll this before any record exists.
        /// </summary>
        private static bool Recorded(string bpId, string reason) =>
            Store.Interactions.TryGetValue(bpId, out var records) && records.Any(r => (string)r["InteractionRecordReasonID"] == reason);

        /// <summary>Signs in, picks the account on Home and opens Bill Settings from My Account; waits for its eBill state.</summary>
        private async Task<BillSettingsViewModel> OpenBillSettingsAsync(string username, string account)
        {
            await SignInAsync(username);
            await HomeSettledAsync();
            OnMain(() =>
            {
                var accounts = Find<Picker>("HomeAccountsPicker_AutoId");
                // FindIndex gives -1 when the account isn't in the picker's list, which leaves
                // nothing selected and the wait below never satisfied.
                accounts.SelectedIndex = accounts.ItemsSource.Cast<Models.AccountInfo>().ToList().FindIndex(a => a.AccountNumber == account);
            });
            // Waits for both the account number and the end of the account-change load, so My
            // Account opens on the fully loaded account.
            await Until(() => ViewModel<HomeViewModel>().AccountNumber == account && !ViewModel<HomeViewModel>().IsContractAccountChangedInProgress, "the account picked");
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("BillSettings_AutoId");
            await WaitFor<BillSettingsPage>();
            return await SettledAsync(account);
        }

        private static async Task<BillSettingsViewModel> SettledAsync(string account)
        {
            // The view model is fetched once; callers keep polling this same instance after later
            // navigation back to the page.
            var settings = ViewModel<BillSettingsViewModel>();
            // Settled means all of these hold: still on Bill Settings, on the right account, a
            // non-empty eBill status, no activity or onload work running, and one of the three
            // due-date states set.
            await Until(() => Current is BillSettingsPage && settings.AccountNumber == account && !string.IsNullOrEmpty(settings.StatusMessage)
                && !settings.IsActivityInProgress && !settings.IsOnloadInitializerRunning && (settings.IsEligibleForChangeBillDueDate || settings.IsEligibleNotForChangeBillDueDate || settings.IsChangeBillDueDateConfirmed), "Bill Settings");
            return settings;
        }

        [Fact]
        public async Task OptingOutOfAndBackIntoEbillChangesTheAccountAndShowsItsNewState()
        {
            await OpenBillSettingsAsync("sam.okafor", "200000000011");
            // An enrolled account starts with the enrolled status and an unenroll button, which
            // the opt-out half of the test relies on.
            Assert.Equal(Text("StatusMessageEnrolledText"), Shows("EbillStatus_AutoId"));
            Assert.Equal(Text("EbillButton_UnenrollText"), DesktopHost.Run(() => Find<Button>("EnrollUnenrollBtn_AutoId").Text));

            Tap("EnrollUnenrollBtn_AutoId");
            await WaitFor<EbillUnenrollPage>();
            var optOut = ViewModel<EbillUnenrollViewModel>();
            await Until(() => optOut.AccountNumber == "200000000011" && !optOut.IsActivityInProgress, "the opt-out page");
            optOut.OptOutAcceptCommand.Execute(null);
            // The pop-up and the interaction record for the account's business partner are awaited
            // together, because the command sets them asynchronously.
            await Until(() => optOut.IsConfirmationPopUpVisible && Recorded("1000000002", "A1-ZBIL-PBUE"), "the opt-out confirmation");
            Assert.False(Store.Account("200000000011").Ebill);
            Tap("btnOk");
            // Returning to Bill Settings reloads it, so it must settle again before the status
            // label is read.
            await SettledAsync("200000000011");
            Assert.Equal(Text("StatusMessageUnenrolledText"), Shows("EbillStatus_AutoId"));
            Assert.Equal(Text("EbillButton_EnrollText"), DesktopHost.Run(() => Find<Button>("EnrollUnenrollBtn_AutoId").Text));

            Tap("EnrollUnenrollBtn_AutoId");
            await WaitFor<EbillEnrollPage>();
            var signUp = ViewModel<EbillEnrollViewModel>();
            await Until(() => signUp.AccountNumber == "200000000011" && !signUp.IsActivityInProgress, "the sign-up page");
            signUp.AcceptSignUpCommand.Execute(null);
            await Until(() => signUp.IsConfirmationPopUpVisible && Recorded("1000000002", "A1-ZBIL-PBE"), "the sign-up confirmation");
            Assert.True(Store.Account("200000000011").Ebill);
            // The pop-up text is a localized prefix followed by a space and the account's email
            // address.
            Assert.Equal(Text("SignMeUpPopUpText1") + " sam.okafor@mail.test", signUp.PopUpEmailConcatString);
            Tap("btnOk");
            await SettledAsync("200000000011");
            Assert.Equal(Text("StatusMessageEnrolledText"), Shows("EbillStatus_AutoId"));
        }

        [Fact]
        public async Task AnEligibleAccountPicksANewDueDateRangeAndSeesItsNextDueDate()
        {
            var settings = await OpenBillSettingsAsync("pat.rivera", "200000000001");
            var latest = Store.Account("200000000001").LatestStatement;
            Assert.Equal(latest.DueDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), Shows("CurrentDueDate_AutoId"));
            // The expected ranges are every fixed range that doesn't contain the current due day;
            // for example, a due day of 12 drops 11-15 and leaves 1-5, 6-10, 16-20, 21-25 and
            // 26-28, in that order.
            var offered = new[] { "1-5", "6-10", "11-15", "16-20", "21-25", "26-28" }
                .Where(r => latest.DueDate.Day < int.Parse(r.Split('-')[0]) || latest.DueDate.Day > int.Parse(r.Split('-')[1]));
            // Assert.Equal compares the sequences in order, so the picker must list the ranges in
            // the same order.
            Assert.Equal(offered, DesktopHost.Run(() => Find<Picker>("NewDueDate_AutoId").ItemsSource.Cast<string>().ToList()));
            var range = offered.First();

            OnMain(() => Find<Picker>("NewDueDate_AutoId").SelectedItem = range);
            // Choosing a range enables the request button.
            Assert.True(DesktopHost.Run(() => Find<Button>("RequestChangeBtn_AutoId").IsEnabled));
            Tap("RequestChangeBtn_AutoId");

            // The confirmation flag and the interaction record for the business partner are
            // awaited together, since both arrive asynchronously.
            await Until(() => settings.IsChangeBillDueDateConfirmed && Recorded("1000000001", "A1-ZBIL-CBDD"), "the confirmation");
            var next = Store.DueDateChanges["200000000001"].NextDueDate;
            Assert.Equal(next.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), Shows("NextStatementDueDate_AutoId"));
            // The new due day must fall inside the chosen range, whose bounds are parsed from its
            // two ends.
            Assert.InRange(next.Day, int.Parse(range.Split('-')[0]), int.Parse(range.Split('-')[1]));
            // The next due date lands 21 to 52 days after one month past the latest statement
            // date; for example, a statement on the 10th of March gives a window from the 1st of
            // May through the 1st of June.
            Assert.InRange((next - latest.StatementDate.AddMonths(1)).TotalDays, 21, 52);

            // Changed once, the due date can't be changed again for a while.
            OnMain(() => DesktopHost.App.MainPage.Navigation.PopAsync());
            await WaitFor<MyAccountPage>();
            Tap("BillSettings_AutoId");
            await WaitFor<BillSettingsPage>();
            // The same view model instance is polled again; after the change it reports the
            // account as ineligible.
            await Until(() => settings.IsEligibleNotForChangeBillDueDate && !settings.IsActivityInProgress, "the ineligible text");
        }

        [Fact]
        public async Task APastDueOrBudgetBilledAccountCannotChangeItsDueDate()
        {
            var settings = await OpenBillSettingsAsync("sam.okafor", "200000000012");

            Assert.True(settings.IsEligibleNotForChangeBillDueDate);
            Assert.False(settings.IsEligibleForChangeBillDueDate);
            // An ineligible account is offered no ranges at all, and the eligible flag is off.
            Assert.Empty(settings.EligibleDateRanges);
        }
    }
}
