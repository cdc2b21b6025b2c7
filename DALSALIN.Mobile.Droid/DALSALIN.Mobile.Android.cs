/*
 * Android platform layer for a Xamarin.Forms app: generated XML resource ids, plus Android
 * implementations of shared interfaces for culture selection, statement file storage,
 * connectivity, app version, cookies, notification status, alerts and closing the app. A splash
 * activity starts MainActivity and removes itself, and a Firebase service passes each new push
 * token to App.Locator.AppManager. Effects and renderers attach to Forms controls to tint switches
 * and entry underlines and to set up web views, one of which shows PDFs through a bundled pdf.js
 * viewer. CookieHelperAndroid and ZoomWebViewRenderer share Android's global CookieManager, so
 * cookies copied there are visible to web views. Most failures go to App.Telemetry or the console
 * rather than to the caller.
 */
namespace DALSALIN.Mobile.Droid {
    public partial class Resource {
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }

        public partial class Xml {
            
            // aapt resource value: 0x7f120000
            public const int image_share_filepaths = 2131886080;
            
            // aapt resource value: 0x7f120001
            public const int standalone_badge = 2131886081;
            
            // aapt resource value: 0x7f120002
            public const int standalone_badge_gravity_bottom_end = 2131886082;
            
            // aapt resource value: 0x7f120003
            public const int standalone_badge_gravity_bottom_start = 2131886083;
            
            // aapt resource value: 0x7f120004
            public const int standalone_badge_gravity_top_start = 2131886084;
            
            // aapt resource value: 0x7f120005
            public const int standalone_badge_offset = 2131886085;
            
            // aapt resource value: 0x7f120006
            public const int xamarin_essentials_fileprovider_file_paths = 2131886086;
            
            /// <summary>
            /// Runs once, when the class is first initialized, and asks
            /// Android.Runtime.ResourceIdManager to update the resource id values.
            /// </summary>
            static Xml() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
namespace DALSALIN.Mobile.Droid
{
    using Android.OS;
    using DALSALIN.Mobile.Interfaces;
    using System;
    using System.Globalization;
    using System.Threading;
    using Java.Util;

    /// <summary>
    /// Chooses and applies the .NET culture that matches the device's Android locale, falling back
    /// step by step when .NET does not know the locale.
    /// </summary>
    public class Localize : ILocalize
    {
        /// <summary>
        /// Sets both the formatting culture and the UI culture, but only for the calling thread;
        /// other threads keep their own cultures.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            System.Console.WriteLine("CurrentCulture set: " + ci.Name);
        }

        /// <summary>
        /// Tries three cultures in order: the mapped Android locale, then the fallback built from
        /// PlatformCulture's LanguageCode, then "en". For example, an Android locale "in_ID"
        /// becomes "in-ID", is mapped to "id-ID" and succeeds on the first try. A tag .NET rejects
        /// drops to the fallback, and if that is rejected too the result is "en", so the method
        /// never returns null.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = "en";

            var androidLocale = Locale.Default;
            // Java's Locale.toString joins parts with underscores (for example "en_US"), while
            // .NET culture names use hyphens, so the underscores are swapped before any lookup.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            CultureInfo cultureInfo = null;
            try
            {
                cultureInfo = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException exception)
            {
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    System.Console.WriteLine(netLanguage + " failed, trying " + fallback + " (" + exception.Message + ")");
                    cultureInfo = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException exception1)
                {
                    System.Console.WriteLine(netLanguage + " couldn't be set, using 'en' (" + exception1.Message + ")");
                    cultureInfo = new CultureInfo("en");
                }
            }

            return cultureInfo;
        }

