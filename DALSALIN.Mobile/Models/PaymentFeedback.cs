using System;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Packages the data a customer produces for a confirmed feedback message
    /// </summary>
    public class PaymentFeedback
    {
        /// <summary>
        /// The Users submitted payment
        /// </summary>
        public string payment { get; set; }
        /// <summary>
        /// The date of the payment
        /// </summary>
        public DateTime paymentDate { get; set; }
        /// <summary>
        /// Type of payment-Generally it is 'cash'
        /// </summary>
        public string paymentType { get; set; }
        /// <summary>
        /// Payment type definitions, may be null.
        /// </summary>
        public string[] paymentTypeDef { get; set; }
    }
}
