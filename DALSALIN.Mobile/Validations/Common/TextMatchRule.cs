using System;
using DALSALIN.Mobile.Validations.Core;

namespace DALSALIN.Mobile.Validations.Common
{
    /// <summary>
    /// Validates whether the given text matches the expected text, ignoring case
    /// </summary>
    /// <typeparam name="T">Must be of char strings</typeparam>
    public class TextMatchRule<T> : ITextMatchRule<T>
    {
        /// <summary>
        /// Gets or sets the value to be matched against
        /// </summary>
        public string TextTobeMatched { get; set; }        
        
        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null || string.IsNullOrEmpty(this.TextTobeMatched))
            {
                return false;
            }

            var valueToCheck = value as string;


            return this.TextTobeMatched.Equals(valueToCheck, StringComparison.CurrentCultureIgnoreCase);

        }
    }
}
