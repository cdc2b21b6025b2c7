using DALSALIN.Mobile.Validations.Core;
using DALSALIN.Mobile.Validations.Helpers;

namespace DALSALIN.Mobile.Validations.CreateAccount
{
    /// <summary>
    /// Account number validation
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AccountNumberValidationRule<T> : IValidationRule<T>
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

            string accountNumberToBeValidated = value as string;
            return (accountNumberToBeValidated.Length == 12 && RegexPatternChecker.IsMatched(accountNumberToBeValidated, "^[0-9]+$"));
        }
    }
}
