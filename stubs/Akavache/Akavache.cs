// Stand-in for the Akavache package (not served here): BlobCache.Secure and BlobCache.LocalMachine are
// in-memory caches for the life of the process, honoring expiry. Values are stored as JSON, as
// Akavache serializes them, so a cached object is a copy. Only the members the app calls, plus the
// byte-level Get/Insert that GetObject/InsertObject sit on, as in the real package.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    // Akavache returns IObservable<T>, which is awaited through the GetAwaiter extension in
    // System.Reactive.Linq. The app's Cache.cs awaits these results without `using System.Reactive.Linq`,
    // so they come back as this IObservable<T> with its own GetAwaiter: `await` then compiles as the
    // caller is written, and an instance method cannot clash with the Rx extension where both are in scope.
    public sealed class AwaitableObservable<T> : IObservable<T>
    {
        readonly IObservable<T> source;

        internal AwaitableObservable(IObservable<T> source) => this.source = source;

        public IDisposable Subscribe(IObserver<T> observer) => source.Subscribe(observer);

        public AsyncSubject<T> GetAwaiter() => source.GetAwaiter();
    }

    public interface IBlobCache
    {
        AwaitableObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        // Fails with KeyNotFoundException when the key is missing or expired.
        AwaitableObservable<byte[]> Get(string key);

        AwaitableObservable<Unit> Invalidate(string key);

        AwaitableObservable<Unit> InvalidateAll();
    }

    public static class BlobCache
    {
        public static IBlobCache LocalMachine { get; } = new InMemoryBlobCache();
        public static IBlobCache Secure { get; } = new InMemoryBlobCache();
    }

    public static class JsonSerializationMixin
    {
        public static AwaitableObservable<T> GetObject<T>(this IBlobCache blobCache, string key) =>
            new AwaitableObservable<T>(blobCache.Get(key).Select(data =>
                JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data))));
    }

    public static class RelativeTimeMixin
    {
        public static AwaitableObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, TimeSpan expiration) =>
            blobCache.Insert(key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), DateTimeOffset.Now + expiration);
    }

    // Each call does its work at once and returns the finished result.
    sealed class InMemoryBlobCache : IBlobCache
    {
        readonly Dictionary<string, (byte[] Data, DateTimeOffset? Expires)> entries =
            new Dictionary<string, (byte[] Data, DateTimeOffset? Expires)>();

        public AwaitableObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (entries)
                entries[key] = (data, absoluteExpiration);
            return Done();
        }

        public AwaitableObservable<byte[]> Get(string key)
        {
            lock (entries)
            {
                if (key != null && entries.TryGetValue(key, out var entry))
                {
                    if (entry.Expires == null || entry.Expires > DateTimeOffset.Now)
                        return new AwaitableObservable<byte[]>(Observable.Return(entry.Data));
                    entries.Remove(key);
                }
            }
            return new AwaitableObservable<byte[]>(Observable.Throw<byte[]>(
                new KeyNotFoundException($"The given key '{key}' was not present in the cache.")));
        }

        public AwaitableObservable<Unit> Invalidate(string key)
        {
            lock (entries)
                entries.Remove(key);
            return Done();
        }

        public AwaitableObservable<Unit> InvalidateAll()
        {
            lock (entries)
                entries.Clear();
            return Done();
        }

        static AwaitableObservable<Unit> Done() => new AwaitableObservable<Unit>(Observable.Return(Unit.Default));
    }
}
