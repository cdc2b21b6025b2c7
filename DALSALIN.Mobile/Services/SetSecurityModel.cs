/*
 * One security update request, with its update-existing flag and validation result.
 */
namespace DALSALIN.Mobile.Services
{
    public class SetSecurityModel
    {
        public bool updateExisting { get; set; }
        public UpdateSecurityModel request { get; set; }
        public BusinessValidationResult businessValidationResult { get; set; }
    }
}