        /// <summary>
        /// Java still reports Indonesian with the legacy code "in", and some Android tags have no
        /// matching .NET culture, so a few exact tags are rewritten here. Every other tag is passed
        /// through unchanged, and the match is case-sensitive.
        /// </summary>
        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            System.Console.WriteLine("Android Language:" + androidLanguage);
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malay (Brunei Darussalam)"
                case "ms-MY":   // "Malay (Malaysia)"
                case "ms-SG":   // "Malay (Singapore)"
                    netLanguage = "ms";
                    break;
                case "in-ID":   // "Indonesian (Indonesia)"
                    netLanguage = "id-ID";  // "Indonesian (Indonesia)"
                    break;
                case "gsw-CH":  // "German (Switzerland)"
                    netLanguage = "de-CH";  // "German (Switzerland)"
                    break;
            }
            System.Console.WriteLine(".NET Language/Locale:" + netLanguage);
            return netLanguage;
        }

        /// <summary>
        /// Only "gsw" gets a mapped fallback; any other language code is returned unchanged, and if
        /// .NET also rejects it the caller falls back to "en".
        /// </summary>
        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            System.Console.WriteLine(".NET Fallback Language:" + platCulture.LanguageCode);
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            var hardCodedFallback = platCulture.LanguageCode;
            switch (hardCodedFallback) // fallback locales
            {
                case "gsw": // "German (Switzerland)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
            }

            System.Console.WriteLine(".NET Fallback Language/Locale:" + netLanguage + " (application-specific)");
            return netLanguage;
        }
    }
}
namespace DALSALIN.Mobile.Droid
{
    using DALSALIN.Mobile.Interfaces;
    using System;
    using System.IO;

    /// <summary>
    /// Keeps statement files under a "Statements" folder in the Personal special folder, with one
    /// subfolder per statement token and the files inside it.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        /// <summary>
        /// Creates the folder if it is missing, so the returned path always exists once the call
        /// succeeds, even for callers that only want to check something.
        /// </summary>
        private string GetBaseDirectory(string folderName)
        {
            string DocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string WebStatementsPath = Path.Combine(DocumentsPath, folderName);

            if (!Directory.Exists(WebStatementsPath))
            {
                Directory.CreateDirectory(WebStatementsPath);
            }

            return WebStatementsPath;
        }

        /// <summary>
        /// Empties the Statements folder but keeps the folder itself: subfolders are removed
        /// recursively first, then top-level files. Any exception stops the loop and is sent to
        /// telemetry, so items after the failing one stay on disk.
        /// </summary>
        public void DeleteStatementDirectory()
        {
            try
            {
                var baseDirectory = GetBaseDirectory("Statements");

                if (baseDirectory == null)
                {
                    return;
                }

                DirectoryInfo di = new DirectoryInfo(baseDirectory);

                foreach (DirectoryInfo dir in di.EnumerateDirectories())
                {
                    dir.Delete(true);
                }

                foreach (FileInfo file in di.EnumerateFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "DeleteStatementDirectory");
            }
        }

        /// <summary>
        /// Makes sure the token subfolder exists but does not create the file; the returned path
        /// may point to a file that has not been written yet.
        /// </summary>
        public string GetStatementsPath(string statmentTokenFolderName, string filename)
        {
            var baseDirectory = GetBaseDirectory("Statements");

            var WebStatementsPath = Path.Combine(baseDirectory, statmentTokenFolderName);
            if (!Directory.Exists(WebStatementsPath))
            {
                Directory.CreateDirectory(WebStatementsPath);
            }

            return Path.Combine(WebStatementsPath, filename);
        }

        /// <summary>
        /// Only the token subfolder is checked, but the call still creates the Statements base
        /// folder as a side effect of GetBaseDirectory.
        /// </summary>
        public bool IsStatementTokenDirectoryExists(string statmentTokenFolderName)
        {
            var DocumentsPath = GetBaseDirectory("Statements");
            var WebStatementsPath = Path.Combine(DocumentsPath, statmentTokenFolderName);

            return Directory.Exists(WebStatementsPath);
        }
    }
}
namespace DALSALIN.Mobile.Droid
{
    using System;
    using Xamarin.Essentials;
    using DALSALIN.Mobile.Interfaces;

