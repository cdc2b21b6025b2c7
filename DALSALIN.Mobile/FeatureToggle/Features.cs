namespace DALSALIN.Mobile.FeatureToggle
{
    /// <summary>
    /// FeatureToggle are managed as Shared Class ,
    /// And calls goes directly using class  
    /// </summary>
    public static class Features
    {
        /// <summary>
        ///  Users can receive notifications when their monthly bill exceeds a user-set threshold
        /// </summary>
        public static Feature UsageAlerts = new Feature
        {
            Name = nameof(UsageAlerts),
            Description = "Users can receive notifications when their monthly bill exceeds a user-set threshold",
            Enabled = true
        };

        /// <summary>
        ///  Instead of Security Questions, use 2-factor authentication by requiring email verification
        /// </summary>
        public static Feature EmailVerification = new Feature
        {
            Name = nameof(EmailVerification),
            Description = "Instead of Security Questions, use 2-factor authentication by requiring email verification",
            Enabled = true
        };

        /// <summary>
        /// User can opt-in or out for bill due reminder notifications via notification preference settings
        /// </summary>
        public static Feature BillDueReminderNotification = new Feature
        {
            Name = nameof(BillDueReminderNotification),
            Description = "User can opt-in or out for bill due reminder notifications via notification preference settings",
            Enabled = true
        };
    }
}
