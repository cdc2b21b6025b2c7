namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// The server's business validation outcome for a security question; its fields are not read.
    /// </summary>
    public class BusinessValidationResult
    {
    }
}