    public class NetworkStateManager : INetworkStateManager
    {
        /// <summary>
        /// True only for full internet access; states such as ConstrainedInternet, Local or None
        /// all give false.
        /// </summary>
        public bool IsConnected => Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}
namespace DALSALIN.Mobile.Droid
{
    using System;

    using Android.App;
    using Android.OS;
    using Android.Content.PM;

    using AndroidX.AppCompat.App;

    /// <summary>
    /// Launcher activity shown with the splash theme and locked to portrait; screen size and
    /// orientation changes are declared as handled, so they do not recreate it.
    /// </summary>
    [Activity(Label = "myDALSALIN", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {

        /// <summary>
        /// Starts MainActivity on resume and then finishes, so the splash is not on the back stack
        /// and Back from MainActivity does not return to it.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            StartActivity(typeof(MainActivity));
            Finish();
        }
    }

    /// <summary>
    /// Holds a compile-time reference to Akavache's SQLitePersistentBlobCache type. The static
    /// constructor runs only if the class is touched, and then it always throws, with that type's
    /// full name as the message.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // we get to this via reflection on the LateBindingProvider
            // just to make the linker happy
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// Empty marker attribute with no data, applied to LinkerPreserve above.
    /// </summary>
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }
    }
}
namespace DALSALIN.Mobile.Droid
{
    using System;
    using Android.App;
    using Firebase.Messaging;

