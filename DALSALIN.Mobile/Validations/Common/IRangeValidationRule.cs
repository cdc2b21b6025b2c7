/*
 * Validation rule carrying integer minimum and maximum lengths, both settable.
 */
namespace DALSALIN.Mobile.Validations.Common
{
    public interface IRangeValidationRule<T> : IValidationRule<T>
    {
        int MinimumLength { get; set; }
        int MaxLength { get; set; }
    }
}
