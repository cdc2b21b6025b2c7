/*
 * One installation record with its premise, contract account, device location and installation
 * ids, its rate schedule, and its open and close dates.
 */
using System;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Installation History Item
    /// </summary>
    public class InstallationHistoryItem
    {
        public long PremiseId { get; set; }

        public string InstallationGuid { get; set; }

        public string InstallationType { get; set; }

        public long ContractAccountId { get; set; }
        public long InstallationId { get; set; }
        public long DeviceLocationId { get; set; }

        public DateTime OpenDate { get; set; }

        /// <summary>
        /// Non-nullable, so an unset close date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CloseDate { get; set; }

        public string RateSchedule { get; set; }
    } 
}
