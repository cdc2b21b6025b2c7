/*
 * Validation rule carrying, as a string, the regular expression pattern to match.
 */
namespace DALSALIN.Mobile.Validations.Core
{
    public interface IRegexPatternMatchRule<T> : IValidationRule<T>
    {
        string RegexPatternTobeMatched { get; set; }
    }
}
