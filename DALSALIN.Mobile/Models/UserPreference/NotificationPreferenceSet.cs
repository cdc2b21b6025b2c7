using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.UserPreference
{
    /// <summary>
    /// A preference type for bulk preferences
    /// </summary>
    public class NotificationPreferenceSet
    {
        /// <summary>
        /// Preference Type of all of the array objects below
        /// </summary>
        public string preferenceType { get; set; }
        /// <summary>
        /// List of Notification Preferences
        /// </summary>
        public List<NotificationPreference> preferences { get; set; }
    }
}
