using Newtonsoft.Json.Linq;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Wrapper for the results returned from sitecore
    /// </summary>
	public class SitecoreDTO
	{
        /// <summary>
        /// Untyped for generic types
        /// </summary>
		public JArray Results { get; set; }
	}
}
