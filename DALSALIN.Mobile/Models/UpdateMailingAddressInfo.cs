#pragma warning disable  // Disables all the warnings

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Info related to updating a mailing address to be sent to the service
    /// to verify on the backend. 
    /// </summary>
    public class UpdateMailingAddressInfo : AddressInfo
    {
        /// <summary>
        /// Creates an empty mailing address update
        /// </summary>
        public UpdateMailingAddressInfo()
        {
        }

        /// <summary>
        /// Update the mailing info to match the service address
        /// </summary>
        public bool IsSameAsServiceAddress { get; set; }
        /// <summary>
        /// make the update for all accounts 
        /// </summary>
        public bool IsSameAddressForAllAccounts { get; set; }
        /// <summary>
        /// Delivery region of the mailing address
        /// </summary>
        public string DeliveryRegion { get; set; }
        /// <summary>
        /// These three are plain bool flags that default to false when not set or absent from the
        /// json.
        /// </summary>
        public bool FormattedAddress { get; set; }
        /// <summary>
        /// Both flags are independent; nothing in this class keeps them mutually exclusive.
        /// </summary>
        public bool IsStandardMailingAddressEnabled { get; set; }
        public bool IsOtherMailingAddressEnabled { get; set; }
    }
}
