/*
 * Declares an async key-value cache with two parallel sets of operations, secure and plain. Each
 * set offers get, insert with an expiration TimeSpan, remove and invalidate all.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public interface ICache
    {
        Task<T> GetSecureObject<T>(string key);

        Task InsertSecureObject<T>(string key, T value, System.TimeSpan expiration);

        Task RemoveSecureObject(string key);

        Task SecureInvalidateAll();

        Task<T> GetObject<T>(string key);

        Task InsertObject<T>(string key, T value, System.TimeSpan expiration);

        Task RemoveObject(string key);

        Task InvalidateAll();
    }
}
