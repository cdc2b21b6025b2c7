/*
 * Validation rule carrying float minimum and maximum bounds and an allowed decimal-place count.
 */
namespace DALSALIN.Mobile.Validations.Common
{
    public interface INumericalRangeValidationRule<T> : IValidationRule<T>
    {
        float MinValue { get; set; }
        float MaxValue { get; set; }
        int NumDecimalPlaces { get; set; }
    }
}
