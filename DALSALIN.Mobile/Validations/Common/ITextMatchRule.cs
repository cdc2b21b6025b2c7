/*
 * Validation rule carrying the text a value is compared against.
 */
namespace DALSALIN.Mobile.Validations.Common
{
    public interface ITextMatchRule<T> : IValidationRule<T>
    {
        string TextTobeMatched { get; set; }
    }
}
