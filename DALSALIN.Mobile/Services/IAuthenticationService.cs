/*
 * Declares sign-in and account security calls: full and simple sign-in, token refresh, auth
 * response retrieval, forgotten username and password, and password reset. It also covers
 * sessions, security questions, username updates, SAML for the selected contract account, email
 * verification, session state flags and log out. Methods ending in _Micro sit beside similarly
 * named ones, such as ForgetPassword and ForgetPassword_Micro, which take different parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Services
{
    public interface IAuthenticationService
    {
        Task<bool> MainSignIn(string userName, string password);

        Task<bool> RefreshAuthToken(string userName, string password);

        Task<Models.AuthResponse> GetAuthResponse(string userName, string password);

        Task<bool> ForgetUsername(string email);

        Task<bool> ForgetPassword(string username, string email);

        Task<bool> ResetPassword(string currentPassword, string newPassword, string token);

        /// <summary>
        /// Takes the OS type and app version, and useCache defaults to false here.
        /// </summary>
        Task<string> GetSession(string osType, string appVersion, bool useCache = false);

        Task<SecurityQuestionsLegacyResponse> GetSecurityQuestionsAsync();

        int SessionTimeLeft { get; }

        /// <summary>
        /// Simple sign in using username and password in microservices
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        Task<string> SimpleSignIn(string userName, string password);

        Task<bool> ForgetPassword_Micro(string username);

        Task<UsernameUpdateResponse> UpdateUsername_Micro(string newUsername, string currentPassword);

        Task<SelectedSecurityQuestionResponse> GetSelectedSecurityQuestion_Micro(bool useCache = true);

        Task<UpdateSecurityQuestionResponse>
            UpdateSelectedSecurityQuestion_Micro(int sequence, string question, string answer);

        /// <summary>
        /// Takes the selected contract account, a full name and the list of account numbers.
        /// </summary>
        Task<oPowerSAMLResponse> GetOPowerSAML(string selectedContractAccountId, string fullName,
            List<string> accountNumbers);
        Task<UpdateSecurityQuestionResponse> SetUpSecurityQuestion_Micro(List<UpdateSecurityModel> updateSecurityModel);
        Task<bool> StartEmailVerification(string emailAddress);
        void ClearSession();
        bool IsAuthenticated { get; }
        bool isSessionExpired { get; }
        void LogOut();
    }
}
