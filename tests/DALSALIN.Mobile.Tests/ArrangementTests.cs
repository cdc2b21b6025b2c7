/*
 * Drives payment arrangements through the app's own screens against the in-process backend, then
 * checks both what the screens show and what the backend's Store and history recorded. Each UI
 * test signs in, waits for Home to settle, opens the Bill tab and follows its arrangement link,
 * which leads to the create, existing or ineligible page depending on the account's backend state.
 * Some tests change that state (flags, payments) before or during the flow to steer which page
 * appears. ArrangementCalculatorTests exercises PaymentArrangementCalculator directly on a fixed
 * $200.00 schedule with no app or backend involved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Payment arrangements from the Bill tab: eligibility, create, view and cancel, against the backend stand-in.</summary>
    public class ArrangementTests : AppTest
    {
        /// <summary>
        /// Reads the label on the main thread, because the app's views may only be touched there.
        /// </summary>
        private static string Shows(string id) => DesktopHost.Run(() => Find<Label>(id).Text);

        /// <summary>
        /// The en-US culture keeps day and month names the same on any machine. The default format
        /// matches the view page's dates; the create page uses "dddd, MMM dd" instead, so callers
        /// pass that format explicitly.
        /// </summary>
        private static string Day(DateTime date, string format = "dddd, MMM d") => date.ToString(format, new CultureInfo("en-US"));

        /// <summary>Signs in, opens the Bill tab and, once it shows the account's bill, taps its payment arrangement link.</summary>
        private async Task OpenArrangementAsync(string username, string account)
        {
            await SignInAsync(username);
            await HomeSettledAsync();
            Tap("MyBill_AutoId");
            await WaitFor<DetailedBillPage>();
            // The arrangement link is tapped only once the bill shows this account and a total
            // due, so the tap acts on the loaded bill rather than an empty page.
            await Until(() => Shows("Number_AutoId") == account && !string.IsNullOrEmpty(Shows("TotalDueAmountAID")), "the bill");
            Tap("PaymentArrangementLinkAID");
        }

        /// <summary>Opens the create page of an eligible account and waits for the default (monthly) schedule.</summary>
        private async Task<CreatePaymentArrangementViewModel> OpenCreateAsync(string username, string account)
        {
            await OpenArrangementAsync(username, account);
            await WaitFor<CreatePaymentArrangementPage>();
            var create = ViewModel<CreatePaymentArrangementViewModel>();
            // Six installments is the default monthly schedule: a first payment of about half the
            // balance, then five more.
            await Until(() => create.PaymentInstallments?.Count == 6 && !create.IsActivityInProgress, "the monthly schedule");
            return create;
        }

        [Fact]
        public async Task AnEligibleAccountChoosesAWeeklyScheduleAndAgreesToIt()
        {
            var create = await OpenCreateAsync("pat.rivera", "200000000001");
            Assert.True(create.IsMonthlyToggled);
            // Worked numbers: 166.27 / 2 = 83.135, rounded to 83.14 for the first payment; the
            // remaining 83.13 over five gives 16.62, 16.62, 16.63, 16.63, 16.63.
            Assert.Equal(new[] { "$83.14", "$16.62", "$16.62", "$16.63", "$16.63", "$16.63" }, create.PaymentInstallments.Select(i => i.Amount));
            Assert.Equal(166.27, create.TotalAmountDue);

            // The first weekly due date is six days from today, and each later one follows seven
            // days after the previous.
            var first = DateTime.Today.AddDays(6);
            Toggle("IsWeeklyToggled_AutoId", true);
            // The picker's choices run from 2 to 72, so SelectedIndex 3 selects 5 installments and
            // index 2 selects 4.
            Assert.Equal(("Number of weekly payments", 2, 72), (create.NumberOfInstallmentsLabel, create.NumberOfInstallments.First(), create.NumberOfInstallments.Last()));
            await Until(() => create.PaymentInstallments.Count == 6 && create.PaymentInstallments[1].SelectedDate == Day(first.AddDays(7), "dddd, MMM dd") && !create.IsActivityInProgress, "the six weekly installments");
            OnMain(() => Find<Picker>("NumberOfInstallments_AutoId").SelectedIndex = 3);
            await Until(() => create.PaymentInstallments.Count == 5 && !create.IsActivityInProgress, "the five weekly installments");
            Assert.True(DesktopHost.Run(() => Find<Button>("ShowMore_AutoId").IsVisible));
            OnMain(() => Find<Picker>("NumberOfInstallments_AutoId").SelectedIndex = 2);
            await Until(() => create.PaymentInstallments.Count == 4 && !create.IsActivityInProgress, "the four weekly installments");
            Assert.Equal(new[] { 0, 7, 14, 21 }.Select(days => Day(first.AddDays(days), "dddd, MMM dd")), create.PaymentInstallments.Select(i => i.SelectedDate));
            // The remaining 83.13 over three weekly payments gives 27.71 each.
            Assert.Equal(new[] { "$83.14", "$27.71", "$27.71", "$27.71" }, create.PaymentInstallments.Select(i => i.Amount));

            Tap("AgreeAndSubmit_AutoId");

            await WaitFor<PaymentArrangementPage>();
            var view = ViewModel<PaymentArrangementViewModel>();
            Assert.Equal(new[] { 83.14, 27.71, 27.71, 27.71 }, view.Installments.Select(i => i.AmountDue));
            Assert.Equal(Day(first.AddDays(21)), view.Installments.Last().DueDate);
            // The e-mail is awaited rather than asserted directly, because the view model does not
            // necessarily have it when the page first appears.
            await Until(() => view.LoggedInEmail == "pat.rivera@mail.test", "the arrangement's e-mail");
            var stored = Store.ActiveArrangement("200000000001");
            // The backend must store a weekly frequency ("W") with the first due date chosen on
            // the phone.
            Assert.Equal(("W", first), (stored.Frequency, stored.Installments[0].DueDate));
            Assert.Equal(166.27, stored.Total);
            // Single() requires exactly one PaymentArrangement entry in the account's history, and
            // it must be the active one for the full total.
            Assert.Equal(("active", 166.27), BillingApi.History(Store.Account("200000000001")).Where(h => h.Type == "PaymentArrangement").Select(h => (h.ActivityType, h.Amount)).Single());
        }

        [Fact]
        public async Task AnExistingArrangementShowsItsInstallmentsAndIsCancelled()
        {
            var robin = Store.Account("200000000061");
            // The seeded arrangement is read before the app runs; the same object is checked again
            // after cancelling, so the assertion depends on the cancellation updating it in place.
            var seeded = Store.ActiveArrangement("200000000061");
            await OpenArrangementAsync("robin.diaz", "200000000061");

            await WaitFor<PaymentArrangementPage>();
            var view = ViewModel<PaymentArrangementViewModel>();
            Assert.Equal(seeded.Installments.Select(i => (Day(i.DueDate), i.Payment)), view.Installments.Select(i => (i.DueDate, i.AmountDue)));
            Assert.Equal("300.94", view.FooterModel.AmountTotalFooterText);

            // Only the cancellation popup is answered yes; any other alert is answered no.
            // DisposeAsync restores the default answer afterwards.
            DesktopHost.AlertAnswer = args => args.Title == Text("PACancellationPopupTitle");
            Tap("CancelArrangement_AutoId");

            await WaitFor<PACancellationConfirmationPage>();
            Assert.Contains(Alerts, line => line.StartsWith("Alert: " + Text("PACancellationPopupTitle") + ": " + Text("PACancellationPopupContentFirstPart")));
            Assert.Equal("$300.94", Shows("PABalanceViewUserControlBillDueAmount_AutoId"));
            Assert.Equal(robin.LatestStatement.DueDate.ToString("dddd MM/dd/yyyy"), Shows("PABalanceViewUserControlBillDueDate_AutoId"));
            Assert.Equal(DateTime.Today, seeded.CancelledOn);
            // A null code means the account can get an arrangement again once this one is
            // cancelled.
            Assert.Null(ArrangementApi.Ineligible(robin).Code);

            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("AccountHistory_AutoId");
            await WaitFor<BillingAndPaymentPage>();
            var history = ViewModel<BillingAndPaymentViewModel>();
            // Six rows with the account change finished means the history has reloaded; the newest
            // rows come first, unenrollment before enrollment.
            await Until(() => history.DisplayedAccountHistory?.Count == 6 && !history.IsContractAccountChangedInProgress, "the account's history");
            Assert.Equal(new[] { "Payment Arrangement Unenrollment", "Payment Arrangement Enrollment" }, history.DisplayedAccountHistory.Take(2).Select(r => r.Activity));
        }

        [Theory]
        [InlineData("Bankruptcy", "PaymentArrangementEligiblityStatusNotValid")]
        [InlineData("AutoPay", "PaymentArrangementEligiblityAutopayActive")]
        [InlineData("PaidOff", "PaymentArrangementEligiblityBalanceLessThan1")]
        public async Task AnIneligibleAccountIsToldWhyFromItsReasonCode(string state, string reason)
        {
            var pat = Store.Account("200000000001");
            // Each case sets one backend condition before the app opens, so the eligibility check
            // sees it on the first request.
            if (state == "Bankruptcy") pat.Bankruptcy = true;
            if (state == "AutoPay") pat.AutoPay = true;
            // The payment leaves a balance of 0.5.
            if (state == "PaidOff") pat.Payments.Add(new Backend.Payment { PostingDate = DateTime.Today, Amount = pat.Balance - 0.5, Method = "Bank account" });

            await OpenArrangementAsync("pat.rivera", "200000000001");

            await WaitFor<PaymentArrangementIneligiblePage>();
            // Trim allows for whitespace around the label's text.
            Assert.Equal(Text(reason), Shows("PaymentArrangementIneligibleReasonContentLabel_AutoId").Trim());
        }

        [Fact]
        public async Task AnAccountThatTurnsIneligibleBeforeAgreeingIsToldWhyAndGetsNoArrangement()
        {
            await OpenCreateAsync("pat.rivera", "200000000001");
            // Bankruptcy is set after the create page has loaded, so only the check made on
            // submitting can catch it.
            Store.Account("200000000001").Bankruptcy = true;

            Tap("AgreeAndSubmit_AutoId");

            await Until(() => Alerts.Contains("Alert: Error: " + Text("PaymentArrangementEligiblityStatusNotValid")), "the reason");
            // A refused submit keeps the user on the create page, and the backend stores no
            // arrangement.
            Assert.IsType<CreatePaymentArrangementPage>(Current);
            Assert.Null(Store.ActiveArrangement("200000000001"));
        }
    }

    /// <summary>The rules of PaymentArrangementCalculator when the customer changes one installment's amount.</summary>
    public class ArrangementCalculatorTests
    {
        /// <summary>A $200.00 schedule: half first, the rest in three.</summary>
        private static PaymentArrangementCalculator Calculator() => new PaymentArrangementCalculator
        {
            Installments = new[] { 100.0, 33.33, 33.33, 33.34 }.Select(a => new Installment { AmountDue = a }).ToList(),
        };

        /// <summary>
        /// Builds the edited schedule the customer sends: the base amounts with the one at index
        /// replaced.
        /// </summary>
        private static ArrangementDetails Changed(int index, double amount)
        {
            var amounts = new List<double> { 100.0, 33.33, 33.33, 33.34 };
            amounts[index] = amount;
            return new ArrangementDetails { Installments = amounts.Select(a => new Installment { AmountDue = a }).ToList() };
        }

        /// <summary>
        /// Worked cases: raising the first to 140 leaves 60 for three payments, 20 each. Setting
        /// the second to 50 leaves 50 for two, 25 each. Setting the third to 0 puts 66.67 on the
        /// last. Changing the last moves the difference onto the third: 200 − 100 − 33.33 − 20 =
        /// 46.67.
        /// </summary>
        [Theory]
        [InlineData(0, 140.0, new[] { 140.0, 20.0, 20.0, 20.0 })]
        [InlineData(1, 50.0, new[] { 100.0, 50.0, 25.0, 25.0 })]
        [InlineData(2, 0.0, new[] { 100.0, 33.33, 0.0, 66.67 })]
        [InlineData(3, 20.0, new[] { 100.0, 33.33, 46.67, 20.0 })]
        public void ChangingOneAmountSpreadsTheRestOverTheLaterInstallments(int index, double amount, double[] expected)
        {
            var calculator = Calculator();

            var result = calculator.ReCalculateDueAmount(Changed(index, amount));

            Assert.Equal(expected, result.Installments.Select(i => i.AmountDue));
            // The calculator's own Installments must also hold the new schedule, not just the
            // returned copy.
            Assert.Equal(expected, calculator.Installments.Select(i => i.AmountDue));
        }

        /// <summary>
        /// Cases: 99.99 is under half of 200. A first payment of 200.01 exceeds the total. A third
        /// payment of 80 makes 100 + 33.33 + 80 = 213.33, which is over 200.
        /// </summary>
        [Theory]
        [InlineData(0, 99.99, typeof(FirstInstallmentLessThanFiftyPercentException), "PaymentIncreasingErrorText")]
        [InlineData(0, 200.01, typeof(SumOfInstallmentsMoreThanAmountDueException), "TotalofAllCannotExceedText")]
        [InlineData(2, 80.0, typeof(SumOfInstallmentsMoreThanAmountDueException), "TotalofAllCannotExceedText")]
        public void AFirstInstallmentUnderHalfOrATotalOverTheAmountDueIsRefused(int index, double amount, Type refusal, string message)
        {
            var calculator = Calculator();

            var error = Assert.Throws(refusal, () => calculator.ReCalculateDueAmount(Changed(index, amount)));

            Assert.Equal(new System.Resources.ResourceManager("DALSALIN.Mobile.Resx.AppResources", typeof(App).Assembly).GetString(message), error.Message);
            // After a refusal, the calculator's schedule must still add up to the full 200.00.
            Assert.Equal(200.0, Math.Round(calculator.Installments.Sum(i => i.AmountDue), 2));
        }
    }
}
