namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Sitecore content for the start service landing page.
    /// </summary>
    public class StartSvcLandingPageItem : SiteCoreBaseItem
    {
        public string StartSvcLandPageTitle { get; set; }
        public string StartSvcHeaderLabel1 { get; set; }
        /// <summary>
        /// Several lines in one text; the view model splits it into its lines.
        /// </summary>
        public string StartSvcHeaderLabel2 { get; set; }
        public string StartSvcHeaderLabel3 { get; set; }
        public string StartSvcOption1Title { get; set; }
        public string StartSvcOption1Desc { get; set; }
        public string StartSvcOption2Title { get; set; }
        public string StartSvcOption2Desc { get; set; }
        public string StartSvcOption3Title { get; set; }
        public string StartSvcOption3Desc { get; set; }
        public string ExistingCustomerPopupTitle { get; set; }
        public string ExistingCustomerPopupMessage { get; set; }
        public string CTA1Title { get; set; }
        public string CTA2LinkTitle { get; set; }
        public string GoToWebUrl { get; set; }
    }
}
