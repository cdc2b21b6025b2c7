/*
 * Walks the signed-in customer screens through the UI host: Home's balance and cards, My Account's
 * menu, switching accounts across pages, the Bill tab, Account History with its filters and row
 * details, and statement PDFs. Most tests start with SignInToHomeAsync, which waits until Home and
 * the two view models that follow Home's account have loaded the same account. Expected values
 * come from the Store's accounts, statements and payments. Several tests change the Store partway
 * through and then refresh or navigate to see the change. Pick, OpenHistoryAsync and PdfShownAsync
 * wrap the picker, history and PDF steps that repeat.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Home, My Account, switching accounts, the Bill tab, bill PDFs and account history, against the backend stand-in.</summary>
    public class HomeAndBillTests : AppTest
    {
        /// <summary>
        /// Reads the label inside DesktopHost.Run, as every UI read here does.
        /// </summary>
        private static string Shows(string id) => DesktopHost.Run(() => Find<Label>(id).Text);

        /// <summary>
        /// A fixed en-US culture keeps month/day order and separators independent of the test
        /// machine's culture.
        /// </summary>
        private static string Day(DateTime date, string format) => date.ToString(format, new CultureInfo("en-US"));

        /// <summary>
        /// Signs in and waits until Home shows the account and the Bill tab's and Account History's view models, which
        /// follow Home's account in the background, have loaded it too (so that their pages' own loads don't overlap them).
        /// </summary>
        private async Task SignInToHomeAsync(string username, string account, bool rememberMe = false)
        {
            // rememberMe is passed through for the test that restarts the app later.
            await SignInAsync(username, rememberMe: rememberMe);
            // DisplayedAccountHistory stays null until history has loaded once, so the null check
            // keeps the wait from passing on account numbers alone.
            await Until(() => Shows("HomeAccountNumber_AutoId") == account && !ViewModel<HomeViewModel>().IsContractAccountChangedInProgress
                && App.Locator.DetailedBillViewModel.AccountNumber == account
                && App.Locator.BillingAndPaymentViewModel.AccountNumber == account && App.Locator.BillingAndPaymentViewModel.DisplayedAccountHistory != null
                && !App.Locator.BillingAndPaymentViewModel.IsContractAccountChangedInProgress, "Home's account loaded");
        }

        /// <summary>Opens Account History from My Account and waits for its list.</summary>
        private static async Task<BillingAndPaymentViewModel> OpenHistoryAsync(int rows)
        {
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("AccountHistory_AutoId");
            await WaitFor<BillingAndPaymentPage>();
            var history = ViewModel<BillingAndPaymentViewModel>();
            // The row count doubles as the loaded check: the null-conditional makes a missing list
            // compare unequal, and the account-change load must also be over.
            await Until(() => history.DisplayedAccountHistory?.Count == rows && !history.IsContractAccountChangedInProgress, "the account's history");
            return history;
        }

        /// <summary>Picks an account in the picker with this id, as a finger on the list does.</summary>
        private static void Pick(string picker, string accountNumber) => OnMain(() =>
        {
            var list = Find<Picker>(picker);
            // FindIndex gives -1 for an account not in the list, which leaves nothing selected and
            // any wait on that account unsatisfied.
            list.SelectedIndex = list.ItemsSource.Cast<Models.AccountInfo>().ToList().FindIndex(a => a.AccountNumber == accountNumber);
        });

        [Fact]
        public async Task HomeGreetsTheCustomerAndShowsEachAccountsBalanceDueDateLateCardAndAutoPay()
        {
            await SignInToHomeAsync("sam.okafor", "200000000011");
            var home = ViewModel<HomeViewModel>();
            Assert.Equal("Hello, Sam", Shows("HomeGreeting_AutoId"));
            // A negative balance is shown with the minus sign before the dollar sign.
            Assert.Equal("-$25.40", Shows("HomePaymentBalance_AutoId"));
            Assert.False(home.IsLatePaymentCardVisible);
            // Reads the past-due account's picker description without selecting it; the text ends
            // with the second statement's due date, the amount and the past-due text.
            var pastDue = DesktopHost.Run(() => home.Accounts.Single(a => a.AccountNumber == "200000000012").AccountInfoDescription);
            Assert.EndsWith(Day(Store.Account("200000000012").Statements[1].DueDate, "MM/dd/yyyy") + " $201.27 " + Text("PastDueAmount"), pastDue);

            Pick("HomeAccountsPicker_AutoId", "200000000012");
            // The late payment card appears only once the past-due account is selected.
            await Until(() => home.IsLatePaymentCardVisible, "the late payment card");
            var dueDate = Store.Account("200000000012").Statements[1].DueDate;
            Assert.Equal("$201.27", Shows("HomePaymentBalance_AutoId"));
            Assert.Equal(88.77, home.LatePaymentBalance);
            // The alert formats the date as M/dd/yyyy, so a single-digit month isn't padded,
            // unlike the MM/dd/yyyy description above.
            Assert.Equal(Text("AsOfText") + Day(dueDate, "M/dd/yyyy"), home.LatePaymentAlert1);
            Assert.Equal("2301 Pine St", home.Address);
            Assert.False(home.ShouldDisplayCreditText);
            Tap("HomeLatePaymentClose_AutoId");
            Assert.False(home.IsLatePaymentCardVisible);
            // Closing the card hides it at once and sets a session-wide flag.
            Assert.True(AppSession.IsUserDeletedLatePaymentAlert);

            Pick("HomeAccountsPicker_AutoId", "200000000013");
            // The third account is the AutoPay account, so the test waits for that flag before
            // checking the buttons.
            await Until(() => home.IsEnrolledAutoPay, "the AutoPay state");
            // An enrolled account shows the scheduled AutoPay button and hides the setup button.
            Assert.True(DesktopHost.Run(() => Find<Button>("HomeScheduledAutoPay_AutoId").IsVisible && !Find<Button>("HomeSetupAutoPay_AutoId").IsVisible));
            Assert.Equal("$55.00", Shows("HomePaymentBalance_AutoId"));
            // For an account that isn't past due, the first alert line is the due text and the
            // third statement's due date.
            Assert.Equal(Text("DueText") + " " + Day(Store.Account("200000000013").Statements[2].DueDate, "M/dd/yyyy"), home.LatePaymentAlert1);
            Assert.True(DesktopHost.Run(() => Find<Button>("HomeMakePayment_AutoId").IsEnabled));

            // The account goes into bankruptcy and a payment posts; a pull on the page shows both.
            Store.Account("200000000013").Bankruptcy = true;
            Store.Account("200000000013").Payments.Add(new Backend.Payment { PostingDate = DateTime.Today, Amount = 20, Method = "Bank account" });
            // Setting IsRefreshing does what a pull gesture does, and the page reloads from the
            // Store.
            OnMain(() => Find<RefreshView>("HomeRefresh_AutoId").IsRefreshing = true);
            // The 20 payment brings $55.00 down to $35.00; the wait also needs the refresh flag to
            // clear.
            await Until(() => Shows("HomePaymentBalance_AutoId") == "$35.00" && !home.IsUserRefreshing, "the refreshed balance");
            // After the refresh, the bankruptcy flag disables Make Payment, which was enabled
            // before.
            Assert.False(DesktopHost.Run(() => Find<Button>("HomeMakePayment_AutoId").IsEnabled));
        }

        [Theory]
        [InlineData("MyAccountInfo_AutoId", typeof(AccountInformationPage))]
        [InlineData("AccountSecurity_AutoId", typeof(AccountSecurityPage))]
        [InlineData("Notifications_AutoId", typeof(NotificationsPage))]
        [InlineData("BillSettings_AutoId", typeof(BillSettingsPage))]
        [InlineData("AccountHistory_AutoId", typeof(BillingAndPaymentPage))]
        [InlineData("Usage_AutoId", typeof(PowerUsagePage))]
        [InlineData("ManageMyPremises_AutoId", typeof(ManageMyPremisesPage))]
        [InlineData("ManageApplications_AutoId", typeof(ManageApplicationsPage))]
        [InlineData("ContactUs_AutoId", typeof(ContactUsLandingPage))]
        public async Task MyAccountShowsTheAccountAndEachMenuItemOpensItsPage(string item, Type page)
        {
            await SignInToHomeAsync("pat.rivera", "200000000001");
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            // My Account loads the account on its own, so the test waits for its number and
            // balance before tapping a menu item.
            await Until(() => Shows("Number_AutoId") == "200000000001" && Shows("PaymentBalance_AutoId") == "$166.27", "the account and its balance");
            Assert.Equal("Pat", Shows("AccountFirstName_AutoId"));

            Tap(item);

            // Pages are checked in the Shown log instead of with WaitFor; the trailing space after
            // the type name keeps a page whose name is a prefix of another from matching.
            await Until(() => Shown.Any(line => line.StartsWith($"Page: {page.Name} ")), page.Name);
        }

        [Fact]
        public async Task TheAccountPickedIsFollowedByEveryPageAndSelectedAgainAfterANewStart()
        {
            // rememberMe keeps the sign-in, so the restart at the end opens straight onto Home.
            await SignInToHomeAsync("sam.okafor", "200000000011", rememberMe: true);

            Pick("HomeAccountsPicker_AutoId", "200000000012");
            await Until(() => Shows("HomePaymentBalance_AutoId") == "$201.27", "the picked account");
            // Picking on Home stores the account as the last viewed in the local database right
            // away.
            Assert.Equal("200000000012", App.Locator.AppManager.GetLastViewedAccountFromLocalDB().AccountNumber);
            // The Bill tab's view model follows the account picked on Home in the background.
            await Until(() => App.Locator.DetailedBillViewModel.AccountNumber == "200000000012", "the Bill tab following the account picked");

            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            await Until(() => Shows("Number_AutoId") == "200000000012" && !ViewModel<MyAccountViewModel>().IsContractAccountChangedInProgress
                && !ViewModel<MyAccountViewModel>().IsActivityInProgress, "the account picked on Home");
            // A pick on My Account changes the account that Home and the Bill tab show next.
            Pick("ContractAccountsDropdownPicker_AutoId", "200000000013");
            await Until(() => Shows("Number_AutoId") == "200000000013" && Shows("PaymentBalance_AutoId") == "$55.00", "the account picked on My Account");

            Tap("MyHome_AutoId");
            await WaitFor<HomePage>();
            await Until(() => Shows("HomeAccountNumber_AutoId") == "200000000013", "Home on the account picked on My Account");
            await HomeSettledAsync();
            Assert.Equal("$55.00", Shows("HomePaymentBalance_AutoId"));
            // Going back to Home must raise no alert.
            Assert.Empty(Alerts);

            Tap("MyBill_AutoId");
            await WaitFor<DetailedBillPage>();
            await Until(() => Shows("Number_AutoId") == "200000000013" && Shows("TotalDueAmountAID") == "$55.00", "the bill of the account picked");

            // The restart reopens Home on the last viewed account; the AutoPay check shows that
            // the account's data loaded, not just its number.
            await StartAsync();
            await WaitFor<HomePage>();
            await Until(() => Shows("HomeAccountNumber_AutoId") == "200000000013" && ViewModel<HomeViewModel>().IsEnrolledAutoPay, "the last viewed account");
        }

        [Fact]
        public async Task TheBillTabShowsTheLatestBillItsChargesPaymentsAndQuickLinks()
        {
            var pat = Store.Account("200000000001");
            // A 100 payment added before sign-in lowers the total due from 166.27 to 66.27, while
            // the current charges stay at 166.27.
            pat.Payments.Add(new Backend.Payment { PostingDate = DateTime.Today, Amount = 100, Method = "Bank account" });
            await SignInToHomeAsync("pat.rivera", "200000000001");

            Tap("MyBill_AutoId");
            await WaitFor<DetailedBillPage>();
            var bill = ViewModel<DetailedBillViewModel>();
            await Until(() => Shows("TotalDueAmountAID") == "$66.27", "the bill");
            var latest = pat.Statements.Last();
            // The issued date is the statement date read as local time and converted to UTC before
            // formatting, so the shown day can differ from the statement's own day near midnight.
            Assert.Equal("Issued " + Day(DateTime.SpecifyKind(latest.StatementDate, DateTimeKind.Local).ToUniversalTime(), "M/d/yy"), Shows("IssuedDateAID"));
            Assert.Equal(Day(latest.DueDate, "M/dd/yy"), Shows("PaymentDueDateAID"));
            Assert.Equal("$134.57", Shows("PreviousChargesAID"));
            Assert.Equal("$0.00", Shows("PastDueAID"));
            // Charges are compared in order as (type, amount) pairs; 106.76 + 55.01 + 4.5 =
            // 166.27, the total checked next.
            Assert.Equal(new[] { ("Electric Charges", 106.76), ("Gas Charges", 55.01), ("Other Charges", 4.5) }, bill.CurrentChargesList.Select(c => (c.ChargeType, c.Amount.Value)));
            Assert.Equal("$166.27", Shows("TotalCurrentChargesAID"));
            // A received payment shows as a negative amount followed by CR.
            Assert.Equal(new[] { "-$100.00 CR" }, bill.PaymentReceivedList.Select(p => p.AmountReceivedString));
            Assert.False(bill.IsBudgetPaymentPlanSectionVisible);

            Tap("AccountHistoryLinkAID");
            await WaitFor<BillingAndPaymentPage>();
        }

        [Theory]
        [InlineData("200000000013", true)]
        [InlineData("200000000012", false)]
        public async Task TheBudgetPlanShowsForABudgetBillingAccountOnly(string account, bool shown)
        {
            await SignInToHomeAsync("sam.okafor", "200000000011");
            Tap("MyBill_AutoId");
            await WaitFor<DetailedBillPage>();
            // The Bill tab first settles on the first account, so the change below starts from a
            // loaded page.
            await Until(() => Shows("Number_AutoId") == "200000000011" && Shows("TotalDueAmountAID") == "-$25.40", "the first account's bill");

            Pick("ContractAccountsDropdownPicker_AutoId", account);

            var bill = ViewModel<DetailedBillViewModel>();
            // The total must equal the Store's balance for the picked account, so the wait ends
            // only after that account's bill has loaded.
            await Until(() => Shows("Number_AutoId") == account && bill.TotalDueAmountValue == Store.Account(account).Balance, "the picked account's bill");
            Assert.Equal(shown, bill.IsBudgetPaymentPlanSectionVisible);
            if (shown) Assert.Equal(55.0, bill.BudgetPaymentPlanAmountValue);
        }

        [Fact]
        public async Task AccountHistoryListsBillsAndPaymentsNewestFirstAndOpensARowsDetail()
        {
            await SignInToHomeAsync("pat.rivera", "200000000001");
            // 47 rows: 24 bills and 23 payments, counted below.
            var history = await OpenHistoryAsync(47);

            var rows = history.DisplayedAccountHistory;
            var latest = Store.Account("200000000001").Statements.Last();
            // Rows must already be newest first; the list is compared with a copy sorted by date,
            // descending.
            Assert.Equal(rows.OrderByDescending(r => r.Date), rows);
            Assert.Equal(24, rows.Count(r => r.Type == "Bills"));
            Assert.Equal(23, rows.Count(r => r.Type == "Payments"));
            var bill = rows.First(r => r.Type == "Bills");
            // The newest bill row shows its due date in the activity text, a plain amount without
            // a dollar sign, and the statement's document id as its row id.
            Assert.Equal(("Bill due " + Day(latest.DueDate, "M/d/yy"), "166.27", latest.DocumentId), (bill.Activity, bill.Amount, bill.Id));

            // Selecting a row opens its detail in place: the list hides and the detail and
            // downloads show.
            OnMain(() => Find<ListView>("AccountHistoryList_AutoId").SelectedItem = bill);
            Assert.True(history.IsDetailPageVisible && history.IsDownloadsVisible && !history.IsBillingAndPaymentListVisible);
            Assert.Equal(Day(latest.DueDate, "M/d/yy"), history.SaveSelectedBillingAndPaymentItem.PaymentDueDate);
            Tap("BackToHistory_AutoId");
            Assert.True(history.IsBillingAndPaymentListVisible && !history.IsDetailPageVisible);

            // A payment row's detail shows the payment method; the newest payment is expected
            // because rows are newest first.
            OnMain(() => Find<ListView>("AccountHistoryList_AutoId").SelectedItem = rows.First(r => r.Type == "Payments"));
            Assert.True(history.IsPaymentMethodVisible);
            Assert.Equal(Store.Account("200000000001").Payments.OrderBy(p => p.PostingDate).Last().Method, history.SaveSelectedBillingAndPaymentItem.ActivityType);
        }

        [Fact]
        public async Task TheHistoryFiltersByActivityAndDateAndSortsByDate()
        {
            await SignInToHomeAsync("sam.okafor", "200000000011");
            var history = await OpenHistoryAsync(6);
            Pick("ContractAccountsDropdownPicker_AutoId", "200000000013");
            // Both accounts have 6 rows, so only the account number shows that the switch
            // finished.
            await Until(() => history.AccountNumber == "200000000013" && history.DisplayedAccountHistory?.Count == 6 && !history.IsContractAccountChangedInProgress, "the budget billing account's history");
            // A local function that reads the rows afresh on each call.
            string[] Shown() => DesktopHost.Run(() => history.DisplayedAccountHistory.Select(r => r.Activity).ToArray());
            var statements = Store.Account("200000000013").Statements;

            // Each filter applies at once, with no wait: 3 bills, 2 payments, 1 plan enrollment
            // and no arrangements, then All Activity brings all 6 back.
            foreach (var (filter, count) in new[] { ("Bills", 3), ("Payments", 2), ("Budget Payment Plan", 1), ("Payment Arrangements", 0), ("All Activity", 6) })
            {
                OnMain(() => Find<Picker>("ActivityFilter_AutoId").SelectedItem = filter);
                Assert.Equal(count, Shown().Length);
            }
            // In the default newest-first order, the enrollment is the oldest row.
            Assert.Equal("Enrolled: Budget Billing", Shown().Last());

            // The first tap sorts oldest first, putting the enrollment at the top.
            Tap("SortDate_AutoId");
            Assert.Equal("Enrolled: Budget Billing", Shown().First());
            // A second tap sorts back to newest first, putting the latest bill at the top.
            Tap("SortDate_AutoId");
            Assert.Equal("Bill due " + Day(statements[2].DueDate, "M/d/yy"), Shown().First());

            Tap("DateFilter_AutoId");
            // A From date later than the To date shows the date error and keeps the filter open.
            OnMain(() => { Find<DatePicker>("FromDate_AutoId").Date = statements[1].StatementDate; Find<DatePicker>("ToDate_AutoId").Date = statements[0].StatementDate; });
            Tap("ApplyDateFilter_AutoId");
            Assert.True(history.IsDatePickerErrorVisible && history.IsDateFilterVisible);
            // From is moved to the first statement date before To is moved, so the range is valid
            // after both changes.
            OnMain(() => Find<DatePicker>("FromDate_AutoId").Date = statements[0].StatementDate);
            OnMain(() => Find<DatePicker>("ToDate_AutoId").Date = statements[1].StatementDate);
            Tap("ApplyDateFilter_AutoId");
            // The range keeps three rows, newest first: the second bill, a payment and the first
            // bill.
            Assert.Equal(new[] { "Bill due " + Day(statements[1].DueDate, "M/d/yy"), "Payment posted", "Bill due " + Day(statements[0].DueDate, "M/d/yy") }, Shown());
            Assert.False(history.IsDateFilterVisible);
            Tap("DateFilter_AutoId");
            // Clearing the date filter restores all 6 rows.
            Tap("ClearDateFilter_AutoId");
            Assert.Equal(6, Shown().Length);
        }

        /// <summary>Waits for the PDF page to show a file and gives the file's text.</summary>
        private static async Task<string> PdfShownAsync()
        {
            await WaitFor<PDFView>();
            var pdf = ViewModel<PDFViewModel>();
            // The wait ends once the view model has a file path.
            await Until(() => pdf.PdfFilePahth != null, "the PDF shown");
            // The path must be the one the helper builds from the bill type and statement token.
            Assert.Equal(DesktopHost.Run(() => App.Locator.Helper.GetPDFFullPath(App.Locator.Helper.GenerateStatementTokenDirectoryName(pdf.BillInfoMapperInstance.BillType, pdf.BillInfoMapperInstance.BillInfo.StatementToken))), pdf.PdfFilePahth);
            // The file is read as text so the test can search for the statement's details.
            var text = System.IO.File.ReadAllText(pdf.PdfFilePahth);
            // Every PDF file starts with the %PDF- header.
            Assert.StartsWith("%PDF-", text);
            return text;
        }

        [Fact]
        public async Task TheLatestBillABillFromHistoryAndAnInsertDownloadAndShowAsPdfs()
        {
            await SignInToHomeAsync("pat.rivera", "200000000001");
            var statements = Store.Account("200000000001").Statements;
            Tap("MyBill_AutoId");
            await WaitFor<DetailedBillPage>();
            await Until(() => Shows("TotalDueAmountAID") == "$166.27", "the bill");

            Tap("ViewFullPDFLinkAID");
            // statements[23] is the 24th and latest statement, the one the Bill tab shows.
            Assert.Contains("Statement " + statements[23].DocumentId, await PdfShownAsync());

            OnMain(() => App.Locator.Navigation.GoBackAsync());
            await WaitFor<DetailedBillPage>();
            Tap("AccountHistoryLinkAID");
            await WaitFor<BillingAndPaymentPage>();
            var history = ViewModel<BillingAndPaymentViewModel>();
            // Returning to history reloads it, so the test waits for all 47 rows again.
            await Until(() => history.DisplayedAccountHistory?.Count == 47 && !history.IsContractAccountChangedInProgress, "the account's history");
            var bill = history.DisplayedAccountHistory.First(r => r.Id == statements[10].DocumentId);
            OnMain(() => Find<ListView>("AccountHistoryList_AutoId").SelectedItem = bill);
            // The history detail's bill link downloads the selected statement.
            Tap("HistoryBill_AutoId");
            var text = await PdfShownAsync();
            Assert.Contains("Statement " + statements[10].DocumentId, text);
            Assert.Contains("Due date: " + statements[10].DueDate.ToString("MM/dd/yyyy"), text);

            OnMain(() => App.Locator.Navigation.GoBackAsync());
            await WaitFor<BillingAndPaymentPage>();
            // Going back from the PDF reloads the history again before the next selection.
            await Until(() => history.DisplayedAccountHistory?.Count == 47 && !history.IsContractAccountChangedInProgress, "the account's history again");
            OnMain(() => Find<ListView>("AccountHistoryList_AutoId").SelectedItem = history.DisplayedAccountHistory.First(r => r.Id == statements[10].DocumentId));
            Tap("BillInsert_AutoId");
            // The bill insert is identified by the year and month of the statement date.
            Assert.Contains("Bill insert " + statements[10].StatementDate.ToString("yyyy-MM"), await PdfShownAsync());
        }

        [Fact]
        public async Task ABillThatIsNoLongerThereShowsPdfNotFoundAndGoesBack()
        {
            await SignInToHomeAsync("pat.rivera", "200000000001");
            var history = await OpenHistoryAsync(47);
            // The statements are cleared after the history has loaded, so the selected bill row
            // still points to a statement that no longer exists.
            Store.Account("200000000001").Statements.Clear();

            Tap("ViewMyBill_AutoId");

            await Until(() => Alerts.Any(), "the alert");
            // Exactly one alert appears, with the app's alert title and the PDF-not-found text.
            Assert.Equal("Alert: " + Constants.AlertTitle + ": " + Text("PDFNotFound"), Alerts.Single());
            await WaitFor<BillingAndPaymentPage>();
            // Going back reloads the history, which now holds only the 23 payments.
            await Until(() => history.DisplayedAccountHistory?.Count == 23, "the history without the bills");
        }
    }
}
