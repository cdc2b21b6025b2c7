/*
 * Holds only whether the submitted personal identifiers matched.
 */
namespace DALSALIN.Mobile.Services
{
    public class ValidatePersonalIdentifierResponse
    {
        public bool piiMatch { get; set; }
    }
}
