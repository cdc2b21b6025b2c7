/*
 * Amount and due date returned by CancelPaymentArrangement; the due date stays a string.
 */
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class PACancellationResponse
    {
        public double statementAmountDue { get; set; }
        public string statementDueDate { get; set; }
    }
}
