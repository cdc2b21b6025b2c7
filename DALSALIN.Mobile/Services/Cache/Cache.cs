/*
 * Stores objects in two Akavache caches, the Secure store for sensitive values and the
 * LocalMachine store for everything else. Each store has matching get, insert, remove and
 * clear-all operations.
 */
using System;
using System.Threading.Tasks;
using Akavache;

namespace DALSALIN.Mobile.Services.Cache
{
    /// <summary>
    /// Provides caching functionality using Akavache directly.
    /// </summary>
    public class Cache : ICache
    {
        public async Task RemoveSecureObject(string key)
        {
            await BlobCache.Secure.Invalidate(key);
        }

        public async Task<T> GetSecureObject<T>(string key)
        {
            try
            {
                return await BlobCache.Secure.GetObject<T>(key);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // A missing key gives default(T), such as null for a class or 0 for an int. Other
                // exceptions propagate to the caller.
                return default(T);
            }
        }

        public async Task InsertSecureObject<T>(string key, T value, TimeSpan expiration)
        {
            // The expiration is relative and is counted from the moment of insertion.
            await BlobCache.Secure.InsertObject(key, value, expiration);
        }

        public async Task SecureInvalidateAll()
        {
            // Clears every entry in the secure store, not only the entries written through this
            // class.
            await BlobCache.Secure.InvalidateAll();
        }

        public async Task RemoveObject(string key)
        {
            await BlobCache.LocalMachine.Invalidate(key);
        }

        public async Task<T> GetObject<T>(string key)
        {
            try
            {
                return await BlobCache.LocalMachine.GetObject<T>(key);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return default(T);
            }
        }

        public async Task InsertObject<T>(string key, T value, TimeSpan expiration)
        {
            await BlobCache.LocalMachine.InsertObject(key, value, expiration);
        }

        public async Task InvalidateAll()
        {
            await BlobCache.LocalMachine.InvalidateAll();
        }
    }
}
