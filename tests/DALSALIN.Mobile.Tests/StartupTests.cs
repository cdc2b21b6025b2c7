/*
 * Runs the app's startup end to end through the AppTest base. StartAsync starts the host and
 * returns the page it settles on, and Shown is a log of strings whose page entries begin with
 * "Page: ". Tests set Store or Connectivity before starting, which decides the page startup lands
 * on. Work on pages and view models goes through DesktopHost.Run, RunAsync or OnMain. The
 * Task.Delay inside those calls gives queued navigation time to finish before the current page is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.ApiEnvironment;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>The start as a user sees it: the host starts the app against the backend stand-in.</summary>
    public class StartupTests : AppTest
    {
        [Fact]
        public async Task StartWithTheBackendUpLandsOnLandingPageThroughAppStartupPage()
        {
            var page = await StartAsync();

            Assert.IsType<LandingPage>(page);
            // Only the page entries are kept, in order, so the first and last entries show the
            // path from the startup page to the landing page. Other kinds of log lines would
            // otherwise upset the First and Last checks.
            var pages = Shown.Where(l => l.StartsWith("Page: ")).ToList();
            Assert.StartsWith("Page: AppStartupPage", pages.First());
            Assert.StartsWith("Page: LandingPage", pages.Last());
        }

        [Fact]
        public async Task AMinimumVersionAboveTheAppsShowsUpdatePage()
        {
            // A minimum Android version of 9.0.0 is above the app's own version, so startup's
            // version check sends the app to UpdatePage and not to the landing page.
            Store.AppSupport.MinSupportedVersion.Android = "9.0.0";

            Assert.IsType<UpdatePage>(await StartAsync());
        }

        [Fact]
        public async Task AMinimumVersionAboveTheAppsWithRedirectShowsRedirectPageWithTheMessageAndUrl()
        {
            Store.AppSupport.MinSupportedVersion.Android = "9.0.0";
            // Setting RedirectApp as well turns the same too-old version into RedirectPage instead
            // of UpdatePage.
            Store.AppSupport.RedirectApp = "true";

            var page = await StartAsync();

            Assert.IsType<RedirectPage>(page);
            var model = (RedirectAppViewModel)page.BindingContext;
            // OnAppearingAsync runs on the host before the comparison, because the test expects
            // the model to hold the store's message and URL only after it has appeared.
            await DesktopHost.RunAsync(async () => { await model.OnAppearingAsync(); return 0; });
            Assert.Equal(Store.AppSupport.RedirectMessage, model.RedirectMessage);
            Assert.Equal(Store.AppSupport.RedirectUrl, model.RedirectUrl);
        }

        [Fact]
        public async Task OfflineAtStartShowsNotConnectedPageUntilTheAppResumesOnline()
        {
            // With no network access at start, startup stops at NotConnectedPage.
            Connectivity.NetworkAccess = NetworkAccess.None;

            Assert.IsType<NotConnectedPage>(await StartAsync());

            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var app = DesktopHost.App;
            // Restoring the network is not enough on its own; the sleep-then-resume pair on the
            // main thread is what the test expects to rerun the check and reach LandingPage.
            OnMain(() => { app.SendSleep(); app.SendResume(); });
            await WaitFor<LandingPage>();
        }

        [Fact]
        public async Task TheEnvironmentSwitchChangesTheBasesTheAppCalls()
        {
            var landing = (LandingViewModel)(await StartAsync()).BindingContext;
            // Only Local and Prod are offered, and the default Local environment points the
            // AppSupport endpoint at the local backend.
            Assert.Equal(new[] { "Local", "Prod" }, EnvironmentService.Instance.AvailableEnvironments);
            Assert.StartsWith("https://localhost:5443/", GlobalSetting.Instance.AppSupportEndPoint);

            // The action sheet is answered with its only button, which the test expects to be
            // Prod. Single throws if the sheet offers more than one choice.
            DesktopHost.ActionSheetAnswer = args => args.Buttons.Single();
            try
            {
                // The command runs on the host and gets 200 ms to finish the switch before the
                // settings are read.
                await DesktopHost.RunAsync(async () => { landing.SwitchEnvironmentCommand.Execute(null); await Task.Delay(200); return 0; });
                Assert.Equal(EnvironmentType.Prod, EnvironmentService.Instance.Settings.Type);
                Assert.DoesNotContain("localhost", GlobalSetting.Instance.AppSupportEndPoint);
            }
            finally
            {
                // Both the sheet answer and the environment are process-wide, so the default
                // Cancel answer and Local are put back even when an assertion fails. Later tests
                // expect the local endpoint.
                DesktopHost.ActionSheetAnswer = args => args.Cancel;
                EnvironmentService.Instance.SwitchTo(EnvironmentType.Local);
            }
        }

        [Fact]
        public async Task GoingToTheBackgroundAndBackLeavesTheUserOnThePageTheyWereOn()
        {
            var landing = (LandingViewModel)(await StartAsync()).BindingContext;
            var app = DesktopHost.App;
            // Sign-in gets a second to navigate, so SignInPage is on top of the stack before the
            // app sleeps.
            await DesktopHost.RunAsync(async () => { landing.SignInCommand.Execute(null); await Task.Delay(1000); return 0; });

            DesktopHost.Run(() => { app.SendSleep(); return 0; });
            // Resume gets a second for any startup work it could trigger; the page on top must
            // still be SignInPage, not the landing page.
            await DesktopHost.RunAsync(async () => { app.SendResume(); await Task.Delay(1000); return 0; });

            // CurrentPage is read on the host because the navigation page belongs to its UI
            // thread.
            Assert.IsType<SignInPage>(DesktopHost.Run(() => ((NavigationPage)app.MainPage).CurrentPage));
        }

        [Fact]
        public async Task EveryConfiguredPageKeyOpensItsPage()
        {
            await StartAsync();
            // The FAQ parameter below reads App.SitecoreContent, so the content must be loaded
            // first.
            await SitecoreLoadedAsync();
            var navigation = (NavigationService)SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
            // The key-to-type map is private, so it is read by reflection. If the field is
            // renamed, GetField returns null and the test fails with a NullReferenceException.
            var pages = (Dictionary<string, Type>)typeof(NavigationService)
                .GetField("_pagesByKey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(navigation);

            // What the app hands these pages when it opens them: a help category, a usage point, a payment page.
            var parameters = new Dictionary<string, object>
            {
                ["FAQResultsPage"] = App.SitecoreContent.FAQPageItem.MobHelpCenterCategory.First().Name,
                ["ReportPhoneNumberOutagePage"] = new Models.AccountNumberUsagePointMapper
                {
                    AccountNumber = "200000000001",
                    UsagePointValue = new Models.LegacyUsagePoint { CompleteAddress = "1 Main St, Tacoma WA 98402" },
                },
                ["PaymentuRedirectPage"] = new Services.DTO.Request.PaymentusWebViewRequest { Destination = "https://localhost:5443/pay/makepayment" },
            };
            var notOpened = new List<string>();
            // ToList loops over a copy, so navigation never runs while the live dictionary is
            // being enumerated.
            foreach (var entry in pages.ToList())
            {
                // A page that opens only with a navigation parameter gets one of the type its constructor takes.
                var ctors = entry.Value.GetConstructors();
                // A parameter from the table wins. Otherwise, a page with a constructor whose
                // parameters are all optional gets null. Otherwise, the first constructor's single
                // parameter type is built: string.Empty for string, a default instance for
                // anything else. For example, a page whose only constructor takes a string gets
                // string.Empty, while a two-parameter constructor makes Single throw.
                var parameter = parameters.ContainsKey(entry.Key) ? parameters[entry.Key] : ctors.Any(c => c.GetParameters().All(p => p.IsOptional)) ? null
                    : ctors.Select(c => c.GetParameters().Single().ParameterType)
                        .Select(t => t == typeof(string) ? string.Empty : Activator.CreateInstance(t)).First();
                // The log length before navigating marks where this page's entries begin.
                var before = Shown.Count;
                var current = await DesktopHost.RunAsync(async () =>
                {
                    await navigation.NavigateToAsync(entry.Key, parameter);
                    return navigation.NavigationPage.CurrentPage;
                });
                // Shown, even where its own Appearing then leaves it (a PDF with no statement).
                if (current?.GetType() != entry.Value && !Shown.Skip(before).Any(l => l.StartsWith($"Page: {entry.Value.Name} "))) notOpened.Add(entry.Key);
            }

            // Keys are collected rather than asserted inside the loop, so one run reports every
            // page that failed to open.
            Assert.Empty(notOpened);
        }
    }
}
