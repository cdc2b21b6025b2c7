/*
 * One usage point of an account, with its address, meter, integer meter type, connection state,
 * security hash and a list of OutageNotificationInfo. AccountInfo.UsagePoints holds these.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    public class LegacyUsagePoint
    {
        public string Id { get; set; }
        public string CompleteAddress { get; set; }
        public string MeterId { get; set; }
        public int MeterType { get; set; }
        public bool Connected { get; set; }
        public string SecurityHash { get; set; }
        public List<OutageNotificationInfo> OutageNotifications { get; set; }
        public string AccountNumber { get; set; }
    }
}
