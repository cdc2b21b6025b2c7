/*
 * Hosts the Xamarin.Forms app inside an Android activity. OnCreate runs the setup in order: layout
 * resources, a location permission request on API 23+, Essentials/Forms/Maps/renderer
 * initialization, screen size in density-independent units, status bar styling, a Play Services
 * check, the notification channel, service registration in SimpleIoc, and finally LoadApplication.
 * Any exception in that sequence is logged and shown as a toast rather than propagated. Location
 * permission results are handed back to Xamarin.Essentials.
 */
using System;
using System.Net.Http;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using GalaSoft.MvvmLight.Ioc;
using Plugin.Fingerprint;
using DALSALIN.Mobile.Droid.Renderers;
using DALSALIN.Mobile.Droid.Services;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Services;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Button = Android.Widget.Button;
using Color = Android.Graphics.Color;
using Common = Android.Gms.Common;
using Permission = Android.Content.PM.Permission;
using Result = Android.App.Result;

namespace DALSALIN.Mobile.Droid
{
    [Activity(Label = "myDALSALIN", Icon = "@drawable/icon", MainLauncher = false, Theme = "@style/MyTheme",
        ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Shared with other code in the assembly so notifications can be posted to the channel
        /// created in CreateNotificationChannel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "myDALSALIN_Channel";
        internal static readonly int NOTIFICATION_ID = 100;
        const int REQUEST_LOCATION = 0;
        const int REQUEST_PLAY_SERVICES = 1;

        string[] PERMISSIONS_LOCATION = {
         Manifest.Permission.AccessCoarseLocation,
         Manifest.Permission.AccessFineLocation
    };
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            try
            {
                TabLayoutResource = Resource.Layout.Tabbar;
                ToolbarResource = Resource.Layout.Toolbar;
                // Runtime permissions exist only from API 23. The request is asynchronous, so
                // setup continues at once and the answer arrives in OnRequestPermissionsResult
                // with code REQUEST_LOCATION.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    if (CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
                    {
                        RequestPermissions(PERMISSIONS_LOCATION, REQUEST_LOCATION);
                    }
                }

                Xamarin.Essentials.Platform.Init(this, bundle);
                global::Xamarin.Forms.Forms.Init(this, bundle);
                global::Xamarin.FormsMaps.Init(this, bundle);
                PullToRefreshLayoutRenderer.Init();
                // col screen resolution correct
                var screenW = Resources.DisplayMetrics.WidthPixels;
                var screenH = Resources.DisplayMetrics.HeightPixels;
                var density = Resources.DisplayMetrics.Density;

                // Converts pixels to density-independent units. For example, 1080 px at density
                // 2.75 gives (1080 - 0.5) / 2.75 ≈ 392.5.
                App.ScreenWidth = ((screenW - 0.5f) / density);
                App.ScreenHeight = (screenH - 0.5f) / density;

                // Status bar colouring needs API 21. The translucent flag is cleared and the bar
                // background flag is added so that SetStatusBarColor has an effect.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    var window = Window;
                    window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                    window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#006671"));
                }

                // The result is ignored. Even when the check calls Finish, OnCreate continues and
                // still loads the app.
                IsPlayServicesAvailable();

                CreateNotificationChannel();

                // These registrations are made before LoadApplication, so they are already in the
                // container when App is constructed.
                SimpleIoc.Default.Register<INetworkStateManager, NetworkStateManager>();
                SimpleIoc.Default.Register<IPlatformService, AndroidPlatformService>();
                // Gives the fingerprint plugin this activity whenever it needs the current one.
                CrossFingerprint.SetCurrentActivityResolver(() => this);

                LoadApplication(new App());
            }
            catch(Exception e)
            {
                string ResError=e.Message;
                Android.Util.Log.Error("myDALSALIN", e.ToString());
                Android.Widget.Toast.MakeText(this, ResError, Android.Widget.ToastLength.Long).Show();
            }
        }
        private void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (O). On older versions nothing is
            // created.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "myDALSALIN", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {


            try
            {
                // Only the location request is forwarded to Essentials. The finally block passes
                // every result to the base class, even if forwarding throws.
                if (requestCode == REQUEST_LOCATION)
                {
                    Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

                }
            }
            catch (Exception exception)
            {
                // Failures here are reported through App.Telemetry instead of being rethrown.
                App.Telemetry.Error(exception, this.GetType(), "OnRequestPermissionsResult");
            }
            finally
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }


        }
        public bool IsPlayServicesAvailable()
        {
            // Any code other than Success means Play Services is missing, outdated or disabled.
            int resultCode = Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != Common.ConnectionResult.Success)
            {
                if (Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    // The dialog can be null, hence the conditional call. REQUEST_PLAY_SERVICES is
                    // the request code its outcome returns with in OnActivityResult, which only
                    // calls the base.
                    Common.GoogleApiAvailability.Instance.GetErrorDialog(this, resultCode, REQUEST_PLAY_SERVICES)?.Show();
                }
                else
                {
                    // If the user cannot resolve the problem, the activity closes itself.
                    Finish();
                }
                return false;
            }
            return true;
        }
    }
}
