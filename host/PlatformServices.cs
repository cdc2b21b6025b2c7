// The platform part of Xamarin.Forms on the desktop (what Forms.Init does on Android): main thread, timers, ticker, device info.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DALSALIN.Mobile.Host
{
    /// <summary>
    /// The one main thread: a loop that runs posted work in order, with a SynchronizationContext
    /// so awaits on it come back to it.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        /// <summary>
        /// Any thread may add work here; only the loop thread takes work out, in the order it was
        /// added.
        /// </summary>
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        public MainLoop()
        {
            // A background thread, so it does not keep the process alive on its own.
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>
        /// Continuations of awaits that run on this context are posted here and run on the loop
        /// thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public void Post(Action action) => queue.Add(action);

        /// <summary>
        /// Exceptions from work go to the returned task instead of the loop's catch. The task
        /// settles when work finishes, which may be several loop turns later, because each await
        /// inside it resumes through Post.
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>();
            Post(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            // Blocks while the queue is empty; a failing action is printed and the loop moves on
            // to the next one.
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Console.WriteLine($"Main thread: {ex}"); }
            }
        }
    }

    internal class HostPlatformServices : IPlatformServices
    {
        private readonly MainLoop loop;

        public HostPlatformServices(MainLoop loop) => this.loop = loop;

        public bool IsInvokeRequired => !loop.IsMainThread;

        /// <summary>
        /// Reports Android, so Device.RuntimePlatform checks take their Android branches.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(action);

        public Ticker CreateTicker() => new HostTicker(loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Uppercase hex of the MD5 over the UTF-8 bytes: 32 characters once BitConverter's hyphens
        /// are removed.
        /// </summary>
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        /// <summary>
        /// Fixed point sizes; Medium, Default and any other value get 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 18;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine($"Launcher: {uri.OriginalString}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // The timer fires on a pool thread and posts the callback to the loop; when the
            // callback returns false, the timer is disposed.
            timer = new Timer(_ => loop.Post(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every native view measures at most 100 by 20, cut down to the constraints.
            return new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(20, heightConstraint)));
        }
    }

    internal class HostTicker : Ticker
    {
        private readonly MainLoop loop;
        private Timer timer;

        public HostTicker(MainLoop loop) => this.loop = loop;

        /// <summary>
        /// Ticks about every 16 ms, roughly 60 a second, and each tick is posted to the loop.
        /// </summary>
        protected override void EnableTimer() => timer = new Timer(_ => loop.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    internal class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(App.ScreenWidth, App.ScreenHeight);

        /// <summary>
        /// The pixel width divided by the scaled width.
        /// </summary>
        public override double ScalingFactor => 1080 / App.ScreenWidth;
    }

    /// <summary>Keeps Application.Properties across sleep and resume, in memory (Forms.Init registers a file-backed one on Android).</summary>
    internal class HostDeserializer : IDeserializer
    {
        /// <summary>
        /// Copied on both read and write, so later changes to a caller's dictionary do not touch
        /// the saved state until the next SerializePropertiesAsync.
        /// </summary>
        private IDictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    internal class HostSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// A new empty dictionary is returned on each call.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
