/*
 * Controls startup and lifecycle for the Xamarin.Forms application. Init builds the IoC locator,
 * then InitAppAsync asks the auth manager whether this app version is supported and decides
 * whether startup goes on. Startup stops when there is no connection or when an update is
 * required. When startup proceeds, a version change is tracked as an upgrade before settings are
 * reset, and the welcome page becomes the root. Page changes here go through
 * NavigateToDefaultPageAsync, and on resume a logged-in user with biometrics enabled is sent to
 * the restart page.
 */
namespace DALSALIN.Mobile {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using AnalyticService;
	using GalaSoft.MvvmLight.Ioc;
	using Interfaces;
	using Microsoft.AppCenter.Analytics;
	using Microsoft.AppCenter.Crashes;
	using Mobile.Common;
	using Mobile.Common.Models;
	using Models.Sitecore;
	using Services;
	using Services.Analytics;
	using Services.Auth;
	using Services.DTO;
	using Views;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using DataCachingService = Mobile.Common.Services.DataCachingService;
	using TelemetryService = AnalyticService.TelemetryService;

	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class App : Application {
		public App () {
			InitializeComponent ();
		}

		/// <summary>
		///     Initializes the app. This method is called from App
		///     Constructor from Init() extension method in
		///     individual platform project.
		/// </summary>
		public async Task Init () {
			// after platform services are done initializing, create Ioc
			Locator.Instance.Init (LocalAppContext);

			// A false result means InitAppAsync already handled no connectivity or a forced
			// update, so upgrade tracking, the settings reset and welcome navigation are skipped.
			if (!await this.InitAppAsync ())
				return;

			// This runs before Settings.Initialize below, because that call sets the stored
			// version to the current one and the old value would no longer be available for the
			// event.
			if (!Settings.IsAppUpToDate (CurrentAppSettings.CurrentVersion)) {
				var param = new Dictionary<string, string> {
					{"OldVersion", Settings.AppVersionUpToDate },
					{"NewVersion", CurrentAppSettings.CurrentVersion},
					{"Type", "Initial"}
				};
				TelemetryService.TrackEvent (TelemetryConstants.AppUpgraded, parameters: param);
			}

			// Initialize all versions to current so an upgrade can be detected
			Settings.Initialize ();

			await NavigateToDefaultPageAsync (navigationPageKey: Locator.Instance.ViewLocator.WelcomePage)
			.ConfigureAwait (false);
		}

		private async Task<bool> InitAppAsync () {
			var response = await Locator.AuthManager.AppSupportRequestAsync ();
			// The server's SharingAllowed flag switches analytics and crash reporting before any
			// other check, so it applies even when startup stops.
			Analytics.SetEnabledAsync (response.SharingAllowed);
			Crashes.SetEnabledAsync (response.SharingAllowed);

			// Without a connection the user is asked to restart and Init ends.
			if (!CommonServices.Connectivity.IsConnected ()) {
				await EnsureAppRestart ().ConfigureAwait (false);
				return false;
			}

			switch (response.StatusCode) {
				case AppSupportStatus.Update:
					// This marks in the app's Properties that an update is pending, before the
					// update page is shown.
					App.Instance.Properties [ "IsUpdating" ] = true;

					await NavigateToDefaultPageAsync (navigationPageKey: Locator.Instance.ViewLocator.UpdateAppPage)
						.ConfigureAwait (false);

					TelemetryService.TrackEvent (TelemetryConstants.ForceUpgradeRequired, new Dictionary<string, string> {
						["CurrentAppVersion"] = CurrentAppSettings.CurrentVersion,
						["MinAppVersion"] = response.MinAppVersion
					});

					return false;

				case AppSupportStatus.Unknown:
				case AppSupportStatus.NoAction:
				case AppSupportStatus.Warn:
					// Unknown and Warn show the server's message through the upgrade service, if
					// one is registered, while NoAction shows nothing. All three let startup
					// continue.
					if (response.StatusCode != AppSupportStatus.NoAction) {
						var upgradeService = SimpleIoc.Default.GetInstance<IDalsalinUpgradeService> ();
						if (upgradeService != null) {
							await upgradeService.ShowUpgradeMessageAsync (
								response.MessageSubject, response.MessageBody);
						}
					}

					return true;

				// Any other status also lets startup continue.
				default:
					return true;
			}
		}

		protected override void OnStart () => TelemetryService.ExecuteUIAction (nameof (OnStart));

		protected override void OnSleep () {
			TelemetryService.ExecuteUIAction (nameof (OnSleep));
			// Going to sleep also puts the caching service into sleep mode.
			DataCachingService.StartSleepMode ();
		}

		protected override void OnResume () {
			TelemetryService.ExecuteUIAction (nameof (OnResume));
			NavigateToAppRestart ();
		}
		public void NavigateToAppRestart () {
			var isAuthenticated = Locator.UserService.IsLoggedIn();

			var isBiometricsEnabled = Locator.SettingsDataStoreService.IsBiometricsEnabled();

			// The restart page is shown only when the user is logged in and biometrics are both
			// enabled. Otherwise resume keeps the current page.
			if ((isAuthenticated == true && isBiometricsEnabled == true)) {
				NavigateToDefaultPageAsync(navigationPageKey: Locator.Instance.ViewLocator.AppRestartPage)
					.ConfigureAwait(false);
			}
		}

		public async Task EnsureAppRestart () {
			// The alert is run on the main thread because callers may continue off it after
			// ConfigureAwait(false). If the localization service is null, the texts are null.
			await Device.InvokeOnMainThreadAsync (async () => {
				await Locator.DialogService.ShowAlertAsync (
					message: Locator.LocalizationService? [ "AppRestartMessage" ],
					title: Locator.LocalizationService? [ "AppRestartTitle" ],
					buttonLabel: Locator.LocalizationService? [ "OkButtonLabel" ]);
			});
		}

		/// <summary>
		///	Navigates to the specified target page.
		/// </summary>
		public async Task NavigateToDefaultPageAsync (Page navigationPageKey) {
			Telemetry.Debug ($"Navigate To: {navigationPageKey?.GetType ().Name}", GetType ());
			var navigationView = new CustomNavigationView (navigationPageKey);

			await Locator.SitecoreContentService.LoadStormBasedContentAsync ();

			// Content is fetched only once and reused by later navigations.
			if (SitecoreContent is null)
				SitecoreContent = await Locator.AppManager.GetSitecoreContentAsync ();

			navigationService = (NavigationService)SimpleIoc.Default.GetInstance<IDalsalinNavigationService>();
			// The new view becomes the root only when the navigation service has no page yet. On
			// later calls MainPage is left as it is.
			if (null != navigationService && null == navigationService.NavigationPage) {
				navigationService.Initialize (navigationView);
				dialogService.Initialize (navigationView);
				MainPage = navigationView;
				MainPage.SetValue (NavigationPage.BarTextColorProperty, Color.White);
			}
		}
	}
}
