/*
 * Declares the phone number field as a validatable string.
 */
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface IReportOutagePhoneNumberViewModel
    {
        ValidatableObject<string> PhoneNumber { get; set; }
    }
}
