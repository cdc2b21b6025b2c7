namespace DALSALIN.Mobile.Validations.Common
{
    public class IsTrueRule<T> : IValidationRule<bool>
    {
        /// <summary>
        /// Gets or sets the validation message
        /// </summary>
        public string ValidationMessage
        {
            get;
            set;
        }

        public bool Check(bool value)
        {
            return value == true;
        }
    }
}
