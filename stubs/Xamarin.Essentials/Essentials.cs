// Stand-in for the Xamarin.Essentials package (the served netstandard build throws on every device API): only the members the app calls,
// with desktop behaviour (in-memory secure storage, console launcher, host-set network/location).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    // Values as in the real enum.
    public enum NetworkAccess { None = 1, Internet = 4 }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static NetworkAccess access = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // Online by default; a host may set it, which raises ConnectivityChanged when it changes.
        public static NetworkAccess NetworkAccess
        {
            get => access;
            set
            {
                if (access == value) return;
                access = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }
    }

    // Kept in memory for the life of the process.
    public static class SecureStorage
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (values)
                return Task.FromResult(values.TryGetValue(key, out var value) ? value : null);
        }

        // Like the real one, a null value is refused.
        public static Task SetAsync(string key, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));
            lock (values)
                values[key] = value;
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (values)
                values.Clear();
        }
    }

    public static class MainThread
    {
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            var done = new TaskCompletionSource<bool>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }
    }

    // Nothing is opened: each URI is recorded and printed.
    public static class Launcher
    {
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            lock (OpenedUris)
                OpenedUris.Add(uri);
            Console.WriteLine($"Launcher: {uri.OriginalString}");
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    // Values as in the real enum.
    public enum GeolocationAccuracy { Medium = 3 }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    // No location service: both calls give CurrentLocation, which stays null unless a host sets it.
    public static class Geolocation
    {
        public static Location CurrentLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(CurrentLocation);

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(CurrentLocation);
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public class FeatureNotEnabledException : InvalidOperationException { }

    public class PermissionException : UnauthorizedAccessException { }

    // Empty: the app only names it in a `using static`.
    public static class Permissions { }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        // Pixels of a common phone screen; a host may set another.
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920);
    }

    public static class ColorConverters
    {
        // Same hex forms as Xamarin.Forms: #RGB, #ARGB, #RRGGBB, #AARRGGBB.
        public static System.Drawing.Color FromHex(string hex) => Xamarin.Forms.Color.FromHex(hex);
    }
}
