/*
 * Drives the app through paying signed in, AutoPay and paying as a guest, then checks three
 * things: the token the backend store keeps, the address the payment web view opens, and the page
 * served at that address. PaymentTests gets its app helpers from AppTest (SignInAsync, Tap,
 * WaitFor, Until, Store). It reads views on the UI thread through DesktopHost.Run. Its private
 * helpers read the web view's address, fetch that page over HTTP and pull the Close link out of
 * the markup to fake a tap on it. PaymentRuleTests builds view models directly and records
 * navigation in a small fake service, so no page is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Paying signed in, AutoPay and paying as a guest: the token calls and the Paymentus page, against the backend stand-in.</summary>
    public class PaymentTests : AppTest
    {
        /// <summary>
        /// Runs on the UI thread and returns the label's current text; Loaded compares it with the
        /// account number the page should show.
        /// </summary>
        private static string Shows(string id) => DesktopHost.Run(() => Find<Label>(id).Text);

        /// <summary>The address the Paymentus web view was opened on.</summary>
        private static string Opened() => DesktopHost.Run(() => ((UrlWebViewSource)Find<WebView>("webView").Source).Url);

        /// <summary>Loads the page the web view shows, as the web view does.</summary>
        private static async Task<string> Load(string url)
        {
            // The client is disposed when the method returns; the returned string is the raw HTML
            // that the tests search with Assert.Contains and that Close reads with its regex.
            using var http = new HttpClient();
            return await http.GetStringAsync(url);
        }

        /// <summary>A finger on the Paymentus page's Close link: the web view starts to go to its address.</summary>
        private static void Close(string page) => OnMain(() =>
        {
            // Takes the href of the first anchor with id="close"; if the page has no such anchor,
            // Groups[1].Value is an empty string and navigation is raised with an empty address.
            // SendNavigating raises the web view's Navigating event as a tap would, without the
            // view loading anything.
            var close = Regex.Match(page, "id=\"close\" href=\"([^\"]+)\"").Groups[1].Value;
            ((IWebViewController)Find<WebView>("webView")).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = close }, close));
        });

        /// <summary>Waits until the page shown has loaded this account and is idle, so that its Make Payment button acts.</summary>
        private static Task Loaded(string account) => Until(() => Shows("Number_AutoId") == account && !ViewModel<ExtendedViewModelBase>().IsActivityInProgress
            && !(ViewModel<object>() is BillingAndPaymentViewModel history && history.IsContractAccountChangedInProgress)
            && Find<Button>("MakePaymentButton_AutoId").IsEnabled, "the page's account");

        /// <summary>
        /// Each row names the screen whose Make Payment button is tapped; every row must end with
        /// the same single token, the same page content and a return to Home.
        /// </summary>
        [Theory]
        [InlineData("Home")]
        [InlineData("MyAccount")]
        [InlineData("Bill")]
        [InlineData("History")]
        public async Task MakePaymentOpensPaymentusForTheAccountAndClosingItGoesHome(string from)
        {
            // Every branch below expects account 200000000001 to be shown, and the token checked
            // later must list only that account.
            await SignInAsync("pat.rivera");
            await HomeSettledAsync();
            switch (from)
            {
                // Home's own button needs no extra wait, since HomeSettledAsync has already let
                // Home finish.
                case "Home":
                    Tap("HomeMakePayment_AutoId");
                    break;
                // The bill page loads its account after it opens, so the button is tapped only
                // once Loaded sees the number shown, no activity and the button enabled.
                case "Bill":
                    Tap("MyBill_AutoId");
                    await WaitFor<DetailedBillPage>();
                    await Loaded("200000000001");
                    Tap("MakePaymentButton_AutoId");
                    break;
                default:
                    Tap("MyAccount_AutoId");
                    await WaitFor<MyAccountPage>();
                    // History is reached through My Account, so My Account is first waited on as
                    // loaded before it is left.
                    if (from == "History")
                    {
                        await Loaded("200000000001");
                        // From sign-in the history's view model follows Home's account in the background; opened before that ends, the page shows no account.
                        await Until(() => !App.Locator.BillingAndPaymentViewModel.IsContractAccountChangedInProgress, "the history's background load");
                        Tap("AccountHistory_AutoId");
                        await WaitFor<BillingAndPaymentPage>();
                    }
                    await Loaded("200000000001");
                    Tap("MakePaymentButton_AutoId");
                    break;
            }

            // Exactly one token must exist. Its key is the authToken in the opened address, and
            // its account list holds only the account the payment was started from.
            var web = await WaitFor<PaymentusRedirectWebView>();
            // The title comes from the text resource for signed-in payment; the guest test checks
            // the unauthenticated one.
            Assert.Equal(Text("PaymentusPageAuthenticatedTitle"), DesktopHost.Run(() => web.Title));
            var token = Assert.Single(Store.PaymentTokens);
            Assert.Equal("https://localhost:5443/paymentus/sso/makepayment?authToken=" + token.Key, Opened());
            Assert.Equal(new[] { "200000000001" }, token.Value.Accounts);
            // The page is fetched at the very address the web view was given, so its content ties
            // the token to the account's address and amount due.
            var page = await Load(Opened());
            Assert.Contains("Account 200000000001, 1420 Lakeview Dr: amount due $166.27", page);
            Assert.Contains("No payment is made on this page.", page);

            // From every starting screen, closing returns to Home, and the account's stored
            // payment list is then checked.
            Close(page);
            await WaitFor<HomePage>();
            Assert.Equal(23, Store.Account("200000000001").Payments.Count);
        }

        /// <summary>
        /// One row is an account with AutoPay off, showing the set-up button; the other has AutoPay
        /// on, showing the scheduled payments button. action is the path segment expected in the
        /// address, and autoPay the state the page prints.
        /// </summary>
        [Theory]
        [InlineData("200000000011", "HomeSetupAutoPay_AutoId", "setupautopay", "off")]
        [InlineData("200000000013", "HomeScheduledAutoPay_AutoId", "scheduledautopay", "on")]
        public async Task AutoPayOpensPaymentusOnSetUpOrOnTheScheduledPayments(string account, string button, string action, string autoPay)
        {
            // This customer has three accounts, all of which the token must list.
            await SignInAsync("sam.okafor");
            await HomeSettledAsync();
            // Picked again while Home, idle, still shows another account: a late load of Home's own can put its first account back.
            await Until(() =>
            {
                var home = ViewModel<HomeViewModel>();
                if (home.IsContractAccountChangedInProgress || home.IsActivityInProgress) return false;
                if (home.AccountNumber == account) return Find<Button>(button).IsVisible;
                var accounts = Find<Picker>("HomeAccountsPicker_AutoId");
                // FindIndex gives -1 when the account is not among the picker's items, which
                // leaves the picker with no selection rather than another account.
                accounts.SelectedIndex = accounts.ItemsSource.Cast<Models.AccountInfo>().ToList().FindIndex(a => a.AccountNumber == account);
                return false;
            }, "the account's AutoPay button");

            Tap(button);

            await WaitFor<PaymentusRedirectWebView>();
            // Unlike Make Payment, the AutoPay token carries all of the customer's accounts plus
            // the one that was selected on Home.
            var token = Assert.Single(Store.PaymentTokens);
            Assert.Equal($"https://localhost:5443/paymentus/sso/{action}?authToken={token.Key}", Opened());
            Assert.Equal(new[] { "200000000011", "200000000012", "200000000013" }, token.Value.Accounts);
            Assert.Equal(account, token.Value.SelectedAccount);
            // The page states the selected account and its AutoPay state, so the off row must land
            // on set-up and the on row on the scheduled payments.
            Assert.Contains($"AutoPay on account {account}: {autoPay}", await Load(Opened()));
        }

        [Fact]
        public async Task AGuestPaysWithAccountNumberAndZipAndClosingGoesBackToTheGuestPage()
        {
            // Starts at the landing page without signing in.
            await StartAsync();
            // AppSession still holds the session id an earlier test's start got: wait for the page's own.
            var earlier = AppSession.SessionIDForUnauthenticated;
            Tap("LandingGuestPayment_AutoId");
            await WaitFor<MakePaymentUnauthenticatedPage>();
            await Until(() => !string.IsNullOrEmpty(AppSession.SessionIDForUnauthenticated) && AppSession.SessionIDForUnauthenticated != earlier, "the guest session");
            Type("accountNumberEntry", "200000000012");
            Type("zipCodeEntry", "98052");
            // The form enables the button once the typed account number has 12 digits and the ZIP
            // code 5; the rule test below checks each refusal.
            Assert.True(DesktopHost.Run(() => Find<Button>("UnauthenticatedMakePaymentScreen_MakePaymentButton_AutoId").IsEnabled));

            Tap("UnauthenticatedMakePaymentScreen_MakePaymentButton_AutoId");

            var web = await WaitFor<PaymentusRedirectWebView>();
            Assert.Equal(Text("PaymentusPageUnauthenticatedTitle"), DesktopHost.Run(() => web.Title));
            var token = Assert.Single(Store.PaymentTokens);
            // The guest token goes in an itok parameter on the guest path, not in authToken on the
            // sso path.
            Assert.Equal("https://localhost:5443/paymentus/guest?itok=" + token.Key, Opened());
            var page = await Load(Opened());
            Assert.Contains("Account 200000000012, 2301 Pine St: amount due $201.27", page);

            // Closing the guest flow returns to the guest form, not Home. The last entry of Shown
            // must name that page, so it must have been shown again and not just left on top.
            Close(page);
            await Until(() => Current is MakePaymentUnauthenticatedPage && Shown.Last().StartsWith("Page: MakePaymentUnauthenticatedPage"), "the guest payment page again");
        }

        /// <summary>
        /// With a wrong ZIP code the backend refuses and its mismatch text is expected. With the
        /// backend stopped and a right ZIP code, the null message falls back to the app's
        /// UnableToGetSessionId text.
        /// </summary>
        [Theory]
        [InlineData("98033", false, "The account number and ZIP code you entered do not match our records.")]
        [InlineData("98052", true, null)]
        public async Task AGuestPaymentRefusedShowsWhy(string zip, bool serversDown, string message)
        {
            await StartAsync();
            // The backend is stopped before the guest page asks for its session, so that call
            // fails.
            if (serversDown)
                await Backend.StopAsync();
            var earlier = AppSession.SessionIDForUnauthenticated;
            Tap("LandingGuestPayment_AutoId");
            await WaitFor<MakePaymentUnauthenticatedPage>();
            // Once the backend is stopped the id cannot change. The second clause ends the wait at
            // once when the backend is stopped and no id was held before.
            await Until(() => AppSession.SessionIDForUnauthenticated != earlier || serversDown && earlier == null, "the guest session call");
            Type("accountNumberEntry", "200000000012");
            Type("zipCodeEntry", zip);

            Tap("UnauthenticatedMakePaymentScreen_MakePaymentButton_AutoId");

            message ??= Text("UnableToGetSessionId");
            // Alerts are matched on their ending ": " + message, so whatever comes before the
            // colon is not checked.
            await Until(() => Alerts.Any(a => a.EndsWith(": " + message)), message);
            Assert.IsType<MakePaymentUnauthenticatedPage>(Current);
            // A refused payment must leave no token in the store.
            Assert.Empty(Store.PaymentTokens);
        }
    }

    /// <summary>The guest payment form's rules and the Paymentus web view's decisions on the addresses it goes to.</summary>
    [Collection("App")]
    public class PaymentRuleTests
    {
        /// <summary>
        /// The first row is a valid pair; each later row breaks one field. The last two columns
        /// name the Constants field whose text must be that field's first error, with null meaning
        /// no error.
        /// </summary>
        [Theory]
        [InlineData("200000000012", "98052", null, null)]
        [InlineData("", "98052", nameof(Constants.AccountNumberRequiredMessage), null)]
        [InlineData("20000000001", "98052", nameof(Constants.AccountNumberValidationErrorMessage), null)]
        [InlineData("20000000001a", "98052", nameof(Constants.AccountNumberValidationErrorMessage), null)]
        [InlineData("200000000012", "", null, nameof(Constants.ZipCodeRequiredMessage))]
        [InlineData("200000000012", "9805", null, nameof(Constants.ZipCodeLengthErrorMessage))]
        [InlineData("200000000012", "98a52", null, nameof(Constants.ZipCodeInvalidMessage))]
        public void TheGuestFormTakesA12DigitAccountNumberAndA5DigitZip(string account, string zip, string accountError, string zipError)
        {
            // GetInstanceWithoutCaching builds a new view model instead of the container's shared
            // one, so state left by other tests is not seen here.
            var form = SimpleIoc.Default.GetInstanceWithoutCaching<MakePaymentUnauthenticatedViewModel>();
            form.ResetPage();
            form.AccountNumber.Value = account;
            form.ValidateAccountNumberCommand.Execute(null);
            form.ZipCode.Value = zip;
            form.ValidateZipCodeCommand.Execute(null);

            // Reads the message by its Constants field name through reflection; the field is
            // static, so GetValue takes null, and a name with no field would throw.
            string Message(string name) => name == null ? null : (string)typeof(Constants).GetField(name).GetValue(null);
            Assert.Equal(Message(accountError), form.AccountNumber.Errors.FirstOrDefault());
            Assert.Equal(Message(zipError), form.ZipCode.Errors.FirstOrDefault());
            // The submit button is enabled only when neither field has an error.
            Assert.Equal(accountError == null && zipError == null, form.CanEnableSubmitButton);
        }

        /// <summary>
        /// Each row gives an address, whether it counts as a signed-in payment page, whether the
        /// view stops and redirects on it, and the page key opened then. The signed-in and guest
        /// pages are let through. The other addresses stop the view: some open Home, some the guest
        /// form and some nothing.
        /// </summary>
        [Theory]
        [InlineData("https://localhost:5443/paymentus/sso/makepayment?authToken=T", true, false, null)]
        [InlineData("https://localhost:5443/paymentus/sso/setupautopay?authToken=T", true, false, null)]
        [InlineData("https://localhost:5443/paymentus/guest?itok=T", false, false, null)]
        [InlineData("https://localhost:5443/paymentus/close/4DCCBB81E632489CE052D7445D63A08F", false, true, "HomePage")]
        [InlineData("https://localhost:5443/F8F48876E79B42CDEEC258A21B87584E", false, true, "HomePage")]
        [InlineData("https://localhost:5443/paymentus/close/5C41A7CC7E314493B625E2C4BD853346", false, true, "MakePaymentUnauthenticatedPage")]
        [InlineData("https://localhost:5443/EB1BB29799344D58C06A2080C8A325F8", false, true, "MakePaymentUnauthenticatedPage")]
        [InlineData("https://localhost:5443/E26E93B1A5974640F968C6A8B3E6A4A6", false, true, null)]
        [InlineData("https://localhost:5443/C2AA38A9EC744AC8B2EC731B0FCF8F67", false, true, null)]
        public void ThePaymentusViewKnowsSignedInPagesAndClosesOnItsRedirects(string url, bool signedIn, bool stops, string goesTo)
        {
            // Records the page keys the view model asks to open, so no real navigation happens.
            var navigation = new Navigation();
            var view = new PaymentusRedirectViewModel(navigation, null);

            Assert.Equal(signedIn, view.IsAuthenticatedUserPayment(url));
            Assert.Equal(stops, view.ShouldRedirect(url));
            // ManageNavigation is called only for addresses the view stops on. SingleOrDefault
            // then needs at most one opened page, and gives null when none was opened.
            if (stops) view.ManageNavigation(url);
            Assert.Equal(goesTo, navigation.Opened.SingleOrDefault());
        }

        /// <summary>Notes the pages the view model opens.</summary>
        private class Navigation : IDalsalinNavigationService
        {
            /// <summary>
            /// Every key passed to NavigateToAsync is appended here. The other members return fixed
            /// values: null, 0 or a completed task.
            /// </summary>
            public List<string> Opened { get; } = new List<string>();
            public string CurrentPageKey => null;
            public NavigationPage NavigationPage => null;
            public Task GoBackAsync() => Task.CompletedTask;
            public Task NavigateToAsync(string pageKey) => NavigateToAsync(pageKey, null);
            public Task NavigateToAsync(string pageKey, object parameter)
            {
                Opened.Add(pageKey);
                return Task.CompletedTask;
            }
            public int GetPageNumberForKey(string pageKey) => 0;
        }
    }
}
