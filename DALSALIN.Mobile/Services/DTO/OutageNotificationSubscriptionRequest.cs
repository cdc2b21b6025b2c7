/*
 * Request body for an outage-notification subscription by device location; Json.NET leaves out
 * phone or email when either is null.
 */
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Services.DTO
{
    public class OutageNotificationSubscriptionRequest
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string phoneNumber { get; set; }
        /// <summary>
        /// Being a long, this value is never null, so it is always written, as 0 when unset.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long deviceLocationId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string email { get; set; }
    }
}
