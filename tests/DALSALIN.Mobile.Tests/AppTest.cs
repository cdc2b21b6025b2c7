using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Backend;
using DALSALIN.Mobile.Host;
using Microsoft.AspNetCore.Builder;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>
    /// A test as a user runs a job: the backend started in-process with its seeded data, a new phone, the app
    /// started by the host; then a finger on the page shown (type into an Entry, tap a button) and the lines the host prints.
    /// </summary>
    [Collection("App")]
    public abstract class AppTest : IAsyncLifetime
    {
        public const string Password = "Sunshine#2026";

        /// <summary>The backend stand-in of this test, started in-process.</summary>
        protected WebApplication Backend { get; private set; }
        private readonly List<string> shown = new List<string>();

        /// <summary>The app's requests at the backend still being answered, and when the last one came or ended.</summary>
        private static int requests;
        private static DateTime lastRequest;

        public virtual async Task InitializeAsync()
        {
            Backend = Server.Create(new string[0]);
            Backend.Use(async (context, next) =>
            {
                Interlocked.Increment(ref requests);
                lastRequest = DateTime.UtcNow;
                try { await next(); }
                finally { lastRequest = DateTime.UtcNow; Interlocked.Decrement(ref requests); }
            });
            await Backend.StartAsync();
            NewPhone();
            DesktopHost.Output += Record;
        }

        public virtual async Task DisposeAsync()
        {
            // The page shown finishes loading first: its view model would go on writing into the next test's phone.
            for (var i = 0; i < 50 && DesktopHost.Run(() => Current?.BindingContext is ExtendedViewModelBase model && model.IsActivityInProgress); i++)
                await Task.Delay(100);
            // And what it loads beside the page (outage checks, a token refresh, the content) has arrived: it would reach the next test's app.
            await QuietAsync();
            AppFixture.OnMain(AppFixture.DropEarlierSubscriptions);
            DesktopHost.PushToken = null;
            DesktopHost.NotificationsEnabled = true;
            Xamarin.Forms.Maps.Geocoder.Places.Clear();
            DesktopHost.Output -= Record;
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            DesktopHost.AlertAnswer = args => args.Cancel == null;
            await Backend.StopAsync();
            await Backend.DisposeAsync();
            Store.Load();
        }

        private void Record(string line)
        {
            lock (shown) shown.Add(line);
        }

        /// <summary>What the host printed so far: pages shown, alerts, URIs opened.</summary>
        protected List<string> Shown
        {
            get { lock (shown) return shown.ToList(); }
        }

        protected List<string> Alerts => Shown.Where(l => l.StartsWith("Alert: ")).ToList();

        /// <summary>A phone the app never ran on: no settings, secure storage or cache.</summary>
        /// <summary>A text of the app's AppResources.</summary>
        protected static string Text(string key) =>
            new System.Resources.ResourceManager("DALSALIN.Mobile.Resx.AppResources", typeof(App).Assembly).GetString(key);

        protected static void NewPhone()
        {
            var settings = CrossSettings.Current;
            var values = settings.GetType().GetField("values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ((System.Collections.IDictionary)values.GetValue(settings)).Clear();
            SecureStorage.RemoveAll();
            BlobCache.Secure.InvalidateAll();
            BlobCache.LocalMachine.InvalidateAll();
        }

        protected static Task<Page> StartAsync() => AppFixture.StartAsync();

        /// <summary>The page on top of the app's navigation.</summary>
        protected static Page Current => DesktopHost.Run(() => (DesktopHost.App?.MainPage as NavigationPage)?.CurrentPage ?? DesktopHost.App?.MainPage);

        protected static T ViewModel<T>() => (T)DesktopHost.Run(() => Current.BindingContext);

        /// <summary>Waits, letting the main thread run, until the condition holds on it.</summary>
        protected static async Task Until(Func<bool> condition, string what, int seconds = 20)
        {
            for (var i = 0; i < seconds * 10; i++)
            {
                if (DesktopHost.Run(condition)) return;
                await Task.Delay(100);
            }
            throw new TimeoutException($"waited {seconds} s for {what}; shown: {Current?.GetType().Name}");
        }

        /// <summary>Waits, as a user waits for the screen to stop changing, until the app has made no request for a moment.</summary>
        protected static async Task QuietAsync()
        {
            for (var i = 0; i < 100 && (requests > 0 || DateTime.UtcNow - lastRequest < TimeSpan.FromMilliseconds(300)); i++)
                await Task.Delay(100);
        }

        /// <summary>Waits for the Sitecore content the app loads from the backend in the background.</summary>
        protected static Task SitecoreLoadedAsync() => Until(() => App.SitecoreContent?.FAQPageItem?.MobHelpCenterCategory?
            .SelectMany(c => c.MobFAQTopicCategory).SelectMany(t => t.MobFAQuestion).Any(q => q.Link != null) == true, "the Sitecore content");

        protected static async Task<T> WaitFor<T>(int seconds = 20) where T : Page
        {
            T page = null;
            await Until(() => (page = Current as T) != null, typeof(T).Name, seconds);
            return page;
        }

        protected static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>The view on the current page with this AutomationId or x:Name.</summary>
        protected static T Find<T>(string id) where T : Element => DesktopHost.Run(() =>
            Descendants(Current).OfType<T>().FirstOrDefault(v => v.AutomationId == id || v.StyleId == id)
            ?? throw new InvalidOperationException($"{Current.GetType().Name} has no {typeof(T).Name} {id}"));

        protected static void OnMain(Action action) => AppFixture.OnMain(action);

        protected static void Type(string entry, string text) => OnMain(() => Find<Entry>(entry).Text = text);

        /// <summary>Taps a button, or a view with a tap gesture, found by AutomationId or x:Name.</summary>
        protected static void Tap(string view) => OnMain(() =>
        {
            var found = Find<View>(view);
            if (found is Button button) button.SendClicked();
            else foreach (var tap in found.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(found);
        });

        protected static void Toggle(string view, bool on) => OnMain(() => Find<Switch>(view).IsToggled = on);

        /// <summary>Starts the app, opens Sign In from Landing, fills it in and taps Sign In.</summary>
        protected async Task SubmitSignInAsync(string username, string password = Password, bool rememberMe = false)
        {
            await StartAsync();
            Tap("LandingSignIn_AutoId");
            await WaitFor<Views.SignInPage>();
            Type("eUserName", username);
            Type("ePassword", password);
            Toggle("RememberMe_AutoId", rememberMe);
            Tap("SignIn_AutoId");
        }

        /// <summary>Starts the app on a new phone, signs in from Landing and waits for HomePage.</summary>
        protected async Task SignInAsync(string username, string password = Password, bool rememberMe = false)
        {
            await SubmitSignInAsync(username, password, rememberMe);
            await WaitFor<Views.HomePage>();
        }

        /// <summary>
        /// Waits on HomePage until Home has its account and balance: it then announces the account ("SelectedAccountChanged"),
        /// which other pages' view models take up, so a page opened or a test ended before that sees it change;
        /// and until the outage checks it runs beside that have ended.
        /// </summary>
        protected static async Task HomeSettledAsync()
        {
            await Until(() => Current is Views.HomePage
                && !string.IsNullOrEmpty(ViewModel<ViewModels.HomeViewModel>().AccountNumber) && !ViewModel<ViewModels.HomeViewModel>().IsContractAccountChangedInProgress
                && !ViewModel<ViewModels.HomeViewModel>().IsActivityInProgress, "Home's account");
            await QuietAsync();
        }
    }
}
