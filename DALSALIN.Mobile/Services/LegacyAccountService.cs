/*
 * Fetches account, billing, payment and usage data from the older API by joining GlobalSetting
 * endpoints, version strings and account numbers into URLs, and returns the responses as model
 * types with no mapping step. Most reads go through the injected IRequestProvider with a useCache
 * flag. PDF and insert downloads instead use this class's own DownloadAsync, which opens a fresh
 * HttpClient carrying the current auth token from the credentials service. The payment token calls
 * use the same microservice endpoints as AccountService. ClearPreviousUserSession wipes the
 * provider cache, stored settings, several view models and the AppSession collections.
 */
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public class LegacyAccountService
    {
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// Resolved through App.Locator on every access, so it always refers to the locator's
        /// current settings object.
        /// </summary>
        protected IAppSettings Settings => App.Locator.Settings;

        public LegacyAccountService(IRequestProvider requestProvider)
        {
            this._requestProvider = requestProvider;
        }

        public async Task<CustomerNameResponse> GetCustomerNameAsync(string token, bool useCache = true)
        {
            // Endpoint and version are joined with no separator, so the configured strings must
            // already fit together.
            var customerNameEndpoint = new UriBuilder(GlobalSetting.Instance.CustomerNameEndpoint + GlobalSetting.Instance.Auth_LegacyAPIVersion);
            var urlToCall = customerNameEndpoint.ToString();
            return await _requestProvider.GetAsync<CustomerNameResponse>(urlToCall, useCache);
        }

        public async Task<AccountsResponse> GetAcountsAsync(string authToken, bool useCache = true)
        {
            var accountsEndpoint = new UriBuilder(GlobalSetting.Instance.AccountsEndPoint + GlobalSetting.Instance.AccountInformationAPIVersion);
            var urlToCall = accountsEndpoint.ToString();
            return await _requestProvider.GetAsync<AccountsResponse>(urlToCall, useCache);
        }

        public async Task<AccountInfo> GetAccountDetailsAsync(string accountNumber, string token, bool useCache = true)
        {
            var billingEndpoint = new UriBuilder(GlobalSetting.Instance.AccountDetailsEndPoint + GlobalSetting.Instance.AccountInformationAPIVersion + "/" + accountNumber);
            return await _requestProvider.GetAsync<AccountInfo>(billingEndpoint.ToString(), useCache);
        }

        public async Task<List<LegacyUsagePoint>> GetUsagePoints(string accountNo, string serviceType = null, bool useCache = true)
        {
            // No API version is added, and serviceType has no effect on this request.
            var usagePointsEndpoint = new UriBuilder(GlobalSetting.Instance.AccountUsagePointsEndPoint + "/" + accountNo);
            return await _requestProvider.GetAsync<List<LegacyUsagePoint>>(usagePointsEndpoint.ToString(), useCache);
        }

        public async Task<List<Statement>> GetBillingHistoryAsync(string accountNumber, int maxCount, string token, bool useCache = true)
        {
            // A maxCount of 0 interpolates null, which adds nothing; 5 produces
            // .../Statement?maxCount=5, and a negative value is sent as it is.
            var billingEndpoint = new UriBuilder(GlobalSetting.Instance.AccountDetailsEndPoint + GlobalSetting.Instance.AccountInformationAPIVersion + "/" + accountNumber + "/" + "Statement" + $"{ (maxCount == 0 ? null : $"?maxCount={ maxCount }") }");
            return await _requestProvider.GetAsync<List<Statement>>(billingEndpoint.ToString(), useCache);
        }

        public async Task<List<Payment>> GetPaymentHistoryAsync(string accountNumber, int maxCount, string token, bool useCache = true)
        {
            var paymentEndpoint = new UriBuilder(GlobalSetting.Instance.AccountDetailsEndPoint + GlobalSetting.Instance.AccountInformationAPIVersion + "/" + accountNumber + "/" + "Payment" + $"{ (maxCount == 0 ? null : $"?maxCount={ maxCount }") }");
            return await _requestProvider.GetAsync<List<Payment>>(paymentEndpoint.ToString(), useCache);
        }

        public async Task<bool> DownloadViewBillPDF(string downloadToFilePath, string accountNumber, string statmentNumber, DateTime statementDate, DocumentType documentType)
        {
            // Formatting with hyphens and then removing them leaves eight digits in year, month,
            // day order, taken from the local date with no UTC conversion.
            var date = statementDate.ToString("yyyy'-'MM'-'dd").Replace("-", "");
            var uri = new UriBuilder(GlobalSetting.Instance.AccountDetailsEndPoint + GlobalSetting.Instance.AccountInformationAPIVersion + "/" + accountNumber + "/" + statmentNumber + "/"
                + date + "/" + "StatementPdf");
            // The file is fetched with this class's own client and the current auth token,
            // bypassing the provider.
            return await DownloadAsync(uri.Uri, downloadToFilePath, App.Locator.CredentialsService.AuthToken);
        }

        public async Task<bool> DownloadBillInsertPDF(string downloadToFilePath, string accountNumber, DateTime statementDate, bool useCache = true)
        {
            string formattedDate = statementDate.ToString("yyyy'-'MM");
            // Only year and month fill the insert template, so every statement in one month gets
            // the same insert.
            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.BillInsertEndPoint_LegacyAPI, formattedDate));
            return await DownloadAsync(uri.Uri, downloadToFilePath, App.Locator.CredentialsService.AuthToken);

        }

        public async Task<PaymentTokenResponse> GetPaymentTokenAsync(List<string> contractAccountIds, string selectedAccount)
        {
            var uri = new UriBuilder(string.Format("{0}/{1}/", GlobalSetting.Instance.PaymentHistoryEndpoint_MicroAPI, "paymentToken"));
            var paymentTokenRequest = new PaymentTokenRequest(contractAccountIds, selectedAccount);
            return await _requestProvider.PostAsync<PaymentTokenResponse>(uri.ToString(), paymentTokenRequest);
        }

        public async Task<PaymentTokenResponse> GetGuestPaymentTokenAsync(string accountNumber, string zipcode, string sessionId, string transactionId)
        {
            var uri = new UriBuilder(string.Format("{0}/{1}/", GlobalSetting.Instance.PaymentHistoryEndpoint_MicroAPI, "guestPaymentToken"));
            var paymentTokenRequest = new PaymentGuestTokenRequest(accountNumber, zipcode, sessionId, transactionId);
            return await _requestProvider.PostAsyncUnauth<PaymentTokenResponse>(uri.ToString(), paymentTokenRequest);
        }

        public async Task<BillPay> GetPayBillUrl(string accountNumber, bool useCache = true)
        {
            var uri = new UriBuilder(string.Format("{0}{1}/{2}/{3}", GlobalSetting.Instance.AccountDetailsEndPoint, GlobalSetting.Instance.AccountInformationAPIVersion, accountNumber, "Billmatrix"));
            return await _requestProvider.GetAsync<BillPay>(uri.ToString(), useCache);
        }

        /// <summary>
        /// Returns true only when the request succeeds and the whole body is copied to the file; a
        /// non-success status returns false before any file is opened.
        /// </summary>
        public async Task<bool> DownloadAsync(Uri requestUri, string filename, string token)
        {
            try
            {

                // A new client is created for each download and disposed when it finishes.
                using (HttpClient httpClient = CreateHttpClient(token))
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, requestUri))
                    {
                        using (var response = await httpClient.SendAsync(request))
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                return false;
                            }
                            // FileMode.Create overwrites an existing file; the 8 MiB buffer and
                            // async flag let the copy run with large asynchronous writes while
                            // FileShare.Read lets other readers open the file.
                            using (System.IO.Stream contentStream = await response.Content.ReadAsStreamAsync(), fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read, 8388608, true))
                            {
                                await contentStream.CopyToAsync(fileStream);
                            }
                        }


                        return true;

                    }

                }
            }
            catch (Exception e)
            {
                // Network, stream and file errors are all logged and turned into false, so callers
                // never see the exception.
                App.Telemetry.Error(e, GetType(), "DownloadAsync");
                return false;
            }

        }

        private static HttpClient CreateHttpClient(string token = "")
        {
            var httpClient = new HttpClient();
            // Every request made with this client asks for JSON, including the PDF downloads.
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The auth header is added only for a non-empty token, so the default empty argument
            // yields an unauthenticated client.
            if (!string.IsNullOrEmpty(token))
            {
                httpClient.DefaultRequestHeaders.Add("DalsalinAuthToken", token);
            }

            return httpClient;
        }

        public void ClearCache()
        {
            _requestProvider.ClearCache();
        }

        /// <summary>
        /// Resets cached data and shared app state for the previous user in a fixed order: provider
        /// cache, stored settings, view models, then AppSession.
        /// </summary>
        private void ClearPreviousUserSession()
        {
            ClearCache();
            Settings.LastViewedContractAccount = string.Empty;
            Settings.UserFullName = string.Empty;
            // If one reset throws, the rest of this block is skipped, but the error is logged and
            // the AppSession clearing below still runs.
            try
            {
                App.Locator.Helper.DeleteAllStatements();
                App.Locator.AccountInformationViewModel.ResetPage(string.Empty);
                App.Locator.BillingAndPaymentViewModel.ResetPage(string.Empty);
                App.Locator.DetailedBillViewModel.ResetPage();
                App.Locator.DetailedBillViewModel.ClearBillSummary();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ClearPreviousUserSession");
            }
            AppSession.Accounts.Clear();
            AppSession.ActiveOutagesNotifications.Clear();
            AppSession.OutageStatusList.Clear();
            AppSession.UsagePoints.Clear();
            AppSession.UserDeletedNotifications.Clear();
            AppSession.ServiceNotification = string.Empty;
            AppSession.IsUserDeletedLatePaymentAlert = false;
        }
    }
}
