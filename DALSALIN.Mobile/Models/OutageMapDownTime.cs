namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Information about the MobileWeb's Outage Map's gis down time.
    /// </summary>
    public class OutageMapDownTime
    {
        /// <summary>
        /// DALSALIN Outage Map is running and is enabled
        /// </summary>
        public bool MapEnabled { get; set; }

        /// <summary>
        /// The DALSALIN Outage Map is disabled, the map will notify the user of the GIS message from here.
        /// </summary>
        public string DisabledMessage { get; set; }

        /// <summary>
        /// Contains the url for the GIS APIs.
        /// </summary>
        public string MapUrl { get; set; }

        /// <summary>
        /// Text shown when no estimated restore time is known
        /// </summary>
        public string NullTimeText { get; set; }
    }
}
