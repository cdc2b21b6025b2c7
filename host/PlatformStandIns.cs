// Stand-ins, on the desktop, of the Android platform services that DALSALIN.Mobile.Droid implements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.Dependency;
using Xamarin.Essentials;

namespace DALSALIN.Mobile.Host
{
    // Desktop stand-ins of the platform services that the Android part (002) implements.

    internal class NetworkStateManager : INetworkStateManager
    {
        /// <summary>
        /// True only for full internet access; Xamarin.Essentials values such as Local or
        /// ConstrainedInternet count as not connected.
        /// </summary>
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }

    internal class DevicePlatform : IDevicePlatform
    {
        /// <summary>
        /// A fixed string that is not read from any assembly or package.
        /// </summary>
        public string GetAppVersion() => "1.0.0";

        public void SetStatusbarColor()
        {
        }
    }

    internal class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo ci)
        {
            // Sets both the formatting culture and the UI culture, and only for the calling
            // thread; other threads keep their own.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }

    internal class FileHelper : IFileHelper
    {
        /// <summary>
        /// Every token folder sits under this one temp folder, so DeleteStatementDirectory removes
        /// them all at once.
        /// </summary>
        private static readonly string BaseDirectory = Path.Combine(Path.GetTempPath(), "DALSALIN.Mobile", "Statements");

        public string GetStatementsPath(string statmentTokenFolderName, string filename)
        {
            // CreateDirectory also returns an existing folder without failing, so the returned
            // path's folder always exists, and IsStatementTokenDirectoryExists then reports true.
            var folder = Directory.CreateDirectory(Path.Combine(BaseDirectory, statmentTokenFolderName));
            return Path.Combine(folder.FullName, filename);
        }

        public bool IsStatementTokenDirectoryExists(string statmentTokenFolderName) =>
            Directory.Exists(Path.Combine(BaseDirectory, statmentTokenFolderName));

        public void DeleteStatementDirectory()
        {
            // The Exists check keeps a call made before any statement was saved from throwing
            // DirectoryNotFoundException; the delete is recursive.
            if (Directory.Exists(BaseDirectory)) Directory.Delete(BaseDirectory, true);
        }
    }

    internal class DeviceNotifications : IDeviceNotifications
    {
        /// <summary>
        /// Reads DesktopHost's flag on every call, so a change shows at the next check.
        /// </summary>
        public bool AreNotificationsEnabled() => DesktopHost.NotificationsEnabled;
    }

    internal class CloseApplication : ICloseApplication
    {
        /// <summary>
        /// Only writes a line; the process keeps running.
        /// </summary>
        public void closeApplication() => Console.WriteLine("App: moved to background");
    }

    internal class PlatformService : IPlatformService
    {
        public void Alert(string title, string message, List<AlertOption> options = null)
        {
            // The options list is not read.
            Console.WriteLine($"Alert: {title}: {message}");
        }
    }

    internal class CookieHelper : ICookieHelper
    {
        public void AcceptCookies(Uri uri)
        {
        }
    }
}
