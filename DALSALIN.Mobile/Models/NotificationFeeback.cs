namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// The notification feedback object is similair to the feedback object.
    /// </summary>
    public class NotificationFeeback
    {
        /// <summary>
        /// Valid UUID of the users bpid
        /// </summary>
        public string customerBpId { get; set; }
        /// <summary>
        /// The UUID of the accountNumber
        /// </summary>
        public string accountNumber { get; set; }
        /// <summary>
        /// Unique id of the notification
        /// </summary>
        public string uniqueId { get; set; }
        /// <summary>
        /// Batch id of the notification
        /// </summary>
        public string batchId { get; set; }
        /// <summary>
        /// Company code of the notification
        /// </summary>
        public string companyCode { get; set; }
        /// <summary>
        /// Push or email
        /// </summary>
        public string messageChannel { get; set; }
        /// <summary>
        /// The bpid of the customer
        /// </summary>
        public string sendTo { get; set; }
        /// <summary>
        /// Business category of the notification
        /// </summary>
        public string businessCategory { get; set; }
        /// <summary>
        /// Business sub category of the notification
        /// </summary>
        public string businessSubCategory { get; set; }
        /// <summary>
        /// Notification message body
        /// </summary>
        public string messageBody { get; set; }
        /// <summary>
        /// Subject of the notification email
        /// </summary>
        public string emailSubject { get; set; }
    }
}
