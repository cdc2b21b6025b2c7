namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum with possible valued for notifications by source
    /// </summary>
    public enum NotificationSourceSystem
    {
        /// <summary>
        /// SAP is value 0, so an unset field of this type reads as SAP.
        /// </summary>
        SAP,
        SiteCore,
        Mobile,
        MessageBroadcast
    }
}
