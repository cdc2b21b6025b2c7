namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Defines possible Relationship types for multi-customer accounts.
    /// Does Not affect anything about an account.
    /// </summary>
    public enum Relationship
    {
        /// <summary>
        /// The default value is spouse, and other is last with value 5.
        /// </summary>
        spouse,
        roommate,
        propertyManager,
        employee,
        president,
        other
    }
}
