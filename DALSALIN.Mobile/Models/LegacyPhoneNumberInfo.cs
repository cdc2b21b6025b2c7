/*
 * Phone entry in the legacy shape. Only Extension, LocationCode and Number are serialized;
 * IsModified, Type and PreviousNumber stay local through JsonIgnore.
 */
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Models
{
    public class LegacyPhoneNumberInfo
    {
        public string Extension { get; set; }
        public string LocationCode { get; set; }
        public string Number { get; set; }

        [JsonIgnore]
        public bool IsModified { get; set; }

        [JsonIgnore]
        public string Type { get; set; }

        [JsonIgnore]
        public string PreviousNumber { get; set; }
    }
}
