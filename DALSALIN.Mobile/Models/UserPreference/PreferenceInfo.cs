using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.UserPreference
{
    /// <summary>
    /// Preference Information for any type of preference for a customer
    /// </summary>
	public class PreferenceInfo
	{
        /// <summary>
        /// Business Partner Id from DALSALIN.Customer MS
        /// </summary>
        public int BpId { get; set; }

        /// <summary>
        /// Contract account id
        /// </summary>
        public long ContractAccountId { get; set; }

        /// <summary>
        /// Outage, maybe others
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Outage etc..
        /// </summary>
        public string PreferenceType { get; set; }

        /// <summary>
        /// Email or Push
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// Optional contact type
        /// </summary>
        public string ContactType { get; set; }

        /// <summary>
        /// The contact value such as the email, or any string value assigned to a device token
        /// </summary>
        public string ContactValue { get; set; }

        /// <summary>
        /// true or false if the contactvalue has opted to receive notifications.
        /// </summary>
        public bool IsSubscribed { get; set; }
        /// <summary>
        /// Date the terms were accepted
        /// </summary>
        public string TermsAcceptedDate { get; set; }
        /// <summary>
        /// Created date
        /// </summary>
        public string CreatedDate { get; set; }
        /// <summary>
        /// Last updated date of the notification preference
        /// </summary>
        public string LastUpdated { get; set; }
        /// <summary>
        /// Do not disturb flag
        /// </summary>
        public bool DoNotDisturb { get; set; }
        /// <summary>
        /// Dnd start time
        /// </summary>
        public string DoNotDisturbStart { get; set; }
        /// <summary>
        /// Dnd end time
        /// </summary>
        public string DoNotDisturbEnd { get; set; }
        /// <summary>
        /// Additional attributes
        /// </summary>
        public Dictionary<string, string> Attributes { get; set; }
    }
}
