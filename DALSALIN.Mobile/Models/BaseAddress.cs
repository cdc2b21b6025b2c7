namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// the required properties for an address in the DALSALIN MS environment
    /// </summary>
	public class BaseAddress
	{
        /// <summary>
        /// City the address is in
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Address line 1
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// On Address2 would go the optional information for the address if the adress was an appartment.
        /// </summary>
        public string Address2 { get; set; }
        /// <summary>
        /// zip code
        /// </summary>
        public string PostalCode { get; set; }


    }
}
