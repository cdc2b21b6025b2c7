/*
 * Checks the service layer and the sign-in and account view models against fake request providers,
 * with no server in the loop. Each test builds a fake `IRequestProvider` that returns a canned
 * response or throws an `HttpRequestExceptionEx`, hands it to a real service, and then checks
 * either what the service recorded or returned, or the one alert a view model showed through a
 * fake `IDialogService`. The tests share the "App" fixture collection, so xUnit does not run them
 * in parallel with each other, and one test saves and restores the static `AppSession` state it
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Xunit;
using static DALSALIN.Mobile.Tests.AppFixture;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>The URLs the services build, the micro-to-legacy mapping and the view-model rules over service answers.</summary>
    [Collection("App")]
    public class ServiceRuleTests
    {
        /// <summary>
        /// Expected alert text when the failure carries no `ErrorResponse`, used by both the
        /// sign-in and create-account cases whose server message is null.
        /// </summary>
        private const string SystemIssues = "We’re experiencing system issues. Please try again later.";

        [Fact]
        public async Task ServicesBuildTheirEndpointUrls()
        {
            var requests = Fake<IRequestProvider>.New();
            // Only the built address is checked, so the first argument is passed as null; the fake
            // should record exactly one call, whose value ends with the path and the `bpId` query.
            await new CustomerService(requests.Object).GetPremisesAsync(null, "1000123");
            Assert.EndsWith("/customer/premises/?bpId=1000123", (string)requests.Calls.Single());
        }

        [Theory]
        [InlineData("Active", true)]
        [InlineData("Closed", false)]
        public void MicroAccountMapsToLegacyAccount(string status, bool active)
        {
            var micro = new AccountInfoMicro
            {
                ContractAccountId = 300012345678,
                Status = status,
                ServiceAddress = new AddressInfo { line_1 = "12 Main St", line_2 = "", city = "Springfield", state = "CA", postal_code = "90001" },
            };
            // Wraps the single micro account in a response and maps it; the legacy result must
            // hold exactly one account.
            var account = MicroAPIToLegacyMapper.Map(new AccountMicroResponse { accounts = new List<AccountInfoMicro> { micro } }).Accounts.Single();
            Assert.Equal("300012345678", account.AccountNumber);
            // With `line_2` empty, the expected address has no gap for it; the parts are joined by
            // ", " except the state and postal code, which are separated by a space.
            Assert.Equal("12 Main St, Springfield, CA 90001", account.ServiceAddress);
            // "Active" maps to true and "Closed" to false.
            Assert.Equal(active, account.IsAccountActive);
        }

        [Theory]
        [InlineData(0, 3)]
        [InlineData(2, 2)]
        public async Task PaymentHistoryShowsAmountsUnsignedAndCapsAtMaxCount(int maxCount, int shown)
        {
            // Three payments, two of them negative, so the test can check that the sign is
            // dropped.
            var history = new[] { -50.25, 20, -30 }.Select(a => new PaymentMS { amount = a, paymentMethod = "Card" }).ToList();
            var requests = Fake<IRequestProvider>.New(() => new PaymentHistoryResponse { history = history });
            var payments = await new AccountService(requests.Object).GetPaymentHistoryAsync("300012345678", maxCount, null);
            // A `maxCount` of 0 is expected to show all three amounts (50.25, 20, 30); 2 keeps
            // only the first two (50.25, 20).
            Assert.Equal(new[] { 50.25, 20, 30 }.Take(shown), payments.Select(p => p.Amount));
        }

        [Theory]
        [InlineData(6, MoreFiveAccountsStatus.MoreThanFive)]
        [InlineData(5, MoreFiveAccountsStatus.LessThanOrEqualToFive)]
        public async Task SignInStopsAtMoreThanFiveAccounts(int count, MoreFiveAccountsStatus expected)
        {
            // Builds `count` active accounts with ids 1 to `count`.
            var accounts = Enumerable.Range(1, count).Select(i => new AccountInfoMicro { ContractAccountId = i, Status = "Active" }).ToList();
            var requests = Fake<IRequestProvider>.New(() => new AccountMicroResponse { accounts = accounts });
            var vm = Make<SignInViewModel>(new AccountService(requests.Object));
            // The check writes the shared static `AppSession`, so its accounts and notification
            // are saved here and restored in `finally` for the tests that follow.
            var (saved, notice) = (AppSession.Accounts, AppSession.ServiceNotification);
            try
            {
                // Five is the boundary: 5 accounts give `LessThanOrEqualToFive` and 6 give
                // `MoreThanFive`, and in both cases all accounts are stored in the session.
                Assert.Equal(expected, await vm.CheckForMoreThanFiveContractAccounts());
                Assert.Equal(count, AppSession.Accounts.Count);
            }
            finally
            {
                (AppSession.Accounts, AppSession.ServiceNotification) = (saved, notice);
            }
        }

        [Theory]
        [InlineData(HttpStatusCode.BadRequest, "Password has expired", "Password has expired")]
        [InlineData(HttpStatusCode.Unauthorized, "Locked", "Sorry, the username and/or password you entered does not match our records. Please try again.")]
        [InlineData(HttpStatusCode.InternalServerError, "Service down for maintenance", "Service down for maintenance")]
        [InlineData(HttpStatusCode.InternalServerError, null, SystemIssues)]
        public async Task SignInErrorAlertFollowsTheHttpStatus(HttpStatusCode status, string serverMessage, string shown)
        {
            // A null server message means the exception carries no error body at all, not an empty
            // one.
            var error = serverMessage == null ? null : new ErrorResponse { Code = (int)status, Message = serverMessage };
            var requests = Fake<IRequestProvider>.New(() => throw new HttpRequestExceptionEx(status, error, "{}"));
            var dialogs = Fake<IDialogService>.New();
            // The helper comes from the default `SimpleIoc` container, so the fixture must have
            // registered `IHelper` before this test runs.
            var vm = Make<SignInViewModel>(new AuthenticationService(requests.Object, SimpleIoc.Default.GetInstance<IHelper>()), dialogs.Object);
            vm.UserName.Value = "jane.doe1";
            vm.Password.Value = "Passw0rd!";
            await OnMain(vm.UserSignInAsync);
            // Exactly one alert: 400 and 500 pass the server message through, 401 always shows the
            // fixed mismatch text whatever the server said, and a missing body falls back to
            // `SystemIssues`.
            Assert.Equal(shown, dialogs.Calls.Single());
        }

        [Fact]
        public void ResumingAnApplicationWhileTheProfileFailsToLoadShowsTheErrorAlert()
        {
            // The two pages that can resume an application draft, each built with the same failing
            // customer service and its own dialog fake.
            var resumes = new Action<ICustomerService, IDialogService>[]
            {
                (customers, dialogs) => Make<ManageApplicationsViewModel>(customers, dialogs).ExecuteTapResumeApplication(new ApplicationDraft()),
                (customers, dialogs) =>
                {
                    var vm = Make<ManageApplicationInfoViewModel>(customers, dialogs);
                    vm.Application = new ApplicationDraft();
                    vm.ExecuteTapResumeApplication();
                },
            };
            foreach (var resume in resumes)
            {
                // The drafts handler takes the services of the page that builds it first, as on a new start.
                typeof(ApplicationDraftsHandler).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // Each request fails with 500 and no error body, so loading the profile fails on
                // the first call.
                var requests = Fake<IRequestProvider>.New(() => throw new HttpRequestExceptionEx(HttpStatusCode.InternalServerError, null, "{}"));
                var dialogs = Fake<IDialogService>.New();
                OnMain(() => resume(new CustomerService(requests.Object), dialogs.Object));
                // Each resume path must raise exactly one alert.
                Assert.Single(dialogs.Calls);
            }
        }

        [Theory]
        [InlineData(7501, "any", "exists")]
        [InlineData(409, "any", "taken")]
        [InlineData(500, "Profile service unavailable", "Profile service unavailable")]
        [InlineData(0, null, SystemIssues)]
        public async Task CreateAccountErrorAlertFollowsTheErrorCode(int code, string serverMessage, string shown)
        {
            // The HTTP status is always 400 here, so the alert is chosen by `ErrorResponse.Code`:
            // 7501 gives the account-exists text and 409 the username-taken text whatever the
            // message says, 500 passes its message through, and no body gives `SystemIssues`.
            var error = serverMessage == null ? null : new ErrorResponse { Code = code, Message = serverMessage };
            var requests = Fake<IRequestProvider>.New(() => throw new HttpRequestExceptionEx(HttpStatusCode.BadRequest, error, null));
            var dialogs = Fake<IDialogService>.New();
            var vm = Make<CreateAccountCredentialsViewModel>(new CustomerService(requests.Object), dialogs.Object);
            // The view model reads its `AccountInfo` when sending, so a name, an account number
            // and an empty security list are filled in first.
            vm.AccountInfo = new CreateAccountInfo { NameAsPerBill = "Jane Doe", AccountNumber = "300012345678", SecurityModel = new List<UpdateSecurityModel>() };
            await OnMain(vm.SendAccountDetailsToServer);
            // Turns the "exists" and "taken" markers into the app's constant texts before
            // comparing.
            Assert.Equal(shown == "exists" ? Constants.AccountAlreadyExistsContent : shown == "taken" ? Constants.UserNameAlreadyExistsContent : shown,
                dialogs.Calls.Single());
        }
    }
}
