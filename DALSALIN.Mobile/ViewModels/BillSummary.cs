/*
 * Turns fetched account, balance, statement, payment and budget-billing data into the figures of a
 * bill summary. The constructor stores the inputs and then derives the statement and payment
 * fields in a fixed order, because each step reads fields set by earlier ones. The amount
 * properties are computed on each read from those stored fields.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALSALIN.Mobile.ViewModels
{
    public class BillSummary
    {
        public AccountInfo accountInfo;
        public BalanceDueResponse balanceDueResponse;
        public StatementDetail currentStatement;
        public Statement previousStatement;
        public List<Statement> statementHistory;
        public List<Payment> paymentsHistory;
        public List<Payment> paymentsReceived;
        private List<Statement> validStatements;
        public List<BudgetBillHistoryDetailedResponse> budgetBillingHistory;
        public double totalPaymentsReceivedAmount;
        public double totalPreviousPaymentsReceivedAmount;
        /// <summary>
        /// Compared with string.Equals, so the first budget-billing action must match this text
        /// exactly, including case.
        /// </summary>
        private const string EnrolledString = "enroll";

        public BillSummary(AccountInfo accountInfo, BalanceDueResponse balanceDueResponse, StatementDetailResponse statementDetailResponse, List<Statement> statementHistory, List<Payment> paymentsHistory, BudgetBillHistoryResponse budgetBillHistoryResponse)
        {
            this.accountInfo = accountInfo;
            this.balanceDueResponse = balanceDueResponse;
            this.statementHistory = statementHistory;
            this.paymentsHistory = paymentsHistory;
            budgetBillingHistory = budgetBillHistoryResponse != null ? budgetBillHistoryResponse.history : null;
            // statementDetailResponse is dereferenced here, so a null response throws before any
            // field is derived.
            currentStatement = statementDetailResponse.statementDetail;
            // The order matters. currentStatement must be set before GetValidStatements,
            // validStatements before GetPreviousStatement, paymentsReceived before its total, and
            // previousStatement before the previous-payments total.
            validStatements = GetValidStatements();
            previousStatement = GetPreviousStatement();
            paymentsReceived = GetPaymentsReceived();
            totalPaymentsReceivedAmount = GetTotalPaymentsReceivedAmount();
            totalPreviousPaymentsReceivedAmount = GetTotalPreviousPaymentsReceivedAmount();
        }

        public bool IsEnrolledToBudgetBilling
        {
            get
            {
                // Only the first history entry is checked. A null history means not enrolled.
                if (budgetBillingHistory != null && budgetBillingHistory.First().action.Equals(EnrolledString))
                {
                    return true;
                }
                return false;
            }
        }

        public DateTime paymentDueDate { get { return accountInfo.LastStatementDueDate; } }
        public DateTime currentStatmentDate { get { return currentStatement.statementDate; } }
        public double paymentBalanceAmount { get { return balanceDueResponse.amountDue; } }
        public double totalPreviousChargesAmount { get { return currentStatement.previousStatementAmount; } }
        /// <summary>
        /// Example: a previous statement amount of 100 with 60 applied in the previous-to-current
        /// window gives a past due amount of 40.
        /// </summary>
        public double pastDueAmount => totalPreviousChargesAmount - totalPreviousPaymentsReceivedAmount;
        /// <summary>
        /// Continuing the example: 40 past due plus 30 gas and 50 electric charges, with the other
        /// totals at zero, gives 120.
        /// </summary>
        public double totalCurrentChargesAmount => pastDueAmount + currentStatement.totalGasCharges + currentStatement.totalElecCharges + currentStatement.totalLeaseCharges + currentStatement.totalPledges + currentStatement.totalOtherCharges;
        /// <summary>
        /// With 20 in payments received, the example gives a total due of 100.
        /// </summary>
        public double totalDueAmount => totalCurrentChargesAmount - totalPaymentsReceivedAmount;

        public List<Statement> GetValidStatements()
        {
            if (statementHistory.Count == 0)
            {
                return new List<Statement>();
            }

            // Sorts newest first by parsed StatementDate, then locates the current statement by
            // comparing trimmed tokens with the current document id.
            var orderedStatements = statementHistory.OrderByDescending(x => DateTime.Parse(x.StatementDate)).ToList();
            var indexOfCurrent = orderedStatements.FindIndex(c => c.StatementToken.Trim() == currentStatement.statementDocumentId.ToString().Trim());

            // Entries newer than the current statement are dropped. For the order S3, S2, S1 with
            // S2 current, the index is 1 and the result is S2, S1. An index of 0 or -1, meaning
            // current first or not found, leaves the list unchanged.
            if (indexOfCurrent > 0)
            {
                orderedStatements.RemoveRange(0, indexOfCurrent);
            }
            return orderedStatements;
        }

        public Statement GetPreviousStatement()
        {
            foreach (var statement in validStatements)
            {
                // Needs an exact DateTime match with previousStatementDate, time of day included;
                // the first match wins, and null is returned when none matches.
                if (DateTime.Parse(statement.StatementDate) == currentStatement.previousStatementDate)
                {
                    return statement;
                }
            }
            return null;
        }

        public List<Payment> GetPaymentsReceived()
        {
            // Payments are kept in ascending applied-date order, and
            // DateTimeExtension.GetLaterDate against the current statement date decides which ones
            // are retained.
            var orderedPaymentHistory = paymentsHistory.OrderBy(x => x.DateApplied).ToList();
            var validPayments = new List<Payment>();
            foreach (var payment in orderedPaymentHistory)
            {
                if (DateTimeExtension.GetLaterDate(payment.DateApplied, currentStatmentDate).Equals(payment.DateApplied))
                {
                    validPayments.Add(payment);
                }
            }
            return validPayments;
        }

        public double GetTotalPaymentsReceivedAmount()
        {
            var total = 0.0;
            foreach (var payment in paymentsReceived)
            {
                total += payment.Amount;
            }
            return total;
        }

        public double GetTotalPreviousPaymentsReceivedAmount()
        {
            var total = 0.0;
            if (previousStatement != null && paymentsHistory != null)
            {
                // The window includes both ends, so payments applied exactly on either statement
                // date are counted.
                var previousStatementDate = Convert.ToDateTime(previousStatement.StatementDate);
                var currentStatementDate = Convert.ToDateTime(currentStatement.statementDate);

                foreach (var payment in paymentsHistory)
                {
                    if (payment.DateApplied >= previousStatementDate && payment.DateApplied <= currentStatementDate)
                    {
                        total += payment.Amount;
                    }
                }
            }
            return total;
        }

    }
}
