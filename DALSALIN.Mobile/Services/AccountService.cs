/*
 * Fetches account, billing, payment, usage, payment-arrangement and e-bill data by building URLs
 * from the GlobalSetting singleton and passing each request to the injected IRequestProvider,
 * which performs the GET, POST, PUT or download. Most read methods pass a useCache flag through to
 * the provider, and ClearCache asks the provider to drop what it holds. Several microservice
 * responses are turned into the app's model types by MicroAPIToLegacyMapper before returning.
 * Where a lookup returns null, some methods return an empty model and others return the null as
 * is. GetAccountDetailsAsync calls GetStatementDetailAsync so the account model carries the last
 * statement due date.
 */
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Every network call and cache clear in this class goes through this provider, so its
        /// caching and authentication apply to all of them.
        /// </summary>
        private readonly IRequestProvider requestProvider;

        public AccountService(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider;
        }

        /// <summary>
        /// Works in two steps: a JSON lookup returns the insert's download link, then the provider
        /// downloads that link to the given path.
        /// </summary>
        public async Task<bool> DownloadBillInsertPDF(string downloadToFilePath, string accountNumber, DateTime statementDate, bool useCache = true)
        {
            // 1. Get Insert Document PDF URL in JSON Response
            string formattedDate = statementDate.ToString("yyyy'-'MM");
            // The month string built just above keeps only year and month, so all statements in
            // one month share one insert; the API version and that month fill the configured
            // template's placeholders in that order.
            string insertDocumentURLEndPoint = string.Format(GlobalSetting.Instance.DocumentInsertEndpoint_MicroAPI, GlobalSetting.Instance.Account_MicroAPIVersion, formattedDate);
            var uri = new UriBuilder(insertDocumentURLEndPoint);
            // With useCache left true, a previously fetched link may be reused instead of asking
            // the server again.
            var responseInsertDocumentLinkResponse = await requestProvider.GetAsync<InsertDocumentLinkResponse>(uri.ToString(), useCache);

            // 2. Donwload the file from PDF URL using the Access Token
            if (responseInsertDocumentLinkResponse != null && !string.IsNullOrEmpty(responseInsertDocumentLinkResponse.insertDocumentLink))
            {
                // The link comes back as a full address from the server and is downloaded as
                // given.
                UriBuilder insertDocURLEndPoint = new UriBuilder(responseInsertDocumentLinkResponse.insertDocumentLink);
                return await requestProvider.DownloadAsync(insertDocURLEndPoint.Uri, downloadToFilePath);
            }
            else
            {
                // A null response or empty link returns false without attempting any download.
                return false;
            }
        }

        public async Task<bool> DownloadViewBillPDF(string downloadToFilePath, string accountNumber, string statmentNumber, DateTime statementDate, DocumentType documentType)
        {
            // The date is converted to UTC before formatting, so a local time near midnight can
            // produce a different day than the local calendar date.
            var formattedDate = statementDate.ToUniversalTime().ToString("yyyy'-'MM'-'dd");
            // The template's placeholders are filled in order with version, statement number, date
            // and account number.
            string downloadBillPDFEndPoint = string.Format(GlobalSetting.Instance.DocumentPDFEndpoint_MicroAPI, GlobalSetting.Instance.Account_MicroAPIVersion, statmentNumber, formattedDate, accountNumber);
            // The enum is written into the query by its member name, and the account number is
            // also sent as contractAccountId.
            downloadBillPDFEndPoint = string.Format("{0}?documentType={1}&contractAccountId={2}", downloadBillPDFEndPoint, documentType, accountNumber);
            var uri = new UriBuilder(downloadBillPDFEndPoint);
            return await requestProvider.DownloadAsync(uri.Uri, downloadToFilePath);
        }

        public async Task<List<Statement>> GetBillingHistoryAsync(string accountNumber, int maxCount, string token, bool useCache = true)
        {
            var lstStatementHistory = new List<Statement>();

            Helper _helper = new Helper();
            // The start date comes from Helper and is inserted into the query exactly as it
            // returns it.
            string today = _helper.GetTodayDate();
            // Produces endpoint/account/statement/history/?startDate=today&monthsBack= followed by
            // the Constants value, so how far back the history reaches is set by that constant,
            // not by maxCount.
            var uri = new UriBuilder(string.Format("{0}/{1}/{2}{3}{4}{5}", GlobalSetting.Instance.StatementHistoryEndpoint_MicroAPI, accountNumber, "statement/history/?startDate=", today, "&monthsBack=", Constants.MonthsBack));
            var microResponse = await requestProvider.GetAsync<StatementHistoryResponse>(uri.ToString(), useCache);
            // A null response leaves the empty list in place, so callers get an empty list rather
            // than null.
            if (microResponse != null)
            {
                lstStatementHistory = MicroAPIToLegacyMapper.Map(microResponse.history);
            }
            // Trimming happens on the client: with maxCount 3 and ten mapped statements the first
            // three in mapper order are returned; zero or a negative count returns all of them.
            return maxCount > 0 ? lstStatementHistory.Take(maxCount).ToList() : lstStatementHistory;
        }

        public async Task<List<Payment>> GetPaymentHistoryAsync(string accountNumber, int maxCount, string token, bool useCache = true)
        {
            var lstPayment = new List<Payment>();
            // No count is sent to the server, so the whole history is fetched and cut down
            // afterwards with the same maxCount rule as billing history.
            var uri = new UriBuilder(string.Format("{0}/{1}/{2}", GlobalSetting.Instance.PaymentHistoryEndpoint_MicroAPI, accountNumber, "payment/history"));
            var microResponse = await requestProvider.GetAsync<PaymentHistoryResponse>(uri.ToString(), useCache);
            if (microResponse != null)
            {
                lstPayment = MicroAPIToLegacyMapper.Map(microResponse.history);
            }
            return maxCount > 0 ? lstPayment.Take(maxCount).ToList() : lstPayment;
        }

        public async Task<PaymentTokenResponse> GetPaymentTokenAsync(List<string> contractAccountIds, string selectedAccount)
        {
            // The token request goes to the payment endpoint's paymentToken path, with a trailing
            // slash.
            var uri = new UriBuilder(string.Format("{0}/{1}/", GlobalSetting.Instance.PaymentHistoryEndpoint_MicroAPI, "paymentToken"));
            var paymentTokenRequest = new PaymentTokenRequest(contractAccountIds, selectedAccount);
            return await requestProvider.PostAsync<PaymentTokenResponse>(uri.ToString(), paymentTokenRequest);
        }

        public async Task<PaymentTokenResponse> GetGuestPaymentTokenAsync(string accountNumber, string zipcode, string sessionId, string transactionId)
        {
            var uri = new UriBuilder(string.Format("{0}/{1}/", GlobalSetting.Instance.PaymentHistoryEndpoint_MicroAPI, "guestPaymentToken"));
            var paymentTokenRequest = new PaymentGuestTokenRequest(accountNumber, zipcode, sessionId, transactionId);
            // Sent through the provider's unauthenticated post, so the guest is identified only by
            // the account number, zip code, session and transaction ids in the body.
            return await requestProvider.PostAsyncUnauth<PaymentTokenResponse>(uri.ToString(), paymentTokenRequest);
        }

        /// <summary>
        /// Unlike most reads here, the cache is off by default.
        /// </summary>
        public async Task<BillPay> GetPayBillUrl(string accountNumber, bool useCache = false)
        {
            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.BillMatrixAuthenticatedUser_MicroAPI, accountNumber));
            var microResponse = await requestProvider.GetAsync<BillPayMicro>(uri.ToString(), useCache);
            // The response is handed to the mapper without a null check, so a null response is
            // handled, or not, by the mapper.
            return MicroAPIToLegacyMapper.Map(accountNumber, microResponse);
        }

        public async Task<AccountInfo> GetAccountDetailsAsync(string accountNumber, string token, bool useCache = true)
        {
            // Returned unchanged when the details call yields null, so callers get an empty object
            // instead of null.
            AccountInfo accountInfoResponse = new AccountInfo();
            var uri = new UriBuilder(string.Format("{0}/{1}", GlobalSetting.Instance.AccountDetailsEndPoint_MicroAPI, accountNumber));

            var accountDetailsMicroResponse = await requestProvider.GetAsync<AccountInfoMicro>(uri.ToString(), useCache);
            if (accountDetailsMicroResponse != null)
            {
                string lastStatementDueDate = null;
                try
                {
                    // The statement detail is always fetched without the cache so the due date
                    // reflects the server's latest statement.
                    var statementHistoryResponse = await GetStatementDetailAsync(accountNumber, false);
                    lastStatementDueDate = statementHistoryResponse.statementDetail.statementDueDate.ToString();
                }
                catch (Exception ex)
                {
                    // Any failure here, including a null response reached through member access,
                    // is logged and leaves the due date null while the account details are still
                    // mapped and returned.
                    App.Telemetry.Error(ex, GetType(), "GetAccountDetailsAsync");
                }

                accountInfoResponse = MicroAPIToLegacyMapper.Map(accountDetailsMicroResponse, lastStatementDueDate);
            }


            return accountInfoResponse;
        }

        public async Task<AccountsResponse> GetAcountsAsync(string authToken, bool useCache = true)
        {
            AccountsResponse accountsResponses = new AccountsResponse();
            var uri = new UriBuilder(string.Format("{0}", GlobalSetting.Instance.AccountsEndPoint_MicroAPI));
            AccountMicroResponse accountsMicroResponse = await requestProvider.GetAsync<AccountMicroResponse>(uri.ToString(), useCache);
            // Mapping only happens when both the response and its account list exist; otherwise
            // the empty response built above is returned.
            if (accountsMicroResponse != null && accountsMicroResponse.accounts != null) { accountsResponses = MicroAPIToLegacyMapper.Map(accountsMicroResponse); }
            return accountsResponses;
        }

        public async Task<List<LegacyUsagePoint>> GetUsagePoints(string accountNo, string serviceType = null, bool useCache = true)
        {
            List<LegacyUsagePoint> usagepoints = new List<LegacyUsagePoint>();
            // The template receives the API version and then the account number.
            var formattedEndpoint = string.Format(GlobalSetting.Instance.DeviceLocationsEndpoint_MicroAPI, GlobalSetting.Instance.Account_MicroAPIVersion, accountNo);
            // Only a null service type skips the filter; an empty string still appends an empty
            // serviceType parameter.
            if (serviceType != null)
            {
                formattedEndpoint = string.Format("{0}?serviceType={1}", formattedEndpoint, serviceType);
            }
            var uri = new UriBuilder(formattedEndpoint);
            DeviceLocationsResponse deviceLocation = await requestProvider.GetAsync<DeviceLocationsResponse>(uri.ToString(), useCache);
            // A missing response or device list returns an empty list rather than null.
            if (deviceLocation != null && deviceLocation.deviceLocations != null)
            {
                usagepoints = MicroAPIToLegacyMapper.Map(deviceLocation.deviceLocations);
            }
            return usagepoints;
        }

        public async Task<StatementDetailResponse> GetStatementDetailAsync(string accountNumber, bool useCache = true)
        {
            // Base and account number are joined with no separator, so any slash between them must
            // come from the configured endpoint; surrounding whitespace on the account number is
            // trimmed.
            var uri = new UriBuilder(string.Format("{0}{1}/{2}", GlobalSetting.Instance.StatementDetailsEndpoint_MicroAPI, accountNumber.Trim(), "statement"));
            return await requestProvider.GetAsync<StatementDetailResponse>(uri.ToString(), useCache);
        }

        public async Task<bool> UpdateMailingAddressForContractAccount(string contractAccountID, UpdateMailingAddressInfo updateMailingAddressInfo)
        {
            UpdateMailingAddressRequest updateMailingAddressRequest = new UpdateMailingAddressRequest();
            // skipDqm is always set to true, whatever the caller passes.
            updateMailingAddressRequest.skipDqm = true;
            updateMailingAddressRequest.line_1 = updateMailingAddressInfo.line_1;
            updateMailingAddressRequest.line_2 = updateMailingAddressInfo.line_2;
            updateMailingAddressRequest.city = updateMailingAddressInfo.city;
            updateMailingAddressRequest.country = updateMailingAddressInfo.country;
            // A null state is sent as an empty string, while the other fields are copied as they
            // are, nulls included.
            updateMailingAddressRequest.state = updateMailingAddressInfo.state ?? string.Empty;
            updateMailingAddressRequest.postal_code = updateMailingAddressInfo.postal_code;
            updateMailingAddressRequest.care_of = updateMailingAddressInfo.care_of;
            var uri = new UriBuilder(string.Format("{0}{1}/{2}", GlobalSetting.Instance.UpdateMailingAddressEndpoint, contractAccountID, "mailing-address"));
            // The result is the provider's true or false for the PUT, since the server returns no
            // body to read.
            var result = await requestProvider.NoContentReturningPutAsync(uri.ToString(), updateMailingAddressRequest, false);
            return result;
        }

        public async Task<EnrollEBillResponse> EnrollEBill(string contractAccountID)
        {
            var uri = new UriBuilder(string.Format("{0}{1}/{2}", GlobalSetting.Instance.EnrollEBillEndpoint, contractAccountID, "ebill/enroll"));
            // Posts with no body; enroll and unenroll differ only in the last path segment.
            var result = await requestProvider.PostAsync<EnrollEBillResponse>(uri.ToString(), null);
            return result;
        }

        public async Task<EnrollEBillResponse> UnEnrollEBill(string contractAccountID)
        {
            var uri = new UriBuilder(string.Format("{0}{1}/{2}", GlobalSetting.Instance.EnrollEBillEndpoint, contractAccountID, "ebill/unenroll"));
            var result = await requestProvider.PostAsync<EnrollEBillResponse>(uri.ToString(), null);
            return result;
        }

        public void ClearCache()
        {
            requestProvider.ClearCache();
        }

        #region Payment Arrangements

        public async Task<GetAccountContractsResponse> GetContractItems(string contractAccountID, string authToken, bool useCache = true)
        {
            // The configured template is filled with the account id and used directly as the URL.
            var url = string.Format(GlobalSetting.Instance.AccountContractsEndpoint, contractAccountID);
            var result = await requestProvider.GetAsync<GetAccountContractsResponse>(url, useCache);

            return result;
        }

        public async Task<ChangeBillDueDate> GetChangeBillDueDateEligibility(string contractAccountId)
        {
            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.ChangeBillDueDateEligiblityEndpoint_MicroAPI, contractAccountId));
            // Eligibility is always fetched fresh, never from the cache.
            var changeBillDueDateResponse = await requestProvider.GetAsync<ChangeBillDueDate>(uri.ToString(), false);
            return changeBillDueDateResponse;
        }

        public async Task<ChangeBillDueDateConfirmationResponse> ChangeBillDueDateForSelectedContractAccount(string contractAccountId,
           string fromDate, string toDate)
        {
            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.ChangeBillDueDateEndpoint_MicroAPI, contractAccountId));
            // The dates are appended as given, with no encoding, so callers must pass them already
            // in the form the server accepts.
            string url = uri.ToString() + "?fromDate=" + fromDate + "&toDate=" + toDate;
            // The posted body is the current auth token taken from the credentials service, not a
            // request object.
            var changeBillDueDateResponse = await requestProvider.PostAsync<ChangeBillDueDateConfirmationResponse>(url, App.Locator.CredentialsService.AuthToken);
            return changeBillDueDateResponse;
        }

        public async Task<BalanceDueResponse> GetBalanceDue(string contractAccountId)
        {
            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.BalanceDueEndpoint_MicroAPI, contractAccountId));
            // The balance is always fetched fresh, never from the cache.
            return await requestProvider.GetAsync<BalanceDueResponse>(uri.ToString(), false);
        }

        public async Task<GetContractAccountHistoryResponse> GetAccountHistoryDetailsForContactAccount(string contractAccountID, string authToken, bool useCache = true)
        {
            var url = string.Format(string.Format("{0}{1}/{2}", GlobalSetting.Instance.PaymentArrangementAccountHistoryEndpoint_MicroAPI, contractAccountID, "account-history"));

            var result = await requestProvider.GetAsync<GetContractAccountHistoryResponse>(url, useCache);

            return result;
        }

        public async Task<List<PaymentArrangementID>> GetPaymentArrangementBillingHistoryDetail(string contractAccountID, double paymentArrangementId, string authToken,
           bool useCache = true)
        {
            // The id is a double written into the path with default formatting, so a whole value
            // such as 12345 appears as 12345.
            var url = string.Format(string.Format("{0}{1}/{2}/{3}",
                GlobalSetting.Instance.PaymentArrangementAccountHistoryEndpoint_MicroAPI, contractAccountID, "installment/payment-arrangement", paymentArrangementId));
            var result = await requestProvider.GetAsync<List<PaymentArrangementID>>(url, useCache);

            return result;
        }

        public async Task<PaymentArrangementHistoryResponse> GetPaymentArrangementDetailedBillingHistory(string contractAccountID, string authToken, bool useCache = true)
        {
            var url = string.Format(string.Format("{0}{1}/{2}",
                GlobalSetting.Instance.PaymentArrangementAccountHistoryEndpoint_MicroAPI, contractAccountID, "installment/payment-arrangement/history"));
            var result = await requestProvider.GetAsync<PaymentArrangementHistoryResponse>(url, useCache);

            return result;
        }

        public async Task<BudgetBillHistoryResponse> GetBudgetBillDetailedBillingHistory(string contractAccountID, string authToken, bool useCache = false)
        {
            List<BudgetBillHistoryDetailedResponse> budgetBillHistoryResponseItem = new List<BudgetBillHistoryDetailedResponse>();

            var url = string.Format(string.Format("{0}{1}/{2}", GlobalSetting.Instance.PaymentArrangementAccountHistoryEndpoint_MicroAPI, contractAccountID, "budget-bill/history"));
            // The cache is off by default for this history.
            var result = await requestProvider.GetAsync<BudgetBillHistoryResponse>(url, useCache);
            if (result != null)
            {
                // The mapped entries replace the response's own history list, so the same response
                // object is returned with converted items; a null response is returned as null.
                budgetBillHistoryResponseItem = MicroAPIToLegacyMapper.Map(result.history);
                result.history = budgetBillHistoryResponseItem;
            }

            return result;
        }

        #endregion
    }
}
