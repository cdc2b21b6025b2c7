using System;
using GalaSoft.MvvmLight;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Fields for an outage event preview
    /// </summary>
    public class OutageNotificationInfo : ObservableObject
    {

        private string id;
        private string serviceAddress;
        private DateTime etrTime;

        /// <summary>
        /// DALSALIN-OMS gateway generated outage number
        /// </summary>
        public string ID { get => id; set => Set(ref id, value); }
        /// <summary>
        /// The service address of the outage preview
        /// </summary>
        public string ServiceAddress
        {
            get => serviceAddress; set
            {
                Set(ref serviceAddress, value);
                // FormattedETR is raised here as well, so a new address also refreshes the
                // displayed restore time.
                RaisePropertyChanged(nameof(FormattedETR));
            }
        }
        /// <summary>
        /// The estimated restore time of the gateway generated outage.
        /// </summary>
        public DateTime ETRTime
        {
            get => etrTime; set
            {
                Set(ref etrTime, value);
                // FormattedETR has no setter, so this notification is the only way its bindings
                // refresh after ETRTime changes.
                RaisePropertyChanged(nameof(FormattedETR));
            }
        }
        /// <summary>
        /// The estimated restore time formatted for display
        /// </summary>
        public string FormattedETR
        {
            get
            {
                try
                {
                    // DateTime.MinValue marks an unknown restore time.
                    if (ETRTime == DateTime.MinValue)
                        return "Under Investigation";
                }
                catch (Exception)
                {
                    return "Under Investigation";
                }
                string formatted = string.Empty;
                // ETRTime is compared and formatted as stored, with no local-time conversion.
                // Example: 14:30 on the current day gives "2:30 PM today."; on any other day the
                // month, day and year follow the time.
                if (ETRTime.Date == DateTime.Today)
                    formatted = string.Format("{0} {1}", ETRTime.ToString("h:mm tt"), "today.");
                else
                    formatted = ETRTime.ToString("h:mm tt MMM dd, yyyy");
                return formatted;
            }
        }

        /// <summary>
        /// The account this outage has been found under.
        /// </summary>
        public AccountNumberUsagePointMapper UsagePointInfoWithAccountNumber { get; set; }

        /// <summary>
        /// Datetime of the outage being reported.
        /// </summary>
        public DateTime StartDateTime { get; set; }
    }
}
