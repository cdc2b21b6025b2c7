namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enumeration of the different phone types.
    /// </summary>
    public enum PhoneType
    {
        /// <summary>
        /// NONE is value 0, so an unset phone type reads as NONE.
        /// </summary>
        NONE,
        HOME,
        CELL,
        WORK
    }
}
