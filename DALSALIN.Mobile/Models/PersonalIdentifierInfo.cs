using System;
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Packages the user id.
    /// </summary>
    public class PersonalIdentifierInfo
    {
        
        /// <summary>
        /// Type of the identifier
        /// </summary>
        [JsonProperty(PropertyName = "identifierType")]
        public string IdentifierType { get; set; }
        /// <summary>
        /// Business partner id
        /// </summary>
        [JsonProperty(PropertyName = "bpId")]
        public string BPID { get; set; }
        /// <summary>
        /// The actual username, just pass the email the coustomer entered in
        /// </summary>
        [JsonProperty(PropertyName = "identifierNo")]
        public string IdenetifierNumber { get; set; }
        /// <summary>
        /// Required for federate
        /// </summary>
        [JsonProperty(PropertyName = "idEntryDate")]
        public string IdEntryDate { get; set; }
    }
}
