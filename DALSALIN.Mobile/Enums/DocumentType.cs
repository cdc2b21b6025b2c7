namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// This enum distinguishes types of docuemnts to return from the Document endpoint
    /// </summary>
    public enum DocumentType
    {
        /// <summary>
        /// Default Document Type
        /// </summary>
        Correspondence = 0,

        /// <summary>
        /// Document is instance of PDF version of Bill
        /// </summary>
        AccountStatement = 1
    }
}
