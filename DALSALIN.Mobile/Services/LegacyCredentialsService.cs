/*
 * Reads and updates one stored account for the app's StorageAppName through Xamarin.Auth's
 * AccountStore. Each member opens a fresh store and uses the first account found, so if several
 * are stored only that first one is seen. Values live in the account's string Properties, and
 * flags are read back as true only on the exact text "True". The token expiry field is the only
 * value kept in memory; every other read goes back to the store.
 */
using System;
using System.Linq;

using Xamarin.Auth;

using static DALSALIN.Mobile.App;

namespace DALSALIN.Mobile.Services
{
    internal class LegacyCredentialsService
    {
        private const string BPIDKey = "BPID";
        private const string QuestionStatusKey = "QuestionStatus";
        private const string RequiresEmailVerificationKey = "RequiresEmailVerification";
        /// <summary>
        /// Only IsTokenExpired reads this; it starts at DateTime.MinValue, the earliest
        /// representable time.
        /// </summary>
        private DateTime tokenExpirationDateTime = DateTime.MinValue;

        public string UserName
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                return account?.Username;
            }
        }

        public string Password
        {
            get
            {
                // Any store error becomes an empty string, the same result as no account or no
                // Password key.
                try
                {
                    var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                    if (account != null && account.Properties.ContainsKey("Password"))
                    {
                        return account.Properties["Password"];
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public string AuthToken
        {
            get
            {
                try
                {
                    var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                    // IsTokenExpired treats this empty-string result as meaning no token is
                    // stored.
                    if (account != null && account.Properties.ContainsKey("AuthToken"))
                    {
                        return account.Properties["AuthToken"];
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public bool IsAccountVerified
        {
            get
            {
                try
                {
                    var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                    var verifyvalue = account != null && account.Properties.ContainsKey("AccountVerified") ? account.Properties["AccountVerified"] : null;
                    // Only the exact text "True", as bool.ToString() writes it, counts; "true",
                    // "False", a missing key or a missing account all give false.
                    if (verifyvalue == "True")
                    {
                        return true;
                    }

                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsTokenExpired
        {
            get
            {
                if (!string.IsNullOrEmpty(AuthToken))
                {
                    // A token counts as expired from one minute before its recorded expiry: expiry
                    // 10:00:30 UTC and now 09:59:45 give now+1min = 10:00:45, later than the
                    // expiry, so true; with the field still at DateTime.MinValue, any stored token
                    // reads as expired.
                    return tokenExpirationDateTime < DateTime.UtcNow.AddMinutes(1) ? true : false;
                }

                // With no stored token the expiry time is not checked at all.
                return false;
            }
        }

        public void SaveRequiredEmailVerification(bool requiresEmailVerification)
        {
            var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

            // With no stored account nothing is written, so this flag can only be set once
            // credentials exist.
            if (account != null)
            {
                // Adds the key on first use and overwrites it afterwards, keeping one "True" or
                // "False" entry for RequiresEmailVerification to read back.
                if (!account.Properties.ContainsKey(RequiresEmailVerificationKey))
                {
                    account.Properties.Add(RequiresEmailVerificationKey, requiresEmailVerification.ToString());
                }
                else
                {
                    account.Properties[RequiresEmailVerificationKey] = requiresEmailVerification.ToString();
                }
                // Persists the edited properties; without Save the change stays on this in-memory
                // Account object only.
                AccountStore.Create().Save(account, StorageAppName);
            }
        }

        public string BPID
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();
                if (account != null && account.Properties.ContainsKey(BPIDKey))
                {
                    return account.Properties[BPIDKey];
                }

                // A missing value is null here, whereas Password and AuthToken return an empty
                // string.
                return null;
            }
        }

        public bool RequiresSecurityQuestion
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                var requiresQuestion = account != null && account.Properties.ContainsKey(QuestionStatusKey) ? account.Properties[QuestionStatusKey] : null;
                if (requiresQuestion == "True")
                {
                    return true;
                }

                return false;
            }
        }

        public bool RequiresEmailVerification
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                var requiresEmailVerification = account != null && account.Properties.ContainsKey(RequiresEmailVerificationKey) ? account.Properties[RequiresEmailVerificationKey] : null;
                if (requiresEmailVerification == "True")
                {
                    return true;
                }

                return false;
            }
        }

        public void DeleteCredentials()
        {
            try
            {
                var account = AccountStore.Create().FindAccountsForService(StorageAppName).FirstOrDefault();

                if (account != null)
                {
                    // Only the first account for StorageAppName is deleted; any others stay
                    // stored.
                    AccountStore.Create().Delete(account, StorageAppName);
                }
            }
            catch (Exception ex)
            {
                // The error is logged with this type and method name and not rethrown, so callers
                // get no sign that deletion failed.
                Telemetry.Error(ex, this.GetType(), nameof(DeleteCredentials));
            }
        }

        public bool DoCredentialsExist
        {
            get
            {
                // Any stored account counts, even one without a Password or AuthToken property.
                if (!AccountStore.Create().FindAccountsForService(StorageAppName).Any())
                {
                    return false;
                }

                return true;
            }
        }
    }
}
