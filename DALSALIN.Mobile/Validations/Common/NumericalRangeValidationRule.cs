using DALSALIN.Mobile.Validations.Core;
using System;
namespace DALSALIN.Mobile.Validations.Common
{
    /// <summary>
    /// Validates whether the given number is in the range of min and max numbers
    /// </summary>
    /// <typeparam name="T">Must be of string type holding a number</typeparam>
    public class NumericalRangeValidationRule<T> : INumericalRangeValidationRule<T>
    {
        /// <summary>
        /// Maximum Decimals Allowed
        /// </summary>
        public int NumDecimalPlaces { get; set; } = 2;


        /// <summary>
        /// Gets or sets the minimum number
        /// </summary>
        public float MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum range
        /// </summary>
        public float MaxValue { get; set; }


        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage { get; set; }

        private string _configuredMessage;

        public bool Check(T value)
        {
            if (_configuredMessage != null)
            {
                ValidationMessage = _configuredMessage;
                _configuredMessage = null;
            }

            if (value == null)
            {
                return false;
            }

            float? textAsNum = null;

            var amountText = value as string;
            if (!string.IsNullOrEmpty(amountText) && float.TryParse(amountText, out float result))
            {
                textAsNum = result;
                double multiplier = Math.Pow(10, NumDecimalPlaces);


                if ((float)(textAsNum * multiplier) != (float)Math.Floor((float)(textAsNum * multiplier)))
                {
                    _configuredMessage = ValidationMessage;
                    ValidationMessage = $"Only {NumDecimalPlaces} decimal places are allowed.";
                    return false;
                }
            }
            else
            {
                return false;
            }


            return (textAsNum.HasValue && textAsNum.Value >= MinValue && textAsNum.Value <= MaxValue);
        }
    }
}