    /// <summary>
    /// Registered as a service for the Firebase messaging and instance id event intents.
    /// </summary>
    [Service, IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "FirebaseIdService";

        // Firebase calls this when a new registration token is issued, and each token is passed on
        // to AppManager so the push registration can be updated.
        public override void OnNewToken(string token)
        {
            App.Locator.AppManager.SetDeviceTokenForPush(token);
        }
    }
}
namespace DALSALIN.Mobile.Droid.Helpers
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.Content.PM;

    using Mobile.Interfaces;

    public class DeviceAndroid : IDevicePlatform
    {
        /// <summary>
        /// Reads VersionName from the package info of the app's own package, with no extra flags.
        /// </summary>
        public string GetAppVersion()
        {
            Context context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public void SetStatusbarColor()
        {
        }
    }
}
namespace DALSALIN.Mobile.Droid.Helpers
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;

    using Android.Webkit;

    using Mobile.Interfaces;

    using Polly;

    /// <summary>
    /// Fetches a URI with HttpClient and copies the resulting cookies into Android's WebView
    /// CookieManager so web views share the same session. The cookie container lives as long as
    /// this helper, so cookies from earlier calls build up and are copied again each time. A new
    /// HttpClient replaces the field on every call.
    /// </summary>
    public class CookieHelperAndroid : ICookieHelper
    {
        CookieContainer cookieContainer;
        CookieManager cookieManager;
        HttpClient client;

        public CookieHelperAndroid()
        {
            cookieContainer = new CookieContainer();
            cookieManager = CookieManager.Instance;
        }

        /// <summary>
        /// Callers cannot await this method: it returns at the first await, and the WebView cookies
        /// are only set once the GET completes. Any failure, including in the cookie copy, is only
        /// written to the console.
        /// </summary>
        public async void AcceptCookies(Uri uri)
        {
            try
            {
                // Turns on cookie acceptance in the global CookieManager before any cookie is set.
                cookieManager.SetAcceptCookie(true);
                client = new HttpClient(new HttpClientHandler { CookieContainer = cookieContainer });
                var result = await client.GetAsync(uri);

                SetCookies(result, uri);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CookieHelperAndroid: " + ex.Message);
            }
        }

        private void SetCookies(HttpResponseMessage result, Uri uri)
        {
            //in case our server explicitly sets Set-Cookie
            foreach (var keyValue in result.Headers)
            {
                // Header names are compared in lower case, so "Set-Cookie" and "set-cookie" both
                // match.
                if (keyValue.Key.ToLower() == "set-cookie")
                {
                    foreach (var item in keyValue.Value)
                    {
                        cookieManager.SetCookie(uri.Scheme + "://" + uri.Host, item);
                    }
                }
            }

            //in case other domains are set
            foreach (var cookie in GetAllCookies(cookieContainer))
            {
                System.Console.WriteLine(cookie.Domain);
                cookieManager.SetCookie(cookie.Domain, cookie.ToString());
            }
        }

        //workaround for getting all cookies in container
        //refer to https://stackoverflow.com/questions/1777221/using-cookiecontainer-how-can-i-get-all-cookies-in-it
        private System.Collections.Generic.IEnumerable<Cookie> GetAllCookies(CookieContainer cookieContainer)
        {
            // CookieContainer has no public way to list all its cookies, so the non-public
            // "m_domainTable" field is read by reflection. This depends on the runtime's internal
            // layout; if the field is missing, the failure ends up in AcceptCookies' catch.
            System.Collections.Hashtable domains = (System.Collections.Hashtable)cookieContainer.GetType().GetField("m_domainTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cookieContainer);

            System.Collections.Generic.IList<Cookie> cookies = new System.Collections.Generic.List<Cookie>(); ;

            // Enumerating a Hashtable that changes during the loop throws
            // InvalidOperationException. The policy retries up to 3 more times, waiting 1 second
            // each time, so there are at most 4 attempts and about 3 seconds of waiting. After the
            // last failure the exception is thrown to the caller.
            var policy = Policy.Handle<InvalidOperationException>().WaitAndRetry(3, i => TimeSpan.FromSeconds(1));

            return policy.Execute(() =>
            {
                // Clears the list at the start of each attempt so a retry after a partial pass
                // does not add the same cookies twice.
                cookies.Clear();

                foreach (System.Collections.DictionaryEntry domainEntry in domains)
                {
                    // Each domain entry's value keeps its cookies in a non-public "m_list"
                    // SortedList, whose values are CookieCollections that are flattened into the
                    // result.
                    System.Collections.SortedList domain = (System.Collections.SortedList)domainEntry.Value.GetType().GetField("m_list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(domainEntry.Value);

                    foreach (System.Collections.DictionaryEntry cookieDictionaryEntry in domain)
                    {
                        CookieCollection cookieCollection = (CookieCollection)cookieDictionaryEntry.Value;
                        foreach (Cookie currCookie in cookieCollection)
                        {
                            cookies.Add(currCookie);
                        }
                    }
                }

                return cookies;
            });

        }
    }
}
namespace DALSALIN.Mobile.Droid.Helpers
{
    using DALSALIN.Mobile.Interfaces;
    using System;
    using Android.App;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using Android.OS;
    using AndroidX.Core.App;

    /// <summary>
    /// Reports whether the app may post notifications. From API 26 on it checks the system-wide
    /// setting and this app's channel; on older versions it asks AppOpsManager through Java
    /// reflection.
    /// </summary>
    public class DeviceNotificationsAndroid : IDeviceNotifications
    {
        // https://stackoverflow.com/questions/45253377/check-notification-status-in-oreo-with-xamarin

        private Context _context = global::Android.App.Application.Context;

        /// <summary>
        /// GetNotificationChannel returns null if no channel with this id has been created; then
        /// only the app-wide setting counts.
        /// </summary>
        internal static readonly string CHANNEL_ID = "myDALSALIN_Channel";
        private const string CHECK_OP_NO_THROW = "checkOpNoThrow";
        private const string OP_POST_NOTIFICATION = "OP_POST_NOTIFICATION";

        public bool AreNotificationsEnabled()
        {
            // Above 25 means API 26 (Oreo) and later, the versions that have notification
            // channels.
            if ((int)global::Android.OS.Build.VERSION.SdkInt > 25)
            {
                var mNotificationManager = (NotificationManager)_context.GetSystemService(global::Android.App.Application.NotificationService);
                var mChannel = mNotificationManager.GetNotificationChannel(CHANNEL_ID);

                if (mChannel != null)
                {
                    // A channel whose importance is None is blocked even when notifications are
                    // enabled for the app, so both conditions are required.
                    return NotificationManagerCompat.From(global::Android.App.Application.Context).AreNotificationsEnabled() && (mChannel.Importance != NotificationImportance.None);
                }
                else
                {
                    return NotificationManagerCompat.From(global::Android.App.Application.Context).AreNotificationsEnabled();
                }
            }
            else
            {
                AppOpsManager appOps = (AppOpsManager)_context.GetSystemService(global::Android.App.Application.AppOpsService);
                global::Android.Content.PM.ApplicationInfo appInfo = _context.ApplicationInfo;
                string pkg = _context.ApplicationContext.PackageName;
                int uid = appInfo.Uid;

                try
                {
                    // Builds the Java class name of AppOpsManager from the managed type and loads
                    // it, so its hidden members can be looked up.
                    Java.Lang.Class appOpsClass = Java.Lang.Class.ForName(Java.Lang.Class.FromType(typeof(AppOpsManager)).Name);
                    // Looks up checkOpNoThrow(int op, int uid, String pkg), which returns a mode
                    // instead of throwing when the check is denied.
                    Java.Lang.Reflect.Method checkOpNoThrowMethod = appOpsClass.GetMethod(CHECK_OP_NO_THROW, Java.Lang.Integer.Type, Java.Lang.Integer.Type, new Java.Lang.String().Class);
                    Java.Lang.Reflect.Field opPostNotificationValue = appOpsClass.GetDeclaredField(OP_POST_NOTIFICATION);

                    // OP_POST_NOTIFICATION is a static field, so Java ignores the object passed to
                    // getInt; the int is the op code passed to checkOpNoThrow.
                    int value = (int)opPostNotificationValue.GetInt(Java.Lang.Integer.Type);
                    int result = (int)checkOpNoThrowMethod.Invoke(appOps, value, uid, pkg);
                    // A mode of 0 is AppOpsManager.MODE_ALLOWED; any other mode counts as
                    // disabled.
                    return result == 0;
                }
                catch (Exception ex)
                {
                    // Any reflection failure, such as a missing hidden method or field, is logged
                    // and treated as notifications being off.
                    App.Telemetry.Error("Notification services is off or not supported", ex, GetType(), "AreNotificationsEnabled");
                    return false;
                }
            }
        }
    }
}
namespace DALSALIN.Mobile.Droid.Services
{
    using Android.App;
    using Mobile.Services;
    using System.Collections.Generic;

    public class AndroidPlatformService : IPlatformService
    {
        public AndroidPlatformService()
        {

        }

        /// <summary>
        /// Shows a native dialog over Xamarin.Essentials' current activity. The first three options
        /// map to the positive, negative and neutral buttons (SetButton, SetButton2, SetButton3),
        /// and any further options are ignored. Null entries are skipped one by one: options [null,
        /// B] show only the negative button, labelled B.
        /// </summary>
        public void Alert(string title, string message, List<AlertOption> options = null)
        {
            var builder = new AlertDialog.Builder(Xamarin.Essentials.Platform.CurrentActivity);
            var dialog = builder.Create();
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            if (options != null && options.Count > 0 && options[0] != null)
            {
                dialog.SetButton(options[0].Text, (c, ev) =>
                {
                    options[0].Select();
                });
            }
            if (options != null && options.Count > 1 && options[1] != null)
            {
                dialog.SetButton2(options[1].Text, (c, ev) =>
                {
                    options[1].Select();
                });
            }
            if (options != null && options.Count > 2 && options[2] != null)
            {
                dialog.SetButton3(options[2].Text, (c, ev) =>
                {
                    options[2].Select();
                });
            }

            dialog.Show();
        }
    }
}
namespace DALSALIN.Mobile.Droid.Effects
{
    using DALSALIN.Mobile.Behaviors;
    using DALSALIN.Mobile.Effects;
    using DALSALIN.Mobile.Extensions;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.OS;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    using Color = Xamarin.Forms.Color;

    /// <summary>
    /// Tints a SwitchCompat's track and thumb from colors set through SwitchColorEffect's attached
    /// properties, and updates them each time the switch is toggled.
    /// </summary>
    public class SwitchEffect : PlatformEffect
    {
        private Color _trueColor;
        private Color _falseColor;
        private Color _thumbColor;
        private Color _falseThumbColor;
        private Color _falseColorDarker;
        private Color _trueColorDarker;

        protected override void OnAttached()
        {
            // Below JellyBean nothing is read or subscribed, and OnDetached makes the same check
            // so it only unsubscribes what was subscribed.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBean)
            {
                _trueColor = (Color)Element.GetValue(SwitchColorEffect.TrueColorProperty);
                _falseColor = (Color)Element.GetValue(SwitchColorEffect.FalseColorProperty);
                _thumbColor = (Color)Element.GetValue(SwitchColorEffect.ThumbColorProperty);
                _falseThumbColor = (Color)Element.GetValue(SwitchColorEffect.FalseThumbColorProperty);
                _falseColorDarker = _falseColor;
                _trueColorDarker = _trueColor;
                ((SwitchCompat)Control).CheckedChange += OnCheckedChange;

                // Multiply mode tints the existing track drawable with the color for the current
                // state, so the switch shows the right color before the first toggle.
                var backgroundColor = ((SwitchCompat)Control).Checked ? _trueColorDarker.ToAndroid() : _falseColorDarker.ToAndroid();
                ((SwitchCompat)Control).TrackDrawable.SetColorFilter(backgroundColor, PorterDuff.Mode.Multiply);
                // An unchecked switch uses FalseThumbColor only if it was set; at Color.Default it
                // falls back to ThumbColor.
                var thumbColor = !((SwitchCompat)Control).Checked && _falseThumbColor != Color.Default ? _falseThumbColor : _thumbColor;
                ((SwitchCompat)Control).ThumbDrawable.SetColorFilter(thumbColor.ToAndroid(), PorterDuff.Mode.Multiply);
            }
        }

        /// <summary>
        /// Writes the native checked state back to the Forms Switch's IsToggled and re-tints the
        /// track and thumb for the new state.
        /// </summary>
        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            Xamarin.Forms.Switch formsSwitch = Element as Xamarin.Forms.Switch;
            formsSwitch.IsToggled = checkedChangeEventArgs.IsChecked;
            if (checkedChangeEventArgs.IsChecked)
            {
                ((SwitchCompat)Control).TrackDrawable.SetColorFilter(_trueColorDarker.ToAndroid(), PorterDuff.Mode.Multiply);
                ((SwitchCompat)Control).ThumbDrawable.SetColorFilter(_thumbColor.ToAndroid(), PorterDuff.Mode.Multiply);
            }
            else
            {
                ((SwitchCompat)Control).TrackDrawable.SetColorFilter(_falseColorDarker.ToAndroid(), PorterDuff.Mode.Multiply);
                // With no false thumb color, the thumb filter is left as it was. For example,
                // after toggling on and then off, the thumb keeps ThumbColor.
                if (_falseThumbColor != Color.Default)
                    ((SwitchCompat)Control).ThumbDrawable.SetColorFilter(_falseThumbColor.ToAndroid(), PorterDuff.Mode.Multiply);
            }

        }

        protected override void OnDetached()
        {
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBean)
                ((SwitchCompat)Control).CheckedChange -= OnCheckedChange;
        }
    }
}
namespace DALSALIN.Mobile.Droid.Effects
{
    using Behaviors.Attached;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Widget;
    using Xamarin.Forms.Platform.Android;
    using Android.OS;
    using Xamarin.Forms;

