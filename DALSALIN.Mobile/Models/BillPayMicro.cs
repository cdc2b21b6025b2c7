/*
 * Bill payment payload in which the amount and due date are strings, and a post URL and payment
 * channel take the place of BillPay's URL and fee fields.
 */
namespace DALSALIN.Mobile.Models {
    public class BillPayMicro {
        public string AmountDue { get; set; }
        public string EmailAddress { get; set; }
        public string PaymentChannel { get; set; }
        public string DueDate { get; set; }
        public string PostURL { get; set; }
        public string ClientId { get; set; }
        public bool Eligible { get; set; }
        public string IneligibleReason { get; set; }
    }
}
