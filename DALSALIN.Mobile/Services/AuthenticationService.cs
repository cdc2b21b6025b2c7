/*
 * Handles account authentication against the micro API: sign-in, session IDs, username and
 * password recovery, security questions, token refresh, logout and the SAML request. Each call
 * builds a request DTO and an endpoint from GlobalSetting, then hands the HTTP work to the
 * injected request provider. The one exception is token refresh, which uses its own HttpClient.
 * Sign-in and refresh persist tokens through App.Locator.CredentialsService, whose values
 * IsAuthenticated, SessionTimeLeft and isSessionExpired read back. Sign-in and logout both funnel
 * into ClearSession, which resets cached data, settings, view models and the static AppSession
 * collections. This keeps one user's data from surviving into another user's session.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Utilities;
using Xamarin.Auth;
using Xamarin.Forms;




namespace DALSALIN.Mobile.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IRequestProvider _requestProvider;
        protected IHelper helper;
        /// <summary>
        /// Starts as an already-completed task, so the first RefreshAuthToken call always launches
        /// a real refresh. Afterwards it holds the latest refresh, which concurrent callers share.
        /// </summary>
        private Task<bool> _refreshTask = Task.FromResult(false);

        protected IAppSettings Settings => App.Locator.Settings;



        public AuthenticationService(IRequestProvider requestProvider, IHelper helper)
        {
            this.helper = helper;
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// Posts the credentials and returns the raw response without saving anything. The
        /// provider's PostAsync is used here, whereas MainSignIn uses PostAsyncUnauth.
        /// </summary>
        public async Task<AuthResponse> GetAuthResponse(string userName, string password)
        {
            AuthenticationRequest _request = new AuthenticationRequest();
            _request.Username = userName;
            _request.Password = password;
            var microSignInEndpoint = $"{GlobalSetting.Instance.SignInEndPoint_MicroAPI}";
            var uri = new UriBuilder(microSignInEndpoint).ToString();
            AuthResponse response = await _requestProvider.PostAsync<AuthResponse>(uri, _request);
            return response;
        }

        /// <summary>
        /// Returns true only when the response carries a non-empty access token; a null response or
        /// a missing token gives false. On success the credentials are saved before any other step,
        /// so the token is stored before the BP id is derived from it.
        /// </summary>
        public async Task<bool> MainSignIn(string userName, string password)
        {
            // Blank input short-circuits to false without a network call.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return false;

            AuthenticationRequest _request = new AuthenticationRequest();
            _request.Username = userName;
            _request.Password = password;
            var microSignInEndpoint = $"{GlobalSetting.Instance.SignInEndPoint_MicroAPI}";
            var uri = new UriBuilder(microSignInEndpoint).ToString();
            var response = await _requestProvider.PostAsyncUnauth<AuthResponse>(uri, _request);

            if (response != null && !string.IsNullOrEmpty(response.jwtAccessToken))
            {

                await App.Locator.CredentialsService.SaveCredentialsAsync(userName, response);

                // The feature toggle decides which single follow-up flag is persisted: the
                // email-verification requirement when enabled, otherwise the security-question
                // status.
                if (FeatureToggle.Features.EmailVerification.Enabled)
                {
                    await App.Locator.CredentialsService.SaveRequiredEmailVerificationAsync(response.requiresEmailVerification);
                }
                else
                {
                    App.Locator.CredentialsService.SaveSecurityQuestionStatus(response.requiresSecurityQuestion);
                }

                // Runs the token parsing and the session reset off the calling thread. The method
                // still awaits it, so true is returned only after the reset has finished.
                await Task.Run(() => {

                    var bpId = App.Locator.Helper.GetBPId(response.jwtAccessToken);
                    if (!string.IsNullOrEmpty(bpId))
                    {
                        App.Locator.CredentialsService.SaveBPID(userName, bpId);
                    }

                    // The session is cleared on a first run, after an app upgrade, or when a
                    // different user signs in. For example, if the same user signs in with the
                    // stored version equal to the device version, nothing is cleared. UserName is
                    // set before ClearSession and the version is stored after it, so the next
                    // sign-in by the same user on the same build skips the reset.
                    if (IsVersionUpdated() || Settings.UserName != userName)
                    {
                        Settings.UserName = userName;
                        ClearSession();
                        Settings.AppVersionInFullFormat = Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion();
                    }

                });

                return true;
            }

            return false;

        }

        /// <summary>
        /// Sends only the email. The result is the response's success flag, or false when no
        /// response comes back.
        /// </summary>
        public async Task<bool> ForgetUsername(string email)
        {
            AuthenticationRequest _request = new AuthenticationRequest();
            _request.Email = email;
            var microSignIn_ForgotPasswordEndPoint = $"{GlobalSetting.Instance.ForgotUsernameEndPoint_MicroAPI}";
            var uri = new UriBuilder(microSignIn_ForgotPasswordEndPoint).ToString();

            var response = await _requestProvider.PostAsync<ForgotUsernameResponse>(uri, _request);

            return response != null ? response.success : false;
        }


        /// <summary>
        /// Only the username is sent, appended directly to the end of the endpoint string with no
        /// separator added; the email argument is not placed in the request.
        /// </summary>
        public async Task<bool> ForgetPassword(string username, string email)
        {

            var microSignIn_ForgotPasswordEndPoint = $"{GlobalSetting.Instance.ForgotPasswordEndPoint_MicroAPI + username}";
            var uri = new UriBuilder(microSignIn_ForgotPasswordEndPoint).ToString();

            var response = await _requestProvider.PostAsync<ForgotPasswordResponse>(uri);
            return response != null ? response.success : false;
        }


        /// <summary>
        /// Posts old and new passwords and returns the boolean the provider deserializes from the
        /// response. The token argument is not used in this body.
        /// </summary>
        public async Task<bool> ResetPassword(string oldPassword, string newPassword, string token)
        {
            var microUrl = $"{GlobalSetting.Instance.UpdatePasswordEndPoint_MicroAPI}";
            var uri = new UriBuilder(microUrl).ToString();

            var request = new UpdatePasswordRequest
            {
                OldPassword = oldPassword,
                NewPassword = newPassword,
            };

            var response = await _requestProvider.PostAsync<bool>(uri, request);

            return response;
        }

        //Get new session ID
        public async Task<string> GetSession(string osType, string appVersion, bool useCache = false)
        {

            // OS type and app version become path segments. For example, "iOS" and "2.1.0" give
            // ".../iOS/2.1.0".
            var microUrl = $"{GlobalSetting.Instance.SessionEndPoint_MicroAPI}/{osType}/{appVersion}";

            var uri = new UriBuilder(microUrl).ToString();

            var response = await _requestProvider.GetAsync<SessionIdResponse>(uri, useCache);

            // A null response yields a null session id rather than an exception.
            return response?.sessionId;
        }


        public async Task<SecurityQuestionsLegacyResponse> GetSecurityQuestionsAsync()
        {

            var microUrl = $"{GlobalSetting.Instance.SecurityQuestionsEndPoint_MicroAPI}";
            var uri = new UriBuilder(microUrl).ToString();

            // The list is requested with caching on and converted to the legacy response shape.
            // Callers therefore get the same type that LegacyAuthenticationService returns.
            var response = MicroAPIToLegacyMapper.Map(await _requestProvider.GetAsync<SecurityQuestionsResponse>(uri, true));

            return response;
        }

        public void ClearCache()
        {
            _requestProvider.ClearCache();
        }

        /// <summary>
        /// Resets everything tied to the current user while leaving the stored credentials and
        /// Settings.UserName untouched. MainSignIn relies on this when it switches users.
        /// </summary>
        public void ClearSession()
        {
            ClearCache();
            Settings.LastViewedContractAccount = string.Empty;
            App.Locator.AppManager.IsUserNavigatingThroughSpecificContractAccount = false; // resetting for other user.
            // Nulling the cached fetch tasks forces the next screen to start fresh account and
            // usage-point fetches instead of awaiting the previous user's.
            App.Locator.AppManager.AccountsFetchingTaskAsync = null;
     
            App.Locator.AppManager.UsagePointsFetchingForSpecificContractAccountTaskAsync = null;
            Settings.UserFullName = string.Empty;
            // The view-model resets sit inside the try so that a failure there is logged and the
            // static AppSession clears below still run.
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
                App.Telemetry.Error(e, GetType(), nameof(ClearSession));
            }

            //Reset statics which are holding values from prev session
            AppSession.Accounts?.Clear();
            AppSession.ActiveOutagesNotifications.Clear();
            AppSession.OutageStatusList.Clear();
            AppSession.UsagePoints.Clear();
            AppSession.UserDeletedNotifications.Clear();
            AppSession.ServiceNotification = string.Empty;
            AppSession.IsUserDeletedLatePaymentAlert = false;

        }


        #region Micro Calls


        /// <summary>
        /// Returns the access token on success and an empty string otherwise. Unlike MainSignIn,
        /// nothing is saved and no session state changes.
        /// </summary>
        public async Task<string> SimpleSignIn(string userName, string password)
        {
            AuthenticationRequest _request = new AuthenticationRequest();
            _request.Username = userName;
            _request.Password = password;
            var microSignInEndpoint = $"{GlobalSetting.Instance.SignInEndPoint_MicroAPI}";
            var uri = new UriBuilder($"{microSignInEndpoint}").ToString();

            var response = await _requestProvider.PostAsync<AuthResponse>(uri, _request);

            if (response != null && !string.IsNullOrEmpty(response.jwtAccessToken))
            {
                return response.jwtAccessToken;
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Same request as ForgetPassword without the unused email argument: the username is
        /// appended to the endpoint and the success flag returned.
        /// </summary>
        public async Task<bool> ForgetPassword_Micro(string username)
        {
            var microSignIn_ForgotPasswordEndPoint = $"{GlobalSetting.Instance.ForgotPasswordEndPoint_MicroAPI + username}";
            var uri = new UriBuilder(microSignIn_ForgotPasswordEndPoint).ToString();

            var response = await _requestProvider.PostAsync<ForgotPasswordResponse>(uri);
            return response != null ? response.success : false;
        }

        public async Task<UsernameUpdateResponse> UpdateUsername_Micro(string newUsername,
                                            string currentPassword)
        {

            UpdateUsernameRequest _request = new UpdateUsernameRequest();
            _request.NewUsername = newUsername;
            _request.Password = currentPassword;

            var microUsernameUpdate = $"{GlobalSetting.Instance.UpdateUsernameEndPoint_MicroAPI}";
            var uri = new UriBuilder($"{microUsernameUpdate}").ToString();
            var response = await _requestProvider.PostAsync<UsernameUpdateResponse>(uri, _request);

            return response;
        }
        /// <summary>
        /// Caching is on by default, so repeated reads may return the earlier response unless the
        /// caller passes false.
        /// </summary>
        public async Task<SelectedSecurityQuestionResponse> GetSelectedSecurityQuestion_Micro(bool useCache = true)
        {
            var microAPI_SelectSecurityAPI = $"{GlobalSetting.Instance.UserSelectedSecurityQuestionEndPoint_MicroAPI}";
            var uri = new UriBuilder(microAPI_SelectSecurityAPI).ToString();
            var response = await _requestProvider.GetAsync<SelectedSecurityQuestionResponse>(uri, useCache);
            return response;
        }
        /// <summary>
        /// Changes one question by sending a single-item list with a PUT to the same endpoint that
        /// SetUpSecurityQuestion_Micro posts to.
        /// </summary>
        public async Task<UpdateSecurityQuestionResponse> UpdateSelectedSecurityQuestion_Micro(int sequence, string question, string answer)
        {
            UpdateSelectedSecurityRequest _request = new UpdateSelectedSecurityRequest();
            _request.request = new List<UpdateSecurityModel>
            {
                new UpdateSecurityModel(){
                    sequence=sequence,
                    question=question,
                    answer=answer
                }
            };
            var microAPI_SelectSecurityAPI = $"{GlobalSetting.Instance.UserSelectedSecurityQuestionEndPoint_MicroAPI}";
            var uri = new UriBuilder(microAPI_SelectSecurityAPI).ToString();
            var response = await _requestProvider.PutAsync<UpdateSecurityQuestionResponse>(uri, _request);

            return response;

        }

        /// <summary>
        /// Sends the caller's whole list, replacing the empty list created just above, with update
        /// set to true via POST rather than PUT.
        /// </summary>
        public async Task<UpdateSecurityQuestionResponse> SetUpSecurityQuestion_Micro(List<UpdateSecurityModel> updateSecurityModelrequest)
        {
            UpdateSelectedSecurityRequest _request = new UpdateSelectedSecurityRequest();
            _request.request = new List<UpdateSecurityModel>();
            _request.request = updateSecurityModelrequest;
            _request.update = true;
            var microAPI_SelectSecurityAPI = $"{GlobalSetting.Instance.UserSelectedSecurityQuestionEndPoint_MicroAPI}";
            var uri = new UriBuilder(microAPI_SelectSecurityAPI).ToString();
            var response = await _requestProvider.PostAsync<UpdateSecurityQuestionResponse>(uri, _request);

            return response;
        }
        #endregion


        #region Refresh Token

        /// <summary>
        /// The type pattern also guards against a null credentials service. Both tokens must be
        /// non-blank, so a credential set with no refresh token counts as not authenticated.
        /// </summary>
        public bool IsAuthenticated => App.Locator.CredentialsService is ICredentialsService credentialsService && !string.IsNullOrWhiteSpace(credentialsService.AuthToken) && !string.IsNullOrWhiteSpace(credentialsService.RefreshToken);

        /// <summary>
        /// Whole minutes until expiry, truncated and never negative. For example, 10.7 minutes left
        /// gives 10, and an expiry in the past gives 0.
        /// </summary>
        public int SessionTimeLeft => (int)Math.Max((App.Locator.CredentialsService.TokenExpireDateTime - DateTime.UtcNow).TotalMinutes, 0);
        /// <summary>
        /// With no stored credentials the expiry is DateTime.MinValue, so this reports expired.
        /// </summary>
        public bool isSessionExpired => App.Locator.CredentialsService.TokenExpireDateTime <= DateTime.UtcNow;
        /// <summary>
        /// Lets only one refresh be in flight at a time: while a refresh runs, every caller
        /// receives that same task. Arguments passed during that window are ignored.
        /// </summary>
        public Task<bool> RefreshAuthToken(string userName, string refreshToken)
        {
            if (_refreshTask.IsCompleted) _refreshTask = RefreshAuthTokenOnce(userName, refreshToken);
            return _refreshTask;
        }
        /// <summary>
        /// Returns false for a blank refresh token without any request. Every other failure path
        /// also returns false and broadcasts "LogOut" through MessagingCenter. Success overwrites
        /// the saved credentials and restarts the expiry clock.
        /// </summary>
        private async Task<bool> RefreshAuthTokenOnce(string userName, string refreshToken)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(refreshToken))
                {
                    return false;
                }

                // Users who did not opt into remember-me are routed to the
                // UnauthorizedAccessException handler, which logs them out without recording
                // telemetry.
                if (!App.Locator.Settings.IsOptedForRememberMe) throw new UnauthorizedAccessException();

                var url = $"{GlobalSetting.Instance.RefreshTokenEndPoint_MicroAPI}";

                var uri = new UriBuilder(url).ToString();

                // A dedicated client with a 15-second timeout is used here instead of the request
                // provider. A timeout surfaces as an exception and ends in the logout path.
                using (var httpClient = new HttpClient()
                {
                    Timeout = TimeSpan.FromSeconds(15),
                })
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Add("x-api-key", GlobalSetting.Instance.APIKeyHeaderValue);
                    httpClient.DefaultRequestHeaders.Add("request-channel", "Mob");

                    var refreshTokenRequest = new HttpRequestMessage(HttpMethod.Post, uri);

                    // The refresh token is sent as the Authorization header value exactly as
                    // stored, with no scheme prefix added.
                    refreshTokenRequest.Headers.Add("Authorization", refreshToken);

                    var refreshTokenResponse = await httpClient.SendAsync(refreshTokenRequest);

                    var refreshTokenResponseString = await refreshTokenResponse.Content.ReadAsStringAsync();

                    // Any non-2xx status becomes an exception carrying the status code and body,
                    // so it is logged before the logout message is sent.
                    if (!refreshTokenResponse.IsSuccessStatusCode)
                    {
                        throw new Exception($"Token refresh faild {uri} response: {(int)refreshTokenResponse.StatusCode} {refreshTokenResponseString}");
                    }

                    var authResponse = await Task.Run(() => JsonConvert.DeserializeObject<AuthResponse>(refreshTokenResponseString));

                    // The refresh token that was sent is written back into the response before
                    // saving, so it stays the stored refresh token.
                    authResponse.refreshToken = refreshToken;

                    await App.Locator.CredentialsService.SaveCredentialsAsync(userName, authResponse);

                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                MessagingCenter.Send<Application>(Application.Current, "LogOut"); // nothing should happen as UnauthorizedAccessException will show home login screen.
                return false;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(RefreshAuthToken));
                MessagingCenter.Send<Application>(Application.Current, "LogOut");
                return false;
            }
        }
        /// <summary>
        /// Posts the email to the verification endpoint. The response body is not read, so the
        /// method returns true once the post completes without throwing.
        /// </summary>
        public async Task<bool> StartEmailVerification(string emailAddress)
        {
            AuthenticationRequest _request = new AuthenticationRequest();
            _request.Email = emailAddress;
            var url = $"{GlobalSetting.Instance.VerifyEmailEndPoint_MicroAPI}";
            var uri = new UriBuilder(url).ToString();
            var response = await _requestProvider.PostAsync<string>(uri, _request);
            return true;
        }


        #endregion





        #region LogOut Methods

        /// <summary>
        /// Removes the stored credentials and remember-me, push and biometric flags before
        /// ClearSession runs. The injected helper's DeleteAllStatements is the last step, after the
        /// outage timer is unregistered and the pages are reset.
        /// </summary>
        public void LogOut()
        {
            App.Locator.AccountService.ClearCache(); //logout will not clear cache from home screen so doing it here
            AppSession.UserOutageMapEvents?.Clear();
            AppSession.UserDeletedNotifications?.Clear();
            AppSession.UsagePoints?.Clear();
            AppSession.Accounts?.Clear();

            //Clear any secure storage
            App.Locator.CredentialsService.DeleteCredentials();

            // Clear the SignIn status
            Settings.IsOptedForRememberMe = false;
            Settings.IsDeviceRegisteredForPush = false;
            Settings.IsBiometricAuthEnabled = false;

            App.Locator.SignInViewModel.DestinationNavInfo = null;
            Settings.UserName = string.Empty;
            Settings.IsUserNameUpdated = false;
            Settings.PendingEmailVerification = null;
            ClearSession();
            App.Locator.OutageNotificationsViewModel.UnRegisterOutagesNotificationsTimer();
            Settings.UserFullName = string.Empty;
            App.Locator.AccountInformationViewModel.ResetPage(string.Empty);
            App.Locator.BillingAndPaymentViewModel.ResetPage(string.Empty);
            App.Locator.DetailedBillViewModel.ResetPage();
            //Clear all the sqlite database
            helper.DeleteAllStatements();
        }


        #endregion


        #region oPower SSO


        /// <summary>
        /// Posts straight to the configured SAML endpoint string, without passing it through
        /// UriBuilder as the other calls do.
        /// </summary>
        public async Task<oPowerSAMLResponse> GetOPowerSAML(string selectedContractAccountId, string fullName, List<string> accountNumbers)
        {
            var request = new oPowerSAMLRequest
            {
                selectedAccountNumber = selectedContractAccountId.ToString(),
                fullName = fullName,
                accountNumbers = accountNumbers
            };

            var result = await _requestProvider.PostAsync<oPowerSAMLResponse>(GlobalSetting.Instance.oPowerSAMLEndPoint, request);

            return result;
        }

        /// <summary>
        /// Returns false only when a stored version exists and equals the device's app version. An
        /// empty stored value, such as on first run, returns true. A string that Version cannot
        /// parse also returns true. For example, "1.2.3" stored against a device "1.2.4" gives
        /// true.
        /// </summary>
        private bool IsVersionUpdated()
        {
            var defaultResult = true;
            try
            {
                if (string.IsNullOrEmpty(Settings.AppVersionInFullFormat))
                    return defaultResult;
                else
                {
                    var storedVersion = new Version(Settings.AppVersionInFullFormat);
                    var deviceVersion = new Version(Xamarin.Forms.DependencyService.Get<IDevicePlatform>().GetAppVersion());
                    return !storedVersion.Equals(deviceVersion);
                }

            }
            catch (Exception ex)
            {

            }
            return defaultResult;
        }

        #endregion
    }
}
