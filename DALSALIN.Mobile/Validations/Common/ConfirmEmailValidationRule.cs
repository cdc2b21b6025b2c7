using System;

namespace DALSALIN.Mobile.Validations.Common
{
    public class ConfirmEmailValidationRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Reference field value used for comparison
        /// </summary>
        public string ReferenceFieldValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage
        {
            get;
            set;
        }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }

            // Email id's shouldn't be case sensitive
            return (value as string)?.Trim()?.ToLower() == ReferenceFieldValue?.Trim()?.ToLower();
        }
    }
}
