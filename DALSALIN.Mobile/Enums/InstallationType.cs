namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum of various installation Types for the Meter.
    /// </summary>
    public enum InstallationType
    {
        /// <summary>
        /// To be used if the type is not known
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// Gas service
        /// </summary>
        GAS,

        /// <summary>
        /// Electric Service
        /// </summary>
        ELECTRIC,

        /// <summary>
        /// Lease Service
        /// </summary>
        LEASE,

        /// <summary>
        /// IntoLight Service
        /// </summary>
        INTOLIGHT,

        /// <summary>
        /// Other Service
        /// </summary>
        OTHER
    }
}
