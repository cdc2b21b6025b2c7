/*
 * Holds a list of subscription results, each giving a success flag, an id and the target string.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO
{
    public class OutageNotificationSubscriptionResponse
    {
        public List<OutageNotificationSubscriptionStatus> response { get; set; }
    }

    public class OutageNotificationSubscriptionStatus
    {
        public bool success { get; set; }
        public string id { get; set; }
        public string target { get; set; }
    }
}
