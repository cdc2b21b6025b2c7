// Stands in for the utility's installment (payment arrangement) service, micro API account/{acct}/installment/...:
// eligibility worked out from each account's state and balance in Store, with an installment schedule for the
// frequency and number of installments asked; arrangements created, listed and cancelled (seeded from
// stubs/Backend/data/arrangements.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Payment arrangements of all accounts, active and cancelled.</summary>
        public static List<Arrangement> Arrangements { get; set; }

        public static void LoadArrangements(string path)
        {
            Arrangements = Read<ArrangementData>(path).Arrangements;
        }

        /// <summary>The account's arrangement in force, or null.</summary>
        public static Arrangement ActiveArrangement(string contractAccountId) =>
            Arrangements.FirstOrDefault(a => a.ContractAccountId == contractAccountId && a.CancelledOn == null);

        private class ArrangementData
        {
            public List<Arrangement> Arrangements { get; set; }
        }
    }

    public static class ArrangementApi
    {
        /// <summary>The installment plan type of the energy standard plan, the only one offered.</summary>
        private const string PlanType = "05";

        public static void Map(WebApplication app)
        {
            // InstallmentService.GetEligibility: installment/eligibility?installmentPlanType=05&frequency=W|B|M&numberOfInstallments=N.
            app.MapGet("/micro/v1.0/account/{acct}/installment/eligibility", (HttpRequest request, string acct, string frequency, int? numberOfInstallments) =>
                BillingApi.Owned(request, acct, account =>
                {
                    frequency ??= "M";
                    var count = numberOfInstallments ?? 6;
                    if (Step(frequency) == null || count < 2) return Auth.Error(400, "Choose weekly, bi-weekly or monthly installments, two or more.");
                    var (code, reason) = Ineligible(account);
                    return Results.Json(new
                    {
                        status = "Success",
                        installmentPlanType = PlanType,
                        frequency,
                        eligibility = code == null ? "Y" : "N",
                        reasonCode = code,
                        reason,
                        numberOfInstallmentPermitted = count,
                        installments = code == null ? Schedule(account.Balance, frequency, count) : new List<ArrangementInstallment>(),
                    }, Store.Json);
                }));

            // InstallmentService.GetPaymentArrangement: the account's arrangement in force (none: an empty list).
            app.MapGet("/micro/v1.0/account/{acct}/installment/payment-arrangement", (HttpRequest request, string acct) =>
                BillingApi.Owned(request, acct, account => Results.Json(
                    Store.Arrangements.Where(a => a.ContractAccountId == account.ContractAccountId && a.CancelledOn == null).Select(a => new
                    {
                        paymentArrangementId = a.Id,
                        arrangementDetails = new
                        {
                            arrangementType = PlanType,
                            installments = a.Installments.Select((i, n) => new { dueDate = i.DueDate.ToString("yyyy-MM-dd"), amountDue = i.Payment, serialId = n + 1 }),
                        },
                    }), Store.Json)));

            // InstallmentService.CreatePaymentArrangement: the schedule the customer agreed to. An ineligible account is
            // answered with no installments and the reason; a schedule that doesn't pay off the balance is refused.
            app.MapPost("/micro/v1.0/account/{acct}/installment/payment-arrangement", (HttpRequest request, string acct, CreateArrangementRequest body) =>
                BillingApi.Owned(request, acct, account =>
                {
                    var (code, reason) = Ineligible(account);
                    if (code != null) return Results.Json(new { installments = new object[0], reasonCode = code, reason }, Store.Json);

                    var installments = new List<ArrangementInstallment>();
                    foreach (var item in body?.Installments ?? new List<CreateInstallment>())
                    {
                        if (!DateTime.TryParseExact(item.DueDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var due))
                            return Auth.Error(400, "Each installment needs a due date.");
                        installments.Add(new ArrangementInstallment { DueDate = due, Payment = Math.Round(item.Payment, 2) });
                    }
                    if (installments.Count == 0 || Step(body.Frequency) == null)
                        return Auth.Error(400, "Choose weekly, bi-weekly or monthly installments.");
                    if (installments[0].DueDate < DateTime.Today || installments.Zip(installments.Skip(1), (a, b) => a.DueDate < b.DueDate).Contains(false))
                        return Auth.Error(400, "Installment due dates must be from today on, each after the one before.");
                    if (installments.Any(i => i.Payment <= 0) || Math.Abs(installments.Sum(i => i.Payment) - account.Balance) > 0.005)
                        return Auth.Error(400, $"The installments must add up to the amount due, ${account.Balance:0.00}.");
                    if (installments[0].Payment < account.Balance / 2)
                        return Auth.Error(400, "The first installment must be at least half of the total amount due.");

                    var arrangement = new Arrangement
                    {
                        Id = Store.Arrangements.Select(a => a.Id).DefaultIfEmpty(700000000000).Max() + 1,
                        ContractAccountId = account.ContractAccountId,
                        Frequency = body.Frequency,
                        CreatedOn = DateTime.Today,
                        Installments = installments,
                    };
                    Store.Arrangements.Add(arrangement);
                    return Results.Json(new { paymentArrangementId = arrangement.Id, installments = arrangement.Installments }, Store.Json);
                }));

            // InstallmentService.CancelPaymentArrangement: ends the arrangement; the statement's amount and due date are due again.
            app.MapPost("/micro/v1.0/account/{acct}/installment/payment-arrangement/{paId}/cancel", (HttpRequest request, string acct, long paId) =>
                BillingApi.Owned(request, acct, account =>
                {
                    var arrangement = Store.ActiveArrangement(account.ContractAccountId);
                    if (arrangement == null || arrangement.Id != paId) return Auth.Error(404, "We could not find this payment arrangement.");
                    arrangement.CancelledOn = DateTime.Today;
                    return Results.Json(new
                    {
                        statementAmountDue = account.Balance,
                        statementDueDate = account.LatestStatement?.DueDate.ToString("yyyy-MM-dd"),
                    }, Store.Json);
                }));
        }

        /// <summary>Why the account can't have an arrangement (a code of the app's PaymentArrangementEligiblityCodes), or nulls.</summary>
        public static (string Code, string Reason) Ineligible(Account account)
        {
            if (account.Bankruptcy || account.Status != "Active") return ("106", "Account status does not allow a payment arrangement.");
            if (Store.ActiveArrangement(account.ContractAccountId) != null) return ("108", "Account already has an active payment arrangement.");
            if (account.AutoPay) return ("116", "Account is enrolled in AutoPay.");
            if (account.Balance < 1) return ("118", "Balance is less than $1.");
            return (null, null);
        }

        /// <summary>Days between installments of a frequency (W, B), 0 for monthly, null for any other.</summary>
        private static int? Step(string frequency) => frequency switch { "W" => 7, "B" => 14, "M" => 0, _ => (int?)null };

        /// <summary>
        /// The offered schedule: at least half of the amount due in six days, the rest in equal parts (any odd cents on
        /// the later ones) every week, two weeks or month after it.
        /// </summary>
        public static List<ArrangementInstallment> Schedule(double amountDue, string frequency, int count)
        {
            var first = DateTime.Today.AddDays(6);
            var step = Step(frequency).Value;
            var firstPayment = Math.Ceiling(Math.Round(amountDue * 100 / 2, 6)) / 100;
            var schedule = new List<ArrangementInstallment> { new ArrangementInstallment { DueDate = first, Payment = firstPayment } };
            var cents = (long)Math.Round((amountDue - firstPayment) * 100);
            for (var n = 1; n < count; n++)
            {
                var share = cents / (count - n);
                cents -= share;
                schedule.Add(new ArrangementInstallment { DueDate = step == 0 ? first.AddMonths(n) : first.AddDays(step * n), Payment = share / 100.0 });
            }
            return schedule;
        }
    }

    /// <summary>A payment arrangement of a contract account: its installments, and the day it was cancelled, if it was.</summary>
    public class Arrangement
    {
        public long Id { get; set; }
        public string ContractAccountId { get; set; }
        public string Frequency { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? CancelledOn { get; set; }
        public List<ArrangementInstallment> Installments { get; set; } = new List<ArrangementInstallment>();

        public double Total => Math.Round(Installments.Sum(i => i.Payment), 2);
    }

    public class ArrangementInstallment
    {
        public DateTime DueDate { get; set; }
        public double Payment { get; set; }
    }

    /// <summary>The app's CreatePaymentArrangementRequest.</summary>
    public class CreateArrangementRequest
    {
        public string Channel { get; set; }
        public string ArrangementType { get; set; }
        public string Frequency { get; set; }
        public int NoOfPaymentsPermitted { get; set; }
        public List<CreateInstallment> Installments { get; set; }
    }

    public class CreateInstallment
    {
        public string DueDate { get; set; }
        public double Payment { get; set; }
    }
}
