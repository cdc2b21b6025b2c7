namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum for Eligibility (Yes/No)
    /// </summary>
    public enum Eligibility
    {
        /// <summary>
        /// Yes
        /// </summary>
        Y,

        /// <summary>
        /// No
        /// </summary>
        N
    }
}
