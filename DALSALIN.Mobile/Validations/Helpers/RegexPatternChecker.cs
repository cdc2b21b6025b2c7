/*
 * Static helpers the validation rules share for regex matching and for reducing text to its
 * digits.
 */
using System.Text.RegularExpressions;

namespace DALSALIN.Mobile.Validations.Helpers
{
    /// <summary>
    /// Helper routines predominantly needed for validations
    /// </summary>
    public static class RegexPatternChecker
    {
        public static bool IsMatched(string validatableValue, string pattern)
        {
            // Regex.IsMatch finds a match anywhere in the text unless the pattern is anchored with
            // ^ and $.
            return Regex.IsMatch(validatableValue, pattern);
        }


        public static string GetDigitsFromString(string validatableValue)
        {
            if (string.IsNullOrEmpty(validatableValue))
            {
                // Null or empty input is returned unchanged.
                return validatableValue;

            }

            var regex = new Regex(@"[^\d]");

            // Every non-digit character is removed, so "A1-B2" becomes "12".
            return regex.Replace(validatableValue, "");

        }
    }
}
