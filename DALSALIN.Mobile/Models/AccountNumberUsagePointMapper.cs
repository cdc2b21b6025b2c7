using Newtonsoft.Json;
namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// A wrapper that packages a useage point to a particular account number/or service address
    /// </summary>
    public class AccountNumberUsagePointMapper
    {
        
        /// <summary>
        /// Account Number of the particular usage point
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// Usage point wrapper pertaining to the queried UsagePointNumber
        /// </summary>
        public LegacyUsagePoint UsagePointValue { get; set; }

    }
}
