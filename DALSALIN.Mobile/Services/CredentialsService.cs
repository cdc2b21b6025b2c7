// CredentialsService.cs

using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DALSALIN.Mobile.Services
{
    public class CredentialsService : ICredentialsService
    {

        /// <summary>
        /// Keys for SecureStorage. The username, the two tokens and the account-verified flag are
        /// written under inline literal keys instead.
        /// </summary>
        private const string BPIDKey = "BPID";
        private const string QuestionStatusKey = "QuestionStatus";
        private const string RequiresEmailVerificationKey = "RequiresEmailVerification";
        private const string TokenExpireDateTimeKey = "TokenExpireDateTime";

        private Utilities.IAppSettings Settings => App.Locator.Settings;

        /// <summary>
        /// Blocks on the secure-storage load so that UserName, the tokens and the expiry are
        /// already populated when construction returns.
        /// </summary>
        public CredentialsService()
        {
            LoadAllFromSecureStorage().GetAwaiter().GetResult();
        }

        async Task LoadAllFromSecureStorage()
        {
            //This is for unit tests ,as we can't access keychain from mac os tests (only possible in iOS when running test on simulator)
            if (DeviceInfo.Platform == DevicePlatform.Unknown) return;

            // When a key is absent, the corresponding property is whatever GetAsync returns for a
            // missing entry.
            UserName = await SecureStorage.GetAsync("Username");
            RefreshToken = await SecureStorage.GetAsync("RefreshToken");
            AuthToken = await SecureStorage.GetAsync("AuthToken");
            TokenExpireDateTime = await GetTokenExpireDateTime();
        }

        public string UserName { get; private set; }
        public string RefreshToken { get; private set; }
        public string AuthToken { get; private set; }
        public DateTime TokenExpireDateTime { get; private set; }

        /// <summary>
        /// A missing or unparsable stored value yields DateTime.MinValue, which every expiry check
        /// treats as already expired. RoundtripKind keeps the trailing "Z" of the "u" format, so
        /// the parsed value has UTC kind and compares correctly with DateTime.UtcNow.
        /// </summary>
        async Task<DateTime> GetTokenExpireDateTime()
        {
            try
            {
                return DateTime.Parse(await SecureStorage.GetAsync(TokenExpireDateTimeKey), null, DateTimeStyles.RoundtripKind);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }

        }

        public async Task SaveRequiredEmailVerificationAsync(bool requiresEmailVerification)
        {
            await SecureStorage.SetAsync(RequiresEmailVerificationKey, requiresEmailVerification.ToString());
        }
        /// <summary>
        /// Each in-memory property is set just before its storage write, so a failure part-way
        /// leaves the earlier values both in memory and stored; the exception is logged, not
        /// rethrown. The expiry is now plus expiresIn seconds; for example, 1800 gives 30 minutes.
        /// It is stored in "u" format, which drops fractional seconds.
        /// </summary>
        public async Task SaveCredentialsAsync(string userName, AuthResponse authResponse, bool accountVerified = false)
        {
            try
            {
                UserName = userName;
                await SecureStorage.SetAsync("Username", UserName);
                RefreshToken = authResponse.refreshToken;
                await SecureStorage.SetAsync("RefreshToken", RefreshToken);
                AuthToken = authResponse.jwtAccessToken;
                await SecureStorage.SetAsync("AuthToken", AuthToken);
                await SecureStorage.SetAsync("AccountVerified", accountVerified.ToString());
                TokenExpireDateTime = DateTime.UtcNow.AddSeconds(authResponse.expiresIn);
                await SecureStorage.SetAsync(TokenExpireDateTimeKey, TokenExpireDateTime.ToString("u"));
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(SaveCredentialsAsync));
            }
        }

        /// <summary>
        /// Reads storage synchronously on every access rather than caching the value. A storage
        /// failure is logged and returns an empty string.
        /// </summary>
        public string BPID
        {
            get
            {
                try
                {
                    return SecureStorage.GetAsync(BPIDKey).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, GetType(), BPIDKey);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Only the exact string "True", which bool.ToString() produces for true, counts. A missing
        /// key, "False" or a read error all give false.
        /// </summary>
        public bool RequiresSecurityQuestion
        {
            get
            {
                try
                {
                    var status = SecureStorage.GetAsync(QuestionStatusKey).GetAwaiter().GetResult();

                    if (status == "True")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, GetType(), nameof(RequiresSecurityQuestion));
                    return false;
                }
            }
        }

        /// <summary>
        /// Same parsing rule as RequiresSecurityQuestion, reading the flag that
        /// SaveRequiredEmailVerificationAsync writes.
        /// </summary>
        public bool RequiresEmailVerification
        {
            get
            {
                try
                {
                    var status = SecureStorage.GetAsync(RequiresEmailVerificationKey).GetAwaiter().GetResult();

                    if (status == "True")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, GetType(), RequiresEmailVerificationKey);
                    return false;
                }
            }
        }

        /// <summary>
        /// Blocks until the write finishes so callers can read the status immediately afterwards.
        /// Errors are logged and swallowed.
        /// </summary>
        public void SaveSecurityQuestionStatus(bool existingSecurityQuestionStatus)
        {

            try
            {
                SecureStorage.SetAsync(QuestionStatusKey, existingSecurityQuestionStatus.ToString())
                    .GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(SaveSecurityQuestionStatus));

            }
        }


        /// <summary>
        /// The key does not include the user name, so there is a single BPID slot and each save
        /// overwrites the previous user's value.
        /// </summary>
        public void SaveBPID(string userName, string bpid)
        {
            try
            {
                SecureStorage.SetAsync(BPIDKey, bpid)
                    .GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(SaveBPID));

            }
        }

        /// <summary>
        /// Clears the in-memory values and then removes every SecureStorage entry, including the
        /// BPID, the question status and the email-verification flag, not just the tokens.
        /// </summary>
        public void DeleteCredentials()
        {
            try
            {
                UserName = null;
                RefreshToken = null;
                AuthToken = null;
                TokenExpireDateTime = DateTime.MinValue;
                SecureStorage.RemoveAll();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(DeleteCredentials));
            }
        }

        /// <summary>
        /// Checks only the in-memory values loaded or saved by this instance and does not re-read
        /// storage. It also needs a refresh token, so an access token alone counts as no
        /// credentials.
        /// </summary>
        public bool DoCredentialsExist
        {
            get
            {
                try
                {
                    return !string.IsNullOrWhiteSpace(RefreshToken) && !string.IsNullOrWhiteSpace(AuthToken);
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, GetType(), nameof(DoCredentialsExist));
                    return false;
                }
            }
        }
    }
}
