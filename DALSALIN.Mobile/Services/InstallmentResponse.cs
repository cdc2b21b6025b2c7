/*
 * Holds one installment: the payment amount and the date it is due.
 */
using System;

namespace DALSALIN.Mobile.Services
{
    public class InstallmentResponse
    {
        public double payment { get; set; }
        public DateTime dueDate { get; set; }
    }
}
