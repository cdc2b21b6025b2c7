// Stand-in for Android's MainActivity (DALSALIN.Mobile.Droid): Forms.Init's and MainActivity's set-up on the desktop, then the app.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Dependency;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DependencyService = Xamarin.Forms.DependencyService;

namespace DALSALIN.Mobile.Host
{
    /// <summary>
    /// Does on the desktop what Forms.Init and MainActivity do on Android, then starts the app.
    /// Prints each page shown, each alert and action sheet; tests and try-out scripts call it too.
    /// </summary>
    public static class DesktopHost
    {
        public static MainLoop Loop { get; private set; }

        public static App App { get; private set; }

        /// <summary>Answers an alert (accept = true); by default the cancel button.</summary>
        public static Func<AlertArguments, bool> AlertAnswer = args => args.Cancel == null;

        /// <summary>Picks a button of an action sheet; by default cancel.</summary>
        public static Func<ActionSheetArguments, string> ActionSheetAnswer = args => args.Cancel;

        public static event Action<string> Output = Console.WriteLine;

        /// <summary>The phone's OS setting for this app's notifications, as IDeviceNotifications reports it; on unless turned off.</summary>
        public static bool NotificationsEnabled = true;

        /// <summary>The device token Firebase Messaging hands the app (MyFirebaseMessagingService.OnNewToken) at each start; none unless set.</summary>
        public static string PushToken;

        public static void Init()
        {
            if (!SimpleIoc.Default.IsRegistered<INetworkStateManager>())
            {
                SimpleIoc.Default.Register<INetworkStateManager, NetworkStateManager>();
                SimpleIoc.Default.Register<IPlatformService, PlatformService>();
            }
            if (Loop != null) return;
            Loop = new MainLoop();
            Device.PlatformServices = new HostPlatformServices(Loop);
            Device.Info = new HostDeviceInfo();
            App.ScreenWidth = 411;
            App.ScreenHeight = 731;

            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            DependencyService.Register<IDeserializer, HostDeserializer>();
            DependencyService.Register<INetworkStateManager, NetworkStateManager>();
            DependencyService.Register<IDevicePlatform, DevicePlatform>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<IFileHelper, FileHelper>();
            DependencyService.Register<IDeviceNotifications, DeviceNotifications>();
            DependencyService.Register<ICloseApplication, CloseApplication>();
            DependencyService.Register<IPlatformService, PlatformService>();
            DependencyService.Register<ICookieHelper, CookieHelper>();

            MessagingCenter.Subscribe<Page, AlertArguments>(Loop, Page.AlertSignalName, (page, args) =>
            {
                Output?.Invoke($"Alert: {args.Title}: {args.Message}");
                args.SetResult(AlertAnswer(args));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Loop, Page.ActionSheetSignalName, (page, args) =>
            {
                Output?.Invoke($"ActionSheet: {args.Title}: {string.Join(" | ", args.Buttons)}");
                args.SetResult(ActionSheetAnswer(args));
            });
        }

        /// <summary>Sets the platform up, creates the app on the main thread and sends it the start.</summary>
        public static App Start()
        {
            Init();
            return Run(() =>
            {
                App = new App();
                App.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage)) Disappear(App.MainPage);
                };
                App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(Application.MainPage)) return;
                    Appear(App.MainPage);
                    if (App.MainPage is NavigationPage navigation)
                    {
                        navigation.Pushed += (o, a) => Cover(navigation.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), a.Page);
                        navigation.Popped += (o, a) => Cover(a.Page, navigation.CurrentPage);
                        navigation.PoppedToRoot += (o, a) => Cover(((PoppedToRootEventArgs)a).PoppedPages.LastOrDefault(), navigation.CurrentPage);
                    }
                };
                App.ModalPushed += (s, e) => Cover(App.MainPage, e.Modal);
                App.ModalPopped += (s, e) => Cover(e.Modal, App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage);
                Appear(App.MainPage);
                App.SendStart();
                App.Locator.AppManager.SetDeviceTokenForPush(PushToken);
                return App;
            });
        }

        /// <summary>Runs work on the main thread and waits for it (at once when called there).</summary>
        public static T Run<T>(Func<T> work) => Loop.IsMainThread ? work() : Loop.InvokeAsync(() => Task.FromResult(work())).GetAwaiter().GetResult();

        /// <summary>Runs async work on the main thread.</summary>
        public static Task<T> RunAsync<T>(Func<Task<T>> work) => Loop.InvokeAsync(work);

        private static readonly PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty(nameof(IsPlatformEnabled), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>What the renderers do when a page is shown over another: Disappearing to the one covered, Appearing to the one shown.</summary>
        private static void Cover(Page covered, Page shown)
        {
            Disappear(covered);
            Appear(shown);
        }

        private static void Disappear(Page page)
        {
            if (page != null) ((IPageController)page).SendDisappearing();
        }

        private static void Appear(Page page)
        {
            if (page == null) return;
            ((IPageController)page).SendAppearing();
            Show(page);
        }

        private static void Show(Page page)
        {
            // What a platform renderer does for a page it shows: alerts and action sheets wait for it.
            IsPlatformEnabled.SetValue(page, true);
            if (page is NavigationPage navigation) page = navigation.CurrentPage;
            if (page != null) IsPlatformEnabled.SetValue(page, true);
            if (page != null) Output?.Invoke($"Page: {page.GetType().Name} \"{page.Title}\"");
        }
    }
}
