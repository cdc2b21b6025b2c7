namespace DALSALIN.Mobile.Validations.Common
{
    /// <summary>
    /// Verifies the given input value is not Null or Empty
    /// </summary>
    /// <typeparam name="T">Input value type</typeparam>
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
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

            return !string.IsNullOrWhiteSpace(value as string);
        }
    }
}
