using DALSALIN.Mobile.Validations.Core;

namespace DALSALIN.Mobile.Validations.Common
{
    /// <summary>
    /// Validates whether the length of the given trimmed text is in the range of min and max lengths
    /// </summary>
    /// <typeparam name="T">Must be of char strings</typeparam>
    public class RangeValidationRuleWithTrim<T> : IRangeValidationRule<T>
    {
        /// <summary>
        /// Gets or sets the minimum number
        /// </summary>
        public int MinimumLength { get; set; }

        /// <summary>
        /// Gets or sets the maximum range
        /// </summary>
        public int MaxLength { get; set; }


        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }

            var valueToCheck = (value as string)?.Trim();


            return (valueToCheck.Length >= this.MinimumLength && valueToCheck.Length <= this.MaxLength);
        }
    }
}