    using Color = Xamarin.Forms.Color;

    /// <summary>
    /// Tints an Entry's native underline with the color from LineColorBehavior and re-applies it
    /// when that color or the height changes.
    /// </summary>
    public class EntryLineColorEffect : PlatformEffect
    {
        EditText control;

        private void UpdateLineColor()
        {
            try
            {
                Color lineColor = LineColorBehavior.GetLineColor(Element);
                // From API 21 the background tint list sets the underline color; older versions
                // apply a SrcAtop color filter to the background drawable instead.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Control.BackgroundTintList = ColorStateList.ValueOf(lineColor.ToAndroid());
                }
                else
                {
                    Control.Background.SetColorFilter(lineColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are sent to telemetry and the underline keeps its previous color.
                App.Telemetry.Error(ex, GetType(), "UpdateLineColor");
            }
        }

        protected override void OnAttached()
        {
            control = Control as EditText;
            UpdateLineColor();
        }


        protected override void OnDetached()
        {
            control = null;
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
            // A height change can cause the native background to be redrawn, so the tint is
            // applied again; any other property change is ignored.
            if (args.PropertyName == LineColorBehavior.LineColorProperty.PropertyName || args.PropertyName == "Height")
            {
                UpdateLineColor();
            }
        }
    }
}
namespace DALSALIN.Mobile.Droid.DependencyService {
    using Android.Widget;
    using Xamarin.Forms;
    using Mobile.Services.Dependency;

