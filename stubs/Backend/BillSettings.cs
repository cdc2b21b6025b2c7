// Stands in for the utility's bill settings servers (micro API account/{acct}/ebill/enroll|unenroll and
// account/{acct}/change-bill-due-date[-eligibility]): paperless billing (the account's Ebill flag in Store) and
// changes of the bill due date, worked out from each account's bills and payments in Store.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Bill due date changes, by contract account.</summary>
        public static Dictionary<string, DueDateChange> DueDateChanges { get; } = new Dictionary<string, DueDateChange>();
    }

    /// <summary>A change of an account's bill due date: the days of the month its bills are due in from the next bill on.</summary>
    public class DueDateChange
    {
        public DateTime Date { get; set; }
        public int FromDay { get; set; }
        public int ToDay { get; set; }
        public DateTime NextDueDate { get; set; }
    }

    public static class BillSettingsApi
    {
        /// <summary>The days of the month a bill can be due in.</summary>
        private static readonly (int From, int To)[] Ranges = { (1, 5), (6, 10), (11, 15), (16, 20), (21, 25), (26, 28) };

        public static void Map(WebApplication app)
        {
            // AccountService.EnrollEBill / UnEnrollEBill (body null): the app's EnrollEBillResponse.
            app.MapPost("/micro/v1.0/account/{acct}/ebill/enroll", (HttpRequest request, string acct) => BillingApi.Owned(request, acct, account =>
            {
                if (account.Ebill) return Auth.Error(400, "This account is already enrolled in eBill.");
                account.Ebill = true;
                return Results.Json(new { successful = true });
            }));

            app.MapPost("/micro/v1.0/account/{acct}/ebill/unenroll", (HttpRequest request, string acct) => BillingApi.Owned(request, acct, account =>
            {
                if (!account.Ebill) return Auth.Error(400, "This account is not enrolled in eBill.");
                account.Ebill = false;
                return Results.Json(new { successful = true });
            }));

            // AccountService.GetChangeBillDueDateEligibility: the app's ChangeBillDueDate (it shows each range as "Fromdate-Todate").
            app.MapGet("/micro/v1.0/account/{acct}/change-bill-due-date-eligibility", (HttpRequest request, string acct) => BillingApi.Owned(request, acct, account =>
            {
                var ranges = Eligible(account);
                return Results.Json(new
                {
                    isEligible = ranges.Count > 0,
                    eligibleDateRanges = ranges.Select(r => new { Fromdate = r.From.ToString(), Todate = r.To.ToString() }),
                });
            }));

            // AccountService.ChangeBillDueDateForSelectedContractAccount: ?fromDate=&toDate= (the body, the access token again, is not read).
            // The app's ChangeBillDueDateConfirmationResponse.
            app.MapPost("/micro/v1.0/account/{acct}/change-bill-due-date", (HttpRequest request, string acct, int? fromDate, int? toDate) => BillingApi.Owned(request, acct, account =>
            {
                var ranges = Eligible(account);
                if (ranges.Count == 0) return Auth.Error(400, "This account is not eligible to change its bill due date at this time.");
                if (!ranges.Contains((fromDate ?? 0, toDate ?? 0))) return Auth.Error(400, "Please choose one of the due dates offered.");

                // The next bill comes a month after the latest; it is due on the first day in the range at least 21 days after it.
                var due = account.LatestStatement.StatementDate.Date.AddMonths(1).AddDays(21);
                while (due.Day < fromDate || due.Day > toDate) due = due.AddDays(1);
                Store.DueDateChanges[account.ContractAccountId] = new DueDateChange { Date = DateTime.Today, FromDay = fromDate.Value, ToDay = toDate.Value, NextDueDate = due };
                return Results.Json(new { statusCode = "200", success = true, nextStatementDueDate = due.ToString("yyyy-MM-dd") });
            }));
        }

        /// <summary>
        /// The ranges an account may move its due date to (all but the one it is due in now), or none when it may not: it has no bill
        /// yet, is past due, is on budget billing, or its due date was changed in the last year.
        /// </summary>
        private static List<(int From, int To)> Eligible(Account account)
        {
            var latest = account.LatestStatement;
            if (latest == null || BillingApi.PastDue(account) > 0 || BillingApi.BudgetAmount(account, DateTime.Today) != null
                || (Store.DueDateChanges.TryGetValue(account.ContractAccountId, out var change) && change.Date > DateTime.Today.AddYears(-1)))
                return new List<(int, int)>();
            return Ranges.Where(r => latest.DueDate.Day < r.From || latest.DueDate.Day > r.To).ToList();
        }
    }
}
