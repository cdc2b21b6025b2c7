/*
 * Drives the app's sign-in flows through its UI, tapping and typing by automation id. Each test
 * then checks the session's accounts, the locator's credentials and settings, the token in secure
 * storage and the backend store. Every test starts from a fresh app start or a helper sign-in.
 * Navigation and backend calls finish asynchronously, so pages, alerts and state changes are
 * awaited before anything is asserted. Expiry and refresh are exercised by shortening the store's
 * token lifetime to seconds, or by firing the app's timer activities directly on the main thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Essentials;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Sign in, remember me, sign out, email verification and session expiry, against the backend stand-in.</summary>
    public class SignInTests : AppTest
    {
        /// <summary>
        /// Blocks on the secure-storage task to read the token synchronously; the tests take a null
        /// result as signed out, which is how the refused, five-account, failed-refresh, sign-out
        /// and verification cases check that no session is left behind.
        /// </summary>
        private static string AuthToken => SecureStorage.GetAsync("AuthToken").Result;

        [Fact]
        public async Task SigningInFromLandingShowsHomeWithTheCustomersAccounts()
        {
            await SignInAsync("Sam.Okafor");

            // Assert.Equal compares the two sequences element by element, so the session must list
            // the accounts in exactly this order, not merely contain them.
            Assert.Equal(new[] { "200000000011", "200000000012", "200000000013" }, AppSession.Accounts.Select(a => a.AccountNumber));
            Assert.Equal("1000000002", App.Locator.CredentialsService.BPID);
        }

        [Fact]
        public async Task EmptyFieldsShowTheirMessagesAndAWrongPasswordIsRefused()
        {
            await StartAsync();
            Tap("LandingSignIn_AutoId");
            var page = await WaitFor<SignInPage>();
            Tap("SignIn_AutoId");
            var model = ViewModel<SignInViewModel>();
            // The view model is read after the first tap; with both fields empty, only the user
            // name error is checked at this step.
            Assert.Contains(Constants.UserNameRequiredMessage, model.UserName.Errors);

            Type("eUserName", "pat.rivera");
            Tap("SignIn_AutoId");
            Assert.Contains(Constants.PasswordRequiredMessage, model.Password.Errors);

            Type("ePassword", "not-the-password");
            Tap("SignIn_AutoId");
            // The password check needs the backend, so its refusal arrives as an alert some time
            // after the tap. Assert.Same on the page instance then proves no navigation happened.
            await Until(() => Alerts.Any(), "an alert");
            Assert.Contains("does not match our records", Alerts.Single());
            Assert.Same(page, Current);
            Assert.Null(AuthToken);
        }

        [Fact]
        public async Task ACustomerWithMoreThanFiveAccountsIsToldToUseTheWebsiteAndSignedOut()
        {
            await SubmitSignInAsync("lee.properties");

            await Until(() => Alerts.Any(), "the five-account alert");
            Assert.Contains(Constants.MoreThanFiveContractAccountsMessage, Alerts.Single());
            await WaitFor<LandingPage>();
            Assert.Null(AuthToken);
        }

        [Fact]
        public async Task WithRememberMeANewStartLandsOnHomeAndRefreshesAnExpiredToken()
        {
            // A two-second lifetime followed by a 2.5-second wait ensures the remembered token has
            // expired before the app starts again.
            Store.TokenLifetime = TimeSpan.FromSeconds(2);
            await SignInAsync("pat.rivera", rememberMe: true);
            var first = AuthToken;
            await Task.Delay(2500);

            await StartAsync();

            await WaitFor<HomePage>();
            // Reaching home is not enough: the start must also swap the expired token, seen as a
            // value different from the one saved right after sign-in.
            await Until(() => AuthToken != first, "the refreshed token");
            Assert.True(App.Locator.Settings.IsOptedForRememberMe);
            // Waiting for home to settle lets late backend calls finish, so an alert they raise
            // would still fail the empty check.
            await HomeSettledAsync();
            Assert.Empty(Alerts);
        }

        [Fact]
        public async Task WithRememberMeAFailedRefreshSignsOutToLanding()
        {
            Store.TokenLifetime = TimeSpan.FromSeconds(2);
            await SignInAsync("pat.rivera", rememberMe: true);
            // Emptying the store's sessions makes the refresh on the next start fail. The app must
            // then drop both the token and the remember-me choice, and land on the landing page.
            Store.Sessions.Clear();
            await Task.Delay(2500);

            await StartAsync();

            await WaitFor<LandingPage>();
            Assert.Null(AuthToken);
            Assert.False(App.Locator.Settings.IsOptedForRememberMe);
            // The one-second pause gives a delayed alert time to appear before asserting that none
            // did.
            await Task.Delay(1000);
            Assert.Empty(Alerts);
        }

        [Fact]
        public async Task SigningOutFromMyAccountClearsTheSessionAndShowsLanding()
        {
            await SignInAsync("pat.rivera", rememberMe: true);
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();

            OnMain(() => ViewModel<MyAccountViewModel>().SignoutCommand.Execute(null));

            await WaitFor<LandingPage>();
            Assert.Null(AuthToken);
            Assert.False(App.Locator.Settings.IsOptedForRememberMe);
            // Signing out also clears the remembered user name, not just the token and the
            // remember-me flag.
            Assert.Empty(App.Locator.Settings.UserName);
        }

        [Fact]
        public async Task ACustomerWhoMustVerifyTheirEmailSendsTheLinkAndIsSignedOut()
        {
            await SubmitSignInAsync("val.nguyen");
            await WaitFor<EmailVerification>();
            // The email entry is filled from the profile asynchronously, so typing before it
            // arrives could be overwritten.
            await Until(() => Find<Xamarin.Forms.Entry>("emailAccount").Text == "val.nguyen@mail.test", "the profile's email");

            Type("emailAccount", "val@new.test");
            Type("VerifyConfirmEmail", "val@other.test");
            Tap("btnSubmit");
            await Until(() => Alerts.Any(), "the mismatch alert");
            Assert.Contains(Text("EmailVerificationConfirmEmailError"), Alerts.Single());

            Type("VerifyConfirmEmail", "val@new.test");
            Tap("btnSubmit");

            await WaitFor<EmailVerificationGreeting>();
            // The store records where the link went: it must be the corrected address that was
            // typed, not the profile's, and no token may remain afterwards.
            Assert.Equal("val@new.test", Store.CustomerByUsername("val.nguyen").VerificationSentTo);
            Assert.Null(AuthToken);
        }

        [Fact]
        public async Task TheSessionTimerRefreshesTheTokenWhenItsLifetimeIsUp()
        {
            Store.TokenLifetime = TimeSpan.FromMinutes(2);
            await SignInAsync("pat.rivera", rememberMe: true);
            var first = AuthToken;
            // The timer's interval must first come down to two, matching the two-minute token,
            // before firing it stands for the token's lifetime.
            await Until(() => App.Locator.SessionTimerActivity.DesiredTimerInterval <= 2, "the session timer set to the token's lifetime");

            // Two minutes pass on the app's one-minute timer.
            OnMain(() => { TimerManager.TimerManagerInstance.InvokeTimerActivities(); TimerManager.TimerManagerInstance.InvokeTimerActivities(); });

            // The refresh shows up as a new token value in secure storage.
            await Until(() => AuthToken != first, "the refreshed token");
        }
    }
}
