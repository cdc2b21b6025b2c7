/*
 * Implements sign-in, session lookup, password and username recovery, and security-question calls
 * against the legacy API, mirroring the method set of AuthenticationService. Every request goes
 * through the injected request provider, with endpoints built from GlobalSetting plus the legacy
 * auth version where needed. A successful sign-in may store the returned token through
 * CredentialsService. When the user changes, it also wipes the previous user's cached data with
 * ClearPreviousUserSession. Refresh and logout are not handled here.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Services
{
    public class LegacyAuthenticationService
    {
        private readonly IRequestProvider _requestProvider;
        protected IAppSettings Settings => App.Locator.Settings;

        public void ClearCache()
        {
            _requestProvider.ClearCache();
        }

        /// <summary>
        /// Resets the previous user's cache, settings, view models and static AppSession
        /// collections. The view-model resets are inside the try so their failure is logged and the
        /// collection clears still run.
        /// </summary>
        private void ClearPreviousUserSession()
        {
            ClearCache();
            Settings.LastViewedContractAccount = string.Empty;
            Settings.UserFullName = string.Empty;
            try
            {
                App.Locator.Helper.DeleteAllStatements();
                App.Locator.AccountInformationViewModel.ResetPage(string.Empty);
                App.Locator.BillingAndPaymentViewModel.ResetPage(string.Empty);
                App.Locator.DetailedBillViewModel.ResetPage();
                App.Locator.DetailedBillViewModel.ClearBillSummary();
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(ClearPreviousUserSession));
            }

            //Reset statics which are holding values from prev session
            AppSession.Accounts.Clear();
            AppSession.ActiveOutagesNotifications.Clear();
            AppSession.OutageStatusList.Clear();
            AppSession.UsagePoints.Clear();
            AppSession.UserDeletedNotifications.Clear();
            AppSession.ServiceNotification = string.Empty;
            AppSession.IsUserDeletedLatePaymentAlert = false;

        }


        public LegacyAuthenticationService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// The legacy endpoint returns the token as a plain string, and any non-empty string counts
        /// as success.
        /// </summary>
        public async Task<bool> MainSignIn(string userName, string password)
        {
            AuthenticationLegacyRequest _request = new AuthenticationLegacyRequest();
            _request.Username = userName;
            _request.Password = password;
            var legacyMobileSignInPath = $"{GlobalSetting.Instance.SignInEndPoint_LegacyAPI}{GlobalSetting.Instance.Auth_LegacyAPIVersion}";
            var uri = new UriBuilder(legacyMobileSignInPath).ToString();

            var response = await _requestProvider.SignInAsync<string>(uri, _request);

            if (!string.IsNullOrEmpty(response))
            {
                //for Legacy
                if (!App.Locator.CredentialsService.DoCredentialsExist)
                {
                    var fakeAuth = new AuthResponse
                    {
                        jwtAccessToken = response,
                        refreshToken = null,
                        expiresIn = 1800
                    };
                    await App.Locator.CredentialsService.SaveCredentialsAsync(userName, fakeAuth);
                }

                // Unlike the micro sign-in, only a change of user triggers the reset; the app
                // version is not checked.
                if (Settings.UserName != userName)
                {
                    Settings.UserName = userName;
                    ClearPreviousUserSession();
                }

                return true;
            }
            return false;

        }



        /// <summary>
        /// Caching is on by default here, and the response body is returned directly as the session
        /// string.
        /// </summary>
        public async Task<string> GetSession(string osType, string appVersion, bool useCache = true)
        {
            string url = $"{GlobalSetting.Instance.SessionEndPoint_LegacyAPI}/{osType}/{appVersion}";

            var uri = new UriBuilder(url).ToString();

            var data = await _requestProvider.GetAsync<string>(uri, useCache);

            return data;
        }


        /// <summary>
        /// The result is the boolean from the provider's no-content post, sent with the email
        /// address as the only field.
        /// </summary>
        public async Task<bool> ForgetUsername(string email)
        {
            AuthenticationLegacyRequest _request = new AuthenticationLegacyRequest();
            _request.EmailAddress = email;
            var url = $"{GlobalSetting.Instance.ForgotUsernameEndPoint_LegacyAPI}";
            var uri = new UriBuilder(url).ToString();

            var data = await _requestProvider.NoContentReturningPostAsync(uri, _request);

            return data;
        }


        /// <summary>
        /// Both username and email go in the body, posted to the forgot-password endpoint with the
        /// legacy version appended.
        /// </summary>
        public async Task<bool> ForgetPassword(string username, string email)
        {
            AuthenticationLegacyRequest _request = new AuthenticationLegacyRequest();
            _request.EmailAddress = email;
            _request.Username = username;

            var url = $"{GlobalSetting.Instance.ForgotPasswordEndPoint}{GlobalSetting.Instance.Auth_LegacyAPIVersion}";
            var uri = new UriBuilder(url).ToString();

            var data = await _requestProvider.NoContentReturningPostAsync(uri, _request);

            return data;
        }


        public async Task<bool> ResetPassword(string currentPassword, string newPassword, string token)
        {

            var microUrl = $"{GlobalSetting.Instance.UpdatePasswordEndPoint_LegacyAPI}";
            var uri = new UriBuilder(microUrl).ToString();

            var request = new UpdatePasswordRequest
            {
                OldPassword = currentPassword,
                NewPassword = newPassword,
            };

            var result = await _requestProvider.PostAsync<string>(uri, request);

            // response string will be empty string if succeeded  or it will contain the error message
            return string.IsNullOrEmpty(result);
        }
        /// <summary>
        /// Already fetched in the legacy shape, with caching on, so no mapping step is needed.
        /// </summary>
        public async Task<SecurityQuestionsLegacyResponse> GetSecurityQuestionsAsync()
        {

            var microUrl = $"{GlobalSetting.Instance.SecurityQuestionsEndPoint_LegacyAPI}";
            var uri = new UriBuilder(microUrl).ToString();

            var response = await _requestProvider.GetAsync<SecurityQuestionsLegacyResponse>(uri, true);

            return response;
        }

        /// <summary>
        /// Returns the token string or an empty string, without saving credentials or touching the
        /// session.
        /// </summary>
        public async Task<string> SimpleSignIn(string userName, string password)
        {

            AuthenticationLegacyRequest _request = new AuthenticationLegacyRequest();
            _request.Username = userName;
            _request.Password = password;
            var legacyMobileSignInPath = $"{GlobalSetting.Instance.SignInEndPoint_LegacyAPI}{GlobalSetting.Instance.Auth_LegacyAPIVersion}";
            var uri = new UriBuilder(legacyMobileSignInPath).ToString();
            var response = await _requestProvider.SignInAsync<string>(uri, _request);

            if (!string.IsNullOrEmpty(response))
            {
                return response;
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Calls the micro endpoint with the username appended and an empty-string body, returning
        /// the provider's no-content result.
        /// </summary>
        public async Task<bool> ForgetPassword_Micro(string username)
        {

            var microSignIn_ForgotPasswordEndPoint = $"{GlobalSetting.Instance.ForgotPasswordEndPoint_MicroAPI + username}";
            var uri = new UriBuilder(microSignIn_ForgotPasswordEndPoint).ToString();

            var response = await _requestProvider.NoContentReturningPostAsync(uri, "");
            return response;
        }
    }
}
