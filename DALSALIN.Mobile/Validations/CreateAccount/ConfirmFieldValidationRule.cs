using DALSALIN.Mobile.Validations.Core;

namespace DALSALIN.Mobile.Validations.CreateAccount
{
    /// <summary>
    /// Confirm field validation
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <remarks>
    /// This class is used for comparing reference values with passed value
    /// It is currently used for confirming password and email
    /// </remarks>
    public class ConfirmFieldValidationRule<T> : IValidationRule<T>
    {
        public ConfirmFieldValidationRule()
        {
        }

        /// <summary>
        /// Reference field value used for comparison
        /// </summary>
        public string ReferenceFieldValue { get; set; }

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

            string fieldValue = value as string;

            return fieldValue == this.ReferenceFieldValue;

        }
    }
}
