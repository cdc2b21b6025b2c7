using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.UserPreference
{
    /// <summary>
    /// A notification preference of a customer for a category and channel.
    /// </summary>
    public class NotificationPreference
    {
        /// <summary>
        /// Business Partner Id
        /// </summary>
        public int bpId { get; set; }
        /// <summary>
        /// Contract Account Id
        /// </summary>
        public long contractAccountId { get; set; }

        /// <summary>
        /// Source Id
        /// </summary>
        public long sourceId { get; set; }
        /// <summary>
        /// Outage, planned outage.
        /// </summary>
        public string category { get; set; }

        /// <summary>
        /// Sub category
        /// </summary>
        public string subCategory { get; set; }

        /// <summary>
        /// Source system
        /// </summary>
        public string sourceSystem { get; set; }
        /// <summary>
        /// Preference type
        /// </summary>
        public string preferenceType { get; set; }
        /// <summary>
        /// Email or Push
        /// </summary>
        public string channel { get; set; }
        /// <summary>
        /// contact type optional
        /// </summary>
        public string contactType { get; set; }
        /// <summary>
        /// Contact frequency
        /// </summary>
        public int contactFrequency { get; set; }
        /// <summary>
        /// User email or mobile device token
        /// </summary>
        public string contactValue { get; set; }
        /// <summary>
        /// true or false if the contact is subscribed.
        /// </summary>
        public bool isSubscribed { get; set; }
        /// <summary>
        /// Date time of when the terms were accepted.
        /// </summary>
        public string termsAcceptedDate { get; set; }
        /// <summary>
        /// Status of the accepted terms
        /// </summary>
        public int termsAcceptedStatus { get; set; }
        /// <summary>
        /// Date the Notification Preference entity was created
        /// </summary>
        public string createdDate { get; set; }
        /// <summary>
        /// Date the notification preference was updated for this category, contact etc...
        /// </summary>
        public string lastUpdated { get; set; }

        /// <summary>
        /// Do not disturb flag
        /// </summary>
        public bool doNotDisturb { get; set; }
        /// <summary>
        /// Dnd start time
        /// </summary>
        public string doNotDisturbStart { get; set; }
        /// <summary>
        /// Dnd end time
        /// </summary>
        public string doNotDisturbEnd { get; set; }
        /// <summary>
        /// Mobile device
        /// </summary>
        public string mobileDevice { get; set; }
        /// <summary>
        /// Sap id
        /// </summary>
        public string sapId { get; set; }
        /// <summary>
        /// Device tokens
        /// </summary>
        public List<string> mobileDeviceTokens { get; set; }
        /// <summary>
        /// primary bpid
        /// </summary>
        public double primaryBpId { get; set; }
        /// <summary>
        /// Additional attributes
        /// </summary>
        public Dictionary<string, string> attributes { get; set; }
    }
}
