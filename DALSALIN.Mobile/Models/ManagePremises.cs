using System;
using Newtonsoft.Json;
namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Packages the Account Number, Service Address, MoveOutDate of a customer
    /// </summary>
    public class ManagePremises
    {
        /// <summary>
        /// ServiceAddress (Premise) for which a manage premise has been requested
        /// </summary>
        public string ServiceAddress { get; set; }
        /// <summary>
        /// Account Number the Customer has moved from
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// Selected item for picker, this value is a testId-- ex: electric3
        /// </summary>
        public string SelectedPickerItem { get; set; }
        /// <summary>
        /// As a string, the move in date for this service.
        /// </summary>
        public string MoveInDate { get; set; }
        /// <summary>
        /// Move out date for the service to move from
        /// </summary>
        public DateTime MoveOutDate { get; set; }

        /// <summary>
        /// PremiseID of the service to move from
        /// </summary>
        [JsonIgnore]
        public long PremiseID { get; set; }
        /// <summary>
        /// Service Address object
        /// </summary>
        public ServiceAddress ServiceAddressValue { get; set; }

        /// <summary>
        /// Start days that should be selectable on the date picker
        /// </summary>
        public DateTime ChangeStartDateFrom { get; set; }
        /// <summary>
        /// Last day in range to produce on the start service date picker
        /// </summary>
        public DateTime ChangeStartDateTo { get; set; }

    }
}
