namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Types of product enrolled in for a customer
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// There is no none member, so a default value is Greenpower.
        /// </summary>
        Greenpower,
        Solar,
        Carbon
    }
}
