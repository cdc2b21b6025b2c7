#pragma warning disable  // Disables all the warnings  

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Specific mailing address for a customer in the mobile app
    /// </summary>
    public class MailingAddressModel
    {
        /// <summary>
        /// The City of the Mailing Address
        /// </summary>
        public string city { get; set; }
        /// <summary>
        /// The country of the Mailing Address-Hardcoded as 'US'
        /// </summary>
        public string country { get; set; }
        /// <summary>
        /// Address line one of the Mailing Address
        /// </summary>
        public string address1 { get; set; }
        /// <summary>
        /// Address line two of the mailing address
        /// </summary>
        public string address2 { get; set; }
        /// <summary>
        /// State of the mailing address
        /// </summary>
        public string stateOrProvince { get; set; }
        /// <summary>
        /// Zip code of the mailing address
        /// </summary>
        public string postalCode { get; set; }
    }
}
