/*
 * Request body for subscribing by order id instead of device location; Json.NET leaves out any of
 * the three strings that is null.
 */
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Services.DTO
{
    public class OutageNotificationSubscriptionWithEventIDRequest
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string phoneNumber { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string orderId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string email { get; set; }
    }
}
