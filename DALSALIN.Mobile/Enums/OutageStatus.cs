using System;

namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum representing the different statuses an outage can have
    /// </summary>
    public enum OutageStatus
    {
        /// <summary>
        /// Active is value 0, so default(OutageStatus) reports an active outage.
        /// </summary>
        Active,
        Restored
    }
}
