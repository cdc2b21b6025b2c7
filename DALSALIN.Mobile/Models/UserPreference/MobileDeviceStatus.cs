using System;

#pragma warning disable

namespace DALSALIN.Mobile.Models.UserPreference
{
    /// <summary>
    /// Packaging for the device token with the bpId used when persisted to the data store
    /// </summary>
    public class MobileDeviceStatus
    {
        /// <summary>
        /// Notification device token
        /// </summary>
        public string MobileDeviceToken { get; set; }
        /// <summary>
        /// Timestamp the status 
        /// </summary>
        public DateTimeOffset? StatusDate { get; set; }
        /// <summary>
        /// Bpid the device token belongs to
        /// </summary>
        public long? BpId { get; set; }
        /// <summary>
        /// Device type of the current device
        /// </summary>
        public string DeviceType { get; set; }
        /// <summary>
        /// True or false if the current device is 'enrolled' for push notifcations
        /// </summary>
        public bool Enrolled { get; set; }
        /// <summary>
        /// CSR flag indicating the customer has opted out of push notifcations
        /// </summary>
        public string StatusChange { get; set; }
    }
}
