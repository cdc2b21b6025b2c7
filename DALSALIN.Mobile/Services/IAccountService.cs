/*
 * Declares the account data calls: account lists and details, usage points, billing and payment
 * history, statement PDFs and bill inserts. It also covers payment tokens and pay-bill URLs,
 * e-bill enrollment, mailing address updates, contract items, bill due date changes, balance due,
 * and budget bill and payment arrangement history. Most reads take a useCache flag defaulting to
 * true, but GetPayBillUrl defaults it to false.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.DTO.Response;

namespace DALSALIN.Mobile.Services
{
    public interface IAccountService
    {
        /// <summary>
        /// Some calls take the auth token as an argument and others take none, so callers must
        /// check each signature.
        /// </summary>
        Task<AccountsResponse> GetAcountsAsync(string authToken, bool useCache = true);

        Task<AccountInfo> GetAccountDetailsAsync(string accountNumber, string token, bool useCache = true);

        Task<List<LegacyUsagePoint>> GetUsagePoints(string accountNo, string serviceType = null, bool useCache = true);

        /// <summary>
        /// maxCount caps how many entries are returned (0 returns all). The token is passed in, not read from
        /// stored credentials.
        /// </summary>
        Task<List<Statement>> GetBillingHistoryAsync(string accountNumber, int maxCount, string token, bool useCache = true);

        /// <summary>
        /// Takes the same account, count and token parameters as GetBillingHistoryAsync.
        /// </summary>
        Task<List<Payment>> GetPaymentHistoryAsync(string accountNumber, int maxCount, string token, bool useCache = true);

        /// <summary>
        /// The caller supplies the target file path, and the statement is picked by number, date
        /// and DocumentType.
        /// </summary>
        Task<bool> DownloadViewBillPDF(string downloadToFilePath, string accountNumber, string statmentNumber, System.DateTime statementDate, DocumentType documentType);

        Task<bool> DownloadBillInsertPDF(string downloadToFilePath, string accountNumber, System.DateTime statementDate, bool useCache = true);

        /// <summary>
        /// The signed-in token request takes all contract account IDs plus the selected one. The
        /// guest version takes an account number, zipcode, session ID and transaction ID.
        /// </summary>
        Task<PaymentTokenResponse> GetPaymentTokenAsync(List<string> contractAccountIds, string selectedAccount);

        Task<PaymentTokenResponse> GetGuestPaymentTokenAsync(string accountNumber, string zipcode, string sessionId, string transactionId);

        Task<BillPay> GetPayBillUrl(string accountNumber, bool useCache = false);

        void ClearCache();

        Task<StatementDetailResponse> GetStatementDetailAsync(string accountNumber, bool useCache = true);

        Task<EnrollEBillResponse> EnrollEBill(string contractAccountID);

        Task<bool> UpdateMailingAddressForContractAccount(string contractAccountID, UpdateMailingAddressInfo updateMailingAddressInfo);

        Task<GetAccountContractsResponse> GetContractItems(string contractAccountID, string authToken, bool useCache=true);

        Task<ChangeBillDueDate> GetChangeBillDueDateEligibility(string contractAccountId);

        /// <summary>
        /// fromDate and toDate are passed as strings, so the caller sets their format.
        /// </summary>
        Task<ChangeBillDueDateConfirmationResponse> ChangeBillDueDateForSelectedContractAccount(string contractAccountId,
            string fromDate, string toDate);

        Task<BalanceDueResponse> GetBalanceDue(string contractAccountId);

        Task<EnrollEBillResponse> UnEnrollEBill(string contractAccountID);

        Task<GetContractAccountHistoryResponse> GetAccountHistoryDetailsForContactAccount(string contractAccountID, string authToken, bool useCache=true);

        Task<BudgetBillHistoryResponse> GetBudgetBillDetailedBillingHistory(string contractAccountID, string authToken, bool useCache = true);

        Task<PaymentArrangementHistoryResponse> GetPaymentArrangementDetailedBillingHistory(string contractAccountID, string authToken, bool useCache=true);

        /// <summary>
        /// paymentArrangementId is a double, unlike the string account IDs.
        /// </summary>
        Task<List<PaymentArrangementID>> GetPaymentArrangementBillingHistoryDetail(string contractAccountID, double paymentArrangementId, string authToken, bool useCache = true);

    }
}
