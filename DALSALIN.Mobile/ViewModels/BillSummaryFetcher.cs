/*
 * Loads everything a bill summary needs for one account and builds a BillSummary from it. Six
 * account-service requests are started together and awaited as a group, using the trimmed account
 * number and the stored auth token. Missing input, a missing statement detail, or any exception
 * yields null instead of a summary, and exceptions are logged to telemetry first.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using System;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class BillSummaryFetcher
    {
        IAccountService accountService;
        AccountInfo accountInfo;

        public BillSummaryFetcher(IAccountService accountService, AccountInfo accountInfo)
        {
            this.accountService = accountService;
            this.accountInfo = accountInfo;
        }

        public async Task<BillSummary> FetchBillSummary()
        {
            // Without account info or an auth token there is nothing to request, so null is
            // returned at once.
            if (accountInfo == null || App.Locator.CredentialsService.AuthToken == null)
            {
                return null;
            }

            string customerId = accountInfo.AccountNumber.Trim();
            var token = App.Locator.CredentialsService.AuthToken;
            try
            {
                // Every call is started before any await, so the requests run concurrently and
                // WhenAll waits for all of them.
                var accountDetailsTask = accountService.GetAccountDetailsAsync(customerId, token, true);
                var gettingBalanceTask = accountService.GetBalanceDue(customerId);
                var statementDetailResponseTask = accountService.GetStatementDetailAsync(customerId, true);
                var statementHistoryTask = accountService.GetBillingHistoryAsync(customerId.Trim(), 0, token, true);
                var paymentsHistoryTask = accountService.GetPaymentHistoryAsync(customerId, 0, token, true);
                var budgetBillHistoryTask = accountService.GetBudgetBillDetailedBillingHistory(customerId, token, true);

                await Task.WhenAll(accountDetailsTask, gettingBalanceTask, accountDetailsTask, statementDetailResponseTask, statementHistoryTask, paymentsHistoryTask, budgetBillHistoryTask);

                var accountDetailsTaskResult = accountDetailsTask.Result;
                var gettingBalanceTaskResult = gettingBalanceTask.Result;
                var statementDetailResponseResult = statementDetailResponseTask.Result;
                var statementHistoryTaskResult = statementHistoryTask.Result;
                var paymentsHistoryTaskResult = paymentsHistoryTask.Result;
                var budgetBillHistoryTaskResult = budgetBillHistoryTask.Result;

                // BillSummary dereferences the statement detail in its constructor, so a missing
                // one returns null instead of building a summary.
                if (statementDetailResponseResult == null || statementDetailResponseResult.statementDetail == null)
                {
                    return null;
                }
                return new BillSummary(accountDetailsTaskResult, gettingBalanceTaskResult,
                                            statementDetailResponseResult, statementHistoryTaskResult,
                                            paymentsHistoryTaskResult, budgetBillHistoryTaskResult);
            }
            catch (Exception ex)
            {
                // Both request failures and exceptions from the BillSummary constructor end up
                // here and produce null after being logged.
                App.Telemetry.Error(ex, GetType(), nameof(FetchBillSummary));
                return null;
            }
        }
    }
}
