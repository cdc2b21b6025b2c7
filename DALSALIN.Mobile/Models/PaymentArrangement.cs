/*
 * Identifies a payment arrangement and carries its details together with a reason code and reason
 * text.
 */
namespace DALSALIN.Mobile.Models
{
    public class PaymentArrangement
    {
        #region Private fields

        private long paymentArrangementId;


        private ArrangementDetails arrangementDetails;
        #endregion Private fields

        #region Public Members

        public long PaymentArrangementId
        {
            get { return paymentArrangementId; }
            set { paymentArrangementId = value; }
        }

        /// <summary>
        /// Not initialized, so it is null until assigned. This differs from ArrangementDetails,
        /// whose Installments list starts empty.
        /// </summary>
        public ArrangementDetails ArrangementDetails
        {
            get { return arrangementDetails; }
            set { arrangementDetails = value; }
        }

        public string ReasonCode { get; set; }

        public string Reason { get; set; }
        #endregion Public Members
    }
}
