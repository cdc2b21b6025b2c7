using System;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// All the Sitecore content the app uses, one item per page or feature.
    /// </summary>
    public class SiteCoreRepositoryModel
    {
        public HomePageItem HomePageItem { get; set; }

        public BillingDetailPageItem BillingDetailPageItem { get; set; }

        public FAQPageItem FAQPageItem { get; set; }

        public MobContactPageItem MobContactPageItem { get; set; }

        public MobileErrorMessagesItem MobileErrorMessagesItem { get; set; }

        public OutageMapItem OutageMapItem { get; set; }

        public PartialStartServiceApplicationItem PartialStartServiceApplicationItem { get; set; }

        public PaymentArrangementItem PaymentArrangementItem { get; set; }

        public StartSvcLandingPageItem StartSvcLandingPageItem { get; set; }

        /// <summary>
        /// When the content was loaded or stored.
        /// </summary>
        public DateTime lastUpdated { get; set; }

        public bool usesStaticContent { get; set; }
    }
}
