// Stands in for the utility's billing servers (micro API account/{acct}/..., statement/payment/budget-bill
// history, account history and document/... PDFs): balances, past due amounts and due dates worked out from the
// seeded statements and payments of each account in Store, and a small PDF made for each statement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static class BillingApi
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions(Store.Json) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        public static void Map(WebApplication app)
        {
            // AccountService.GetAccountDetailsAsync: the app's AccountInfoMicro for one account.
            app.MapGet("/micro/v1.0/account/{acct}", (HttpRequest request, string acct) => Owned(request, acct, account => Results.Json(AccountApi.Summary(account), Json)));

            // AccountService.GetBalanceDue: the app's BalanceDueResponse.
            app.MapGet("/micro/v1.0/account/{acct}/balancedue", (HttpRequest request, string acct) => Owned(request, acct, account => Results.Json(new
            {
                dunningLevel = Unpaid(account).Count(s => s.Statement.DueDate < DateTime.Today),
                pastDue = PastDue(account),
                amountDue = account.Balance,
                currentBalance = account.Balance,
            }, Json)));

            // AccountService.GetStatementDetailAsync: the latest statement, as the app's StatementDetailResponse.
            app.MapGet("/micro/v1.0/account/{acct}/statement", (HttpRequest request, string acct) => Owned(request, acct, account =>
            {
                var statements = account.Statements.OrderByDescending(s => s.StatementDate).ToList();
                if (statements.Count == 0) return Auth.Error(404, "There is no bill for this account yet.");
                var current = statements[0];
                var previous = statements.Skip(1).FirstOrDefault();
                var budget = BudgetAmount(account, current.StatementDate);
                var enrolled = account.BudgetBilling.LastOrDefault(e => e.Action == "enroll" && e.Date <= current.StatementDate);
                return Results.Json(new
                {
                    statementDetail = new
                    {
                        statementAmount = AmountDueAt(account, current.StatementDate),
                        statementDocumentId = long.Parse(current.DocumentId),
                        statementDate = current.StatementDate,
                        statementDueDate = current.DueDate,
                        previousStatementDate = previous?.StatementDate,
                        previousStatementAmount = previous == null ? (double?)null : AmountDueAt(account, previous.StatementDate),
                        previousTotalBalance = previous == null ? (double?)null : AmountDueAt(account, previous.StatementDate),
                        totalElecCharges = current.ElectricCharges,
                        totalGasCharges = current.GasCharges,
                        totalOtherCharges = current.OtherCharges,
                        totalLeaseCharges = 0.0,
                        totalPledges = 0.0,
                        locationDescription = account.ServiceAddress?.Line1,
                        pledges = new object[0],
                        budgetBillCurrentBudgetBal = budget,
                        previousBudgetBal = previous == null || budget == null ? null : BudgetAmount(account, previous.StatementDate),
                        budgetBillPreviousDueDate = previous == null || budget == null ? null : previous.DueDate.ToString("yyyy-MM-dd"),
                        budgetBillLastpayment = budget == null ? null : account.Payments.Where(p => p.PostingDate <= current.StatementDate).OrderBy(p => p.PostingDate).LastOrDefault()?.Amount,
                        budgetBillStartdate = budget == null ? null : enrolled?.Date,
                        budgetBillEndDate = budget == null ? null : enrolled?.Date.AddYears(1),
                        billCorrectionFlag = false,
                        collectiveChildAccounts = new object[0],
                        meters = new object[0],
                    },
                }, Json);
            }));

            // AccountService.GetBillingHistoryAsync: statement/history/?startDate=yyyy-MM-dd&monthsBack=N, newest first.
            app.MapGet("/micro/v1.0/account/{acct}/statement/history", (HttpRequest request, string acct, string startDate, int? monthsBack) => Owned(request, acct, account =>
            {
                var end = DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.Date : DateTime.Today;
                var start = end.AddMonths(-(monthsBack ?? 24));
                return Results.Json(new
                {
                    history = account.Statements
                        .Where(s => s.StatementDate >= start && s.StatementDate <= end)
                        .OrderByDescending(s => s.StatementDate)
                        .Select(s => new
                        {
                            statementAmount = AmountDueAt(account, s.StatementDate),
                            statementDocumentId = s.DocumentId,
                            insertDocumentId = "insert-" + s.StatementDate.ToString("yyyy-MM"),
                            dueDate = s.DueDate.ToString("yyyy-MM-dd"),
                            sentDate = s.StatementDate.AddDays(1).ToString("yyyy-MM-dd"),
                            statementDate = s.StatementDate.ToString("yyyy-MM-dd"),
                            type = "AccountStatement",
                        }),
                }, Json);
            }));

            // AccountService.GetPaymentHistoryAsync: payments, newest first.
            app.MapGet("/micro/v1.0/account/{acct}/payment/history", (HttpRequest request, string acct) => Owned(request, acct, account => Results.Json(new
            {
                history = account.Payments.OrderByDescending(p => p.PostingDate).Select(p => new
                {
                    paymentMethod = p.Method,
                    amount = p.Amount,
                    postingDate = p.PostingDate,
                    status = p.Status,
                    pending = p.Status == "Pending",
                }),
            }, Json)));

            // AccountService.GetBudgetBillDetailedBillingHistory: enrolments and unenrolments, newest first; none is a 404.
            app.MapGet("/micro/v1.0/account/{acct}/budget-bill/history", (HttpRequest request, string acct) => Owned(request, acct, account =>
                account.BudgetBilling.Count == 0
                    ? Auth.Error(404, "This account has no budget billing history.")
                    : Results.Json(new
                    {
                        history = account.BudgetBilling.OrderByDescending(e => e.Date).Select(e => new
                        {
                            action = e.Action,
                            amount = e.Amount,
                            date = e.Date.ToString("yyyy-MM-dd"),
                        }),
                    }, Json)));

            // AccountService.GetAccountHistoryDetailsForContactAccount: bills, payments and budget billing in one list
            // (the key is spelt as the app reads it).
            app.MapGet("/micro/v1.0/account/{acct}/account-history", (HttpRequest request, string acct) => Owned(request, acct, account => Results.Json(new
            {
                orchestartionResponse = History(account).OrderByDescending(h => h.ActivityDate).Select(h => new
                {
                    id = h.Id,
                    type = h.Type,
                    amount = h.Amount,
                    activityDate = h.ActivityDate.ToString("yyyy-MM-dd"),
                    dueDate = h.DueDate?.ToString("yyyy-MM-dd"),
                    activityType = h.ActivityType,
                }),
            }, Json)));

            // AccountService.DownloadViewBillPDF: document/{statementToken}/documentdate/{yyyy-MM-dd}/pdf?documentType=AccountStatement&contractAccountId={acct}.
            app.MapGet("/micro/v1.0/document/{token}/documentdate/{date}/pdf", (HttpRequest request, string token, string date, string documentType, string contractAccountId) =>
                Owned(request, contractAccountId, account =>
                {
                    if (documentType != "AccountStatement") return Auth.Error(400, "Unknown document type.");
                    var statement = account.Statements.FirstOrDefault(s => s.DocumentId == token);
                    // The app sends the statement date turned to UTC, so it may be a day off.
                    if (statement == null || !DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || Math.Abs((day.Date - statement.StatementDate.Date).TotalDays) > 1)
                        return Auth.Error(404, "We couldn't find that bill.");
                    return Results.File(Pdf(
                        "Statement " + statement.DocumentId,
                        "Account " + account.ContractAccountId + "  " + account.NameOnBill,
                        "Service address: " + account.ServiceAddress?.Line1,
                        "Statement date: " + statement.StatementDate.ToString("MM/dd/yyyy"),
                        "Electric charges: $" + statement.ElectricCharges.ToString("0.00"),
                        "Gas charges: $" + statement.GasCharges.ToString("0.00"),
                        "Other charges: $" + statement.OtherCharges.ToString("0.00"),
                        "Amount due: $" + AmountDueAt(account, statement.StatementDate).ToString("0.00"),
                        "Due date: " + statement.DueDate.ToString("MM/dd/yyyy")), "application/pdf");
                }));

            // AccountService.DownloadBillInsertPDF, step 1: document/link?statementdate=yyyy-MM gives the insert's address.
            app.MapGet("/micro/v1.0/document/link", (HttpRequest request, string statementdate) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (!Inserted(statementdate)) return Auth.Error(404, "There is no bill insert for that month.");
                return Results.Json(new { insertDocumentLink = $"https://{request.Host}/micro/v1.0/document/insert/{statementdate}/pdf" }, Json);
            });

            // Step 2: the insert sent with that month's bills.
            app.MapGet("/micro/v1.0/document/insert/{month}/pdf", (HttpRequest request, string month) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (!Inserted(month)) return Auth.Error(404, "There is no bill insert for that month.");
                return Results.File(Pdf("Bill insert " + month, "News and tips sent with your " + month + " bill."), "application/pdf");
            });
        }

        /// <summary>The answer for an account of the signed-in customer, or the error when there is no such account of theirs.</summary>
        public static IResult Owned(HttpRequest request, string contractAccountId, Func<Account, IResult> answer)
        {
            var account = OwnAccount(request, contractAccountId, out var refused);
            return account == null ? refused : answer(account);
        }

        /// <summary>The signed-in customer's account of this number, or null with the answer that refuses it.</summary>
        public static Account OwnAccount(HttpRequest request, string contractAccountId, out IResult refused)
        {
            var customer = Auth.Customer(request);
            refused = customer == null ? Auth.NotSignedIn() : Auth.Error(404, "We couldn't find that account.");
            return customer != null && customer.Accounts.Contains(contractAccountId?.Trim()) ? Store.Account(contractAccountId) : null;
        }

        /// <summary>What was owed just after the given day: the bills issued up to it less the payments posted up to it.</summary>
        public static double AmountDueAt(Account account, DateTime day) => Math.Round(
            account.Statements.Where(s => s.StatementDate.Date <= day.Date).Sum(s => s.Amount)
            - account.Payments.Where(p => p.PostingDate.Date <= day.Date).Sum(p => p.Amount), 2);

        /// <summary>The bills not yet paid off, oldest first, with what is left of each: payments pay the oldest bills first.</summary>
        public static List<(Statement Statement, double Left)> Unpaid(Account account)
        {
            var paid = account.Payments.Sum(p => p.Amount);
            var unpaid = new List<(Statement, double)>();
            foreach (var statement in account.Statements.OrderBy(s => s.StatementDate))
            {
                var covered = Math.Min(Math.Max(paid, 0), statement.Amount);
                paid -= covered;
                if (Math.Round(statement.Amount - covered, 2) > 0) unpaid.Add((statement, Math.Round(statement.Amount - covered, 2)));
            }
            return unpaid;
        }

        /// <summary>What is left of the bills whose due date has passed.</summary>
        public static double PastDue(Account account) =>
            Math.Round(Unpaid(account).Where(u => u.Statement.DueDate.Date < DateTime.Today).Sum(u => u.Left), 2);

        /// <summary>The due date of the oldest bill not paid off, else of the latest bill.</summary>
        public static DateTime? DueDate(Account account) =>
            Unpaid(account).Select(u => (DateTime?)u.Statement.DueDate).FirstOrDefault() ?? account.LatestStatement?.DueDate;

        /// <summary>The budget amount billed on a day, when the account was on budget billing then.</summary>
        public static double? BudgetAmount(Account account, DateTime day)
        {
            var last = account.BudgetBilling.Where(e => e.Date <= day).OrderBy(e => e.Date).LastOrDefault();
            return last?.Action == "enroll" ? last.Amount : (double?)null;
        }

        /// <summary>An account's activity: its bills, payments, budget billing changes and payment arrangements made and cancelled.</summary>
        public static IEnumerable<Activity> History(Account account) =>
            account.Statements.Select(s => new Activity { Id = s.DocumentId, Type = "Bill due", Amount = AmountDueAt(account, s.StatementDate), ActivityDate = s.StatementDate, DueDate = s.DueDate })
            .Concat(account.Payments.Select(p => new Activity { Type = "Payment", Amount = p.Amount, ActivityDate = p.PostingDate, ActivityType = p.Method }))
            .Concat(account.BudgetBilling.Select(e => new Activity { Type = "BudgetBill", Amount = e.Amount, ActivityDate = e.Date, ActivityType = e.Action }))
            .Concat(Store.Arrangements.Where(a => a.ContractAccountId == account.ContractAccountId).Select(a => new Activity { Id = a.Id.ToString(), Type = "PaymentArrangement", Amount = a.Total, ActivityDate = a.CreatedOn, ActivityType = "active" }))
            .Concat(Store.Arrangements.Where(a => a.ContractAccountId == account.ContractAccountId && a.CancelledOn != null).Select(a => new Activity { Id = a.Id.ToString(), Type = "PaymentArrangement", Amount = a.Total, ActivityDate = a.CancelledOn.Value, ActivityType = "deactive" }));

        /// <summary>Whether bills went out in that month (yyyy-MM), so that an insert went with them.</summary>
        private static bool Inserted(string month) =>
            Store.Accounts.Any(a => a.Statements.Any(s => s.StatementDate.ToString("yyyy-MM") == month));

        /// <summary>A one-page PDF document with the given lines of text.</summary>
        public static byte[] Pdf(params string[] lines)
        {
            var text = new StringBuilder("BT /F1 12 Tf 72 740 Td 16 TL");
            foreach (var line in lines) text.Append(" (").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {Encoding.ASCII.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }

    /// <summary>A budget billing change of an account: "enroll" (with the monthly budget amount) or "unenroll".</summary>
    public class BudgetBillEvent
    {
        public string Action { get; set; }
        public DateTime Date { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>One line of an account's history (account-history).</summary>
    public class Activity
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public double Amount { get; set; }
        public DateTime ActivityDate { get; set; }
        public DateTime? DueDate { get; set; }
        public string ActivityType { get; set; }
    }
}
