/*
 * One help-center category whose MobFAQTopicCategory list nests topics, each holding its
 * MobFAQuestion list.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// A help center category of FAQ topics
    /// </summary>
	public class MobHelpCenterCategory : SiteCoreBaseItem
	{
        public string Name { get; set; }
        public string CategoryIconDescription { get; set; }
        public string MobileWebsiteUrl { get; set; }
        public string eGainTopic { get; set; }
        public List<MobFAQTopicCategory> MobFAQTopicCategory { get; set; }

        /// <summary>
        /// Null until assigned, and nothing here sets or invokes it.
        /// </summary>
        public RelayCommand<object> TapFAQResultsCommand { get; set; }
	}
}
