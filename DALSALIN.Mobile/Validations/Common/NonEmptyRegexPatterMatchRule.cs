/*
 * Regex rule that treats an empty field as valid, so only filled-in text is checked.
 */
using DALSALIN.Mobile.Validations.Core;
using DALSALIN.Mobile.Validations.Helpers;

namespace DALSALIN.Mobile.Validations.Common
{
    public class NonEmptyRegexPatterMatchRule<T> : IRegexPatternMatchRule<T>
    {
        public string RegexPatternTobeMatched { get; set; }

        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            // Null, empty or non-string input, or an unset pattern, passes; requiring a value must
            // come from another rule.
            if (string.IsNullOrEmpty(value as string) || string.IsNullOrEmpty(this.RegexPatternTobeMatched))
            {
                return true;
            }

            // Otherwise the text must match the configured pattern.
            return RegexPatternChecker.IsMatched(value as string, this.RegexPatternTobeMatched);
        }
    }
}