    internal class CloseApplication : ICloseApplication {

        /// <summary>
        /// Moves the current activity's task to the background instead of ending the process;
        /// failures are sent to telemetry.
        /// </summary>
        public void closeApplication() {
            try
            {
                Xamarin.Essentials.Platform.CurrentActivity.MoveTaskToBack(true);
            }
            catch (System.Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "closeApplication");
            }

        }
    }
}
namespace DALSALIN.Mobile.Droid.Renderers
{

    using Mobile.Controls;
    using System;
    using System.Net;

    using Android.Content;
    using Android.Graphics;
    using Android.Webkit;
    using AndroidX.AppCompat.App;

    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    using Color = Android.Graphics.Color;
    using WebView = Xamarin.Forms.WebView;

    public class TransparentWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Gives every web view a transparent background and hides the vertical scrollbar, except
        /// for elements whose ClassId is exactly "htmlOutage" (case-sensitive).
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            Control.SetBackgroundColor(Color.Transparent);
            VerticalScrollBarEnabled = false;

            if (e.NewElement != null && !String.IsNullOrEmpty(e.NewElement.ClassId) && e.NewElement.ClassId.Equals("htmlOutage"))
            {
                VerticalScrollBarEnabled = true;
            }

        }
    }

    /// <summary>
    /// Only turns on third-party cookies for its native WebView through the global CookieManager;
    /// it changes no other WebView setting.
    /// </summary>
    public class ZoomWebViewRenderer : WebViewRenderer
    {
        public ZoomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Only the first attachment to an element is set up; if the renderer is reused for a
            // new element (OldElement is set), the setup is skipped.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (e.NewElement != null)
            {
                var cookiewManager = Android.Webkit.CookieManager.Instance;

                cookiewManager.SetAcceptThirdPartyCookies(Control, true);
            }
        }
    }

    /// <summary>
    /// Shows the CustomWebView's Uri in a pdf.js viewer bundled under the app's assets, loading it
    /// when the element is attached and again whenever Uri changes.
    /// </summary>
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (e.NewElement != null)
            {
                var customWebView = (Element as CustomWebView);

                // File access and file-URL-to-file-URL access let the local viewer page load the
                // document, while universal access from file URLs stays off.
                Control.Settings.AllowFileAccess = true;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;

                Control.LoadUrl(string.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", WebUtility.UrlEncode(customWebView.Uri)));
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes that arrive before the native control exists, or after the element
            // is gone, are ignored.
            if (Control == null || Element == null)
            {
                return;
            }

            // Reapplies the same file-access settings and reloads the viewer with the new Uri, so
            // both load paths stay consistent.
            if (e.PropertyName == CustomWebView.UriProperty.PropertyName)
            {
                var customWebView = (Element as CustomWebView);

                Control.Settings.AllowFileAccess = true;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;

                Control.LoadUrl(string.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", WebUtility.UrlEncode(customWebView.Uri)));
            }
        }
    }
}
