/*
 * Reply carrying one personal-identifier record, plus an error message and an HTTP status kept as
 * a string.
 */
using Newtonsoft.Json;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class PersonalIdentiferResponse
    {
        public PersonalIdentifierTypeDTO bpIdType { get; set; }

        public string errorMessage { get; set; }

        public string httpStatusCode { get; set; }
    }

    public class PersonalIdentifierTypeDTO
    {
        /// <summary>
        /// The JsonProperty names map camelCase JSON keys onto these PascalCase properties. For
        /// example, "identifierNo" fills IdenetifierNumber.
        /// </summary>
        [JsonProperty(PropertyName = "identifierType")]
        public int IdentifierType { get; set; }

        [JsonProperty(PropertyName = "bpId")]
        public string BPID { get; set; }

        [JsonProperty(PropertyName = "identifierNo")]
        public string IdenetifierNumber { get; set; }

        [JsonProperty(PropertyName = "idEntryDate")]
        public string IdEntryDate { get; set; }
    }
}
