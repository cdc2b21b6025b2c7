namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Sitecore content for the outage map and the storm alert banners.
    /// </summary>
    public class OutageMapItem : SiteCoreBaseItem
    {
        /// <summary>
        /// "1" shows the storm alert on the landing and home pages.
        /// </summary>
        public string ShowLandingAlert { get; set; }
        public string AlertLandingTitle { get; set; }
        public string AlertLandingText { get; set; }
        /// <summary>
        /// A hex color, written with its "#".
        /// </summary>
        public string AlertLandingHeaderColor { get; set; }
        /// <summary>
        /// Height of the expanded alert text, as a number in a string.
        /// </summary>
        public string LandingAlertHeight { get; set; }

        /// <summary>
        /// "1" shows the storm alert on the outages page.
        /// </summary>
        public string ShowOutageAlert { get; set; }
        public string AlertOutageTitle { get; set; }
        public string AlertOutageText { get; set; }
        public string AlertOutageHeaderColor { get; set; }
        public string OutageAlertHeight { get; set; }

        public string OutageTrackerStatus1Text { get; set; }
    }
}
