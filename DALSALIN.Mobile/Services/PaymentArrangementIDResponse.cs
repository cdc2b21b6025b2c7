/*
 * Nested arrangement payload: a response holds arrangements, each with a numeric id and details,
 * and the details hold installments with a string due date and a double amount. The constructors
 * start every list empty, so an instance built without data exposes empty lists rather than null.
 * The id is a double, not an integer.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class PaymentArrangementIDResponse
    {
        public PaymentArrangementIDResponse()
        {
            installmentsData = new List<PaymentArrangementID>();
        }

        public List<PaymentArrangementID> installmentsData { get; set; }
    }

    public class PaymentArrangementID
    {
        public double paymentArrangementId { get; set; }
        public PaymentArrangementDetailsInstallment arrangementDetails { get; set; }
    }

    public class PaymentArrangementDetailsInstallment
    {
        public PaymentArrangementDetailsInstallment()
        {
            installments = new List<PaymentArrangementInstallment>();
        }
        public string arrrangementType { get; set; }
        public List<PaymentArrangementInstallment> installments { get; set; }
    }

    public class PaymentArrangementInstallment
    {
        public string dueDate { get; set; }
        public double amountDue { get; set; }
    }
}
