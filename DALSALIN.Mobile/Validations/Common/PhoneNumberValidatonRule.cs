using System;
using DALSALIN.Mobile.Validations.Core;
using DALSALIN.Mobile.Validations.Helpers;

namespace DALSALIN.Mobile.Validations.Common
{
    /// <summary>
    /// Validates whether the given phone number has the expected number of digits
    /// </summary>
    /// <typeparam name="T">Must be of char strings</typeparam>    
    public class PhoneNumberValidatonRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage { get; set; }
        public int PhoneNumberLength { get; set; }

        public bool Check(T value)
        {

            var validatableValue = value as string;

            if (string.IsNullOrEmpty(validatableValue))
            {
                return true;
            }

            try
            {
                return RegexPatternChecker.GetDigitsFromString(validatableValue).Length.Equals(this.PhoneNumberLength);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(Check));
            }

            return false;
        }

    }
}
