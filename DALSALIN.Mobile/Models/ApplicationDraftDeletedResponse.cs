/*
 * JSON reply that reports whether a draft application was deleted.
 */
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Models
{
    public class ApplicationDraftDeletedResponse
    {
        [JsonProperty("isDeleted")]
        public bool IsDeleted { get; set; }
    }
}
