namespace DALSALIN.Mobile.Models.UserPreference
{
    /// <summary>
    /// Info for UsageAlertEnrollment Page. Packages usage alert preference information.
    /// </summary>
    public class UsageAlertPreferences
    {
        /// <summary>
        /// Suggested threshold value.
        /// </summary>
        public float? suggestedThreshold { get; set; }

        /// <summary>
        /// The minimum amount the user can select
        /// </summary>
        public float? minThreshold { get; set; }

        /// <summary>
        /// The maximum amount a user can select
        /// </summary>
        public float? maxThreshold { get; set; }

        /// <summary>
        /// If the customer is eligible for usage alerts
        /// </summary>
        public bool? isEligible { get; set; }

        /// <summary>
        /// The reason if and only if <see cref="UsageAlertPreferences.isEligible"/> is 'false'.
        /// </summary>
        public string ineligibleReason { get; set; }
    }
}
