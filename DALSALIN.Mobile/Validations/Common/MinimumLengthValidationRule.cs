/*
 * Passes a value only when it is a non-null string at least MinimumLength characters long.
 */
using DALSALIN.Mobile.Validations.Core;

namespace DALSALIN.Mobile.Validations.Common
{
    public class MinimumLengthValidationRule<T> : IMinimumLengthValidationRule<T>
    {
        public int MinimumLength { get; set; }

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

            var valueToCheck = value as string;

            // A non-string value makes the lifted comparison null, which counts as false;
            // MinimumLength 3 passes "abc" and fails "ab".
            return valueToCheck?.Length >= this.MinimumLength;

        }
    }
}
