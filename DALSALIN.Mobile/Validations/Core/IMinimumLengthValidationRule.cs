/*
 * Validation rule carrying a settable integer minimum length for values.
 */
namespace DALSALIN.Mobile.Validations.Core
{
    public interface IMinimumLengthValidationRule<T> : IValidationRule<T>
    {
        int MinimumLength { get; set; }
    }
}
