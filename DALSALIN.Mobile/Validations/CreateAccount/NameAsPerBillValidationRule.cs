using DALSALIN.Mobile.Validations.Core;
using DALSALIN.Mobile.Validations.Helpers;

namespace DALSALIN.Mobile.Validations.CreateAccount
{
    /// <summary>
    /// This class for validating Name as per Bill 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NameAsPerBillValidationRule<T> : IValidationRule<T>
    {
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

            return RegexPatternChecker.IsMatched(value as string, @"^\D+$");
        }
    }
}
