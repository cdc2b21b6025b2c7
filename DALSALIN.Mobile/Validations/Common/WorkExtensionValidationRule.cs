/*
 * Optional-field regex check: empty or non-string input passes, anything else must match the
 * configured pattern.
 */
using DALSALIN.Mobile.Validations.Core;
using DALSALIN.Mobile.Validations.Helpers;

namespace DALSALIN.Mobile.Validations.Common
{
    public class WorkExtensionValidationRule<T> : IValidationRule<T>
    {
        public string RegexPatternTobeMatched { get; set; }

        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            string stringToValidateWith = value as string;
            // Blank input passes so the extension can be left out.
            if (string.IsNullOrEmpty(stringToValidateWith))
            {
                return true;
            }

            // The pattern is applied to the text exactly as entered, without trimming or stripping
            // characters.
            return RegexPatternChecker.IsMatched(stringToValidateWith, this.RegexPatternTobeMatched);
        }
    }
}
