/*
 * Payment record with method, amount, posting date, status text and a pending flag, using
 * camelCase names.
 */
using System;

namespace DALSALIN.Mobile.Models
{
    public class PaymentMS
    {
		public string paymentMethod { get; set; }
		public double amount { get; set; }
		public DateTime postingDate { get; set; }
		public string status { get; set; }
		public bool pending { get; set; }
	}
}
