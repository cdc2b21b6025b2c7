// Stand-in for the Xamarin.Auth package (not served here): an account store kept in memory for the
// life of the process and shared by every AccountStore.Create(). Accounts are copied in and out,
// as the real store serializes them.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        internal Account Copy()
        {
            var copy = new Account { Username = Username };
            foreach (var property in Properties)
                copy.Properties[property.Key] = property.Value;
            return copy;
        }
    }

    public class AccountStore
    {
        static readonly AccountStore shared = new AccountStore();
        readonly Dictionary<string, List<Account>> accountsByService = new Dictionary<string, List<Account>>();

        AccountStore() { }

        public static AccountStore Create() => shared;

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (accountsByService)
                return accountsByService.TryGetValue(serviceId, out var accounts)
                    ? accounts.Select(a => a.Copy()).ToList()
                    : new List<Account>();
        }

        // Replaces a saved account with the same Username.
        public void Save(Account account, string serviceId)
        {
            lock (accountsByService)
            {
                if (!accountsByService.TryGetValue(serviceId, out var accounts))
                    accountsByService[serviceId] = accounts = new List<Account>();
                accounts.RemoveAll(a => a.Username == account.Username);
                accounts.Add(account.Copy());
            }
        }

        public void Delete(Account account, string serviceId)
        {
            lock (accountsByService)
                if (accountsByService.TryGetValue(serviceId, out var accounts))
                    accounts.RemoveAll(a => a.Username == account.Username);
        }
    }
}
