using System.Collections.Generic;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Sitecore content for the FAQ page; the <see cref="MobHelpCenterCategory"/> items are bound to the ui.
    /// </summary>
    public class FAQPageItem : SiteCoreBaseItem
    {

        /// <summary>
        /// Filled from the content item by name; null when the field is missing.
        /// </summary>
        public string MobPageTitle { get; set; }

        /// <summary>
        /// FAQ Questions categorized to engage the user with digestible topics that
        /// assist the customer in completingt their level one ticket as well as make it easier
        /// for the customer support specalists to take the call.
        /// </summary>
        public List<MobHelpCenterCategory> MobHelpCenterCategory { get; set; }
        public string MobileWebsiteLinkTitle { get; set; }
        public string MobileWebsiteFAQUrl { get; set; }



        /// <summary>
        /// Not part of the page content; stays null unless assigned.
        /// </summary>
        public  RelayCommand<object> NoResultsCommand { get; set; }
    }
}
