namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// A model representing a verified service address.
    /// </summary>
    public class LegacyVerifyAddressInfo
    {
        /// <summary>
        /// the Id of the busines partner associated with this address
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Caller sets session ID, and service passes back for follow-up requests.
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// Status of the device at the address
        /// </summary>
        public string DeviceStatus { get; set; }

        /// <summary>
        /// Status of the address
        /// </summary>
        public string AddressStatus { get; set; }

        /// <summary>
        /// Address of the 'account'
        /// </summary>
        public LegacyAddressInfo Address { get; set; }
        /// <summary>
        /// Transaction id of the verification
        /// </summary>
        public string TransactionId { get; set; }
    }
}
