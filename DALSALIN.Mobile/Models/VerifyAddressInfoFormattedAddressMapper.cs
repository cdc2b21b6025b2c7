namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// When we run the verify address api call, we extract the formatted address
    /// from the verify address info and assign it to the backend static address text
    /// variable
    /// </summary>
    public class VerifyAddressInfoFormattedAddressMapper
    {
        /// <summary>
        /// Verify address info
        /// </summary>
        public VerifyAddressInfoFormattedAddressMapper() { }

        /// <summary>
        /// The verify address info
        /// </summary>
        public LegacyVerifyAddressInfo VerifyAddressInfo { get; set; }

        /// <summary>
        /// Formatted Address backend text
        /// </summary>
        public string FormattedAddress { get; set; }
        
    }
}
