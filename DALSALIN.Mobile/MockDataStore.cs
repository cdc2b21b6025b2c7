/*
 * Implements IDataStore with an in-memory list. Every call completes synchronously and returns an
 * already finished task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile
{
    /// <summary>
    /// Data store kept in memory, keyed by account number; App registers it while UseMockDataStore is set.
    /// </summary>
    public class MockDataStore : IDataStore<AccountInfo>
    {
        private readonly List<AccountInfo> items = new List<AccountInfo>();

        public Task<bool> AddItemAsync(AccountInfo item)
        {
            items.Add(item);
            return Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(AccountInfo item)
        {
            // Update is a delete followed by an add. The item moves to the end of the list, and it
            // is added even when no item had that account number.
            await DeleteItemAsync(item.AccountNumber);
            return await AddItemAsync(item);
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            // Every item with a matching account number is removed, and the result is true when at
            // least one matched.
            return Task.FromResult(items.RemoveAll(i => i.AccountNumber == id) > 0);
        }

        public Task<AccountInfo> GetItemAsync(string id)
        {
            return Task.FromResult(items.FirstOrDefault(i => i.AccountNumber == id));
        }

        public Task<IEnumerable<AccountInfo>> GetItemsAsync(bool forceRefresh = false)
        {
            // Returns a copy of the list, so later adds or deletes do not disturb a caller that is
            // enumerating it.
            return Task.FromResult<IEnumerable<AccountInfo>>(items.ToList());
        }
    }
}
