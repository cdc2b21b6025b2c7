namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Partner Category enum values matching SAP spec
    /// </summary>
    /// <remarks>
    /// BUSINESS = organization,
    /// RESIDENTIAL=residential
    /// AUTHORIZED_CONTACT=authorizedContact
    /// Included in file as in future these could be aliased to presentation titles by AlaisAttribute
    /// </remarks>
    public enum PartnerCategory
    {
        /// <summary>
        /// The lower-case names equal the category values in the remarks, so ToString yields those
        /// strings.
        /// </summary>
        residential,
        organization,
        authorizedContact
    }
}
