namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// The type of terms and conditions
    /// </summary>
    public enum TermsAndConditionsType
    {
        /// <summary>
        /// General Terms of service
        /// </summary>
        Default,

        /// <summary>
        /// Terms of service for Carbon Balance
        /// </summary>
        CarbonBalance,

        /// <summary>
        /// Terms of service for GreenPower and Solar
        /// </summary>
        GreenPowerAndSolar,

        /// <summary>
        /// Terms of service for Start Service Text SMS
        /// </summary>
        StartServiceTextSMS,

        /// <summary>
        /// Terms of service for start service ebill
        /// </summary>
        StartServiceEbill,

        /// <summary>
        /// Terms of service for Notification and Alert User Really Does Not Want to Miss
        /// </summary>
        NotificationSMS,

        /// <summary>
        /// Terms of service for Notification and Alert User  Wants to Use
        /// </summary>
        NotificationCallMe
    }
}
