/*
 * Bill payment details for one account: amount and due date, contact data, a payment URL, a fee
 * indicator and an eligibility flag with its reason text.
 */
namespace DALSALIN.Mobile.Models {
    public class BillPay {
        public string ClientID { get; set; }
        public string AccountNumber { get; set; }
        public double AmountDue { get; set; }
        /// <summary>
        /// The due date is kept as text and is not parsed here.
        /// </summary>
        public string DateDue { get; set; }
        public string BillMatrixUrl { get; set; }
        public string EmailAddress { get; set; }
        public string FeeIndicator { get; set; }
        public string PhoneNumber { get; set; }
        public bool Eligible { get; set; }
        public string IneligibleReason { get; set; }
    }
}
