using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// A FAQ topic with its questions
    /// </summary>
	public class MobFAQTopicCategory :SiteCoreBaseItem
	{
        public string Name { get; set; }
        public string eGainTopic { get; set; }
        /// <summary>
        /// Null when the field is absent from the json.
        /// </summary>
        public List<MobFAQuestion> MobFAQuestion { get; set; }
    }
}
