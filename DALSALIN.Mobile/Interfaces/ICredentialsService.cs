/*
 * Declares storage of the signed-in user's credentials: user name, auth and refresh tokens, token
 * expiry, BPID and two follow-up flags. SaveCredentialsAsync takes an AuthResponse, and
 * DoCredentialsExist reports whether anything is stored.
 */
using System;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Interfaces
{
    public interface ICredentialsService
    {
        string UserName { get; }
        string AuthToken { get; }
        string RefreshToken { get; }
        DateTime TokenExpireDateTime { get; }
        string BPID { get; }

        Task SaveCredentialsAsync(
            string userName,
            AuthResponse authResponse,
            bool accountVerified = false);

        Task SaveRequiredEmailVerificationAsync(
            bool requiresEmailVerification);

        bool RequiresEmailVerification { get; }
        bool RequiresSecurityQuestion { get; }

        void SaveSecurityQuestionStatus(bool existingSecurityQuestionStatus);

        /// <summary>
        /// BPID is saved against a user name, separately from SaveCredentialsAsync.
        /// </summary>
        void SaveBPID(string userName, string bpid);

        void DeleteCredentials();

        bool DoCredentialsExist
        {
            get;
        }
    }
}
