using System;
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// usesStaticContent, and lastUpdated not set, and shouldn't be used.
    /// </summary>
    public class OmsOutagePageItem : SiteCoreBaseItem
    {
        /// <summary>
        /// Last updated time, not serialized
        /// </summary>
        [JsonIgnore]
        public DateTime lastUpdated { get; set; }
        /// <summary>
        /// not used
        /// </summary>
        [JsonIgnore]
        public bool usesStaticContent { get; set; }
    }
}
