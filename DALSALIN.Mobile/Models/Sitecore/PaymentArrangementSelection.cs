namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// One payment arrangement schedule ("PA Schedule Selector" item): Weekly, Bi-Weekly or
    /// Monthly, named by ItemName.
    /// </summary>
    public class PaymentArrangementSelection
    {
        public string ItemName { get; set; }
        public string Heading { get; set; }
        public string Description { get; set; }
        public string NumberOfPaymentText { get; set; }
        /// <summary>
        /// "1" marks the schedule selected by default.
        /// </summary>
        public string IsSelected { get; set; }
        public int DefaultIntallmentCount { get; set; }
        public int MaximumInstallmentCount { get; set; }

        /// <summary>
        /// A copy, so changing the counts of one arrangement leaves the shared content as it is.
        /// </summary>
        public PaymentArrangementSelection Clone()
        {
            return (PaymentArrangementSelection)MemberwiseClone();
        }
    }
}
