using System.Collections.Generic;
using System.Linq;
using DALSALIN.Mobile.Exceptions;

namespace DALSALIN.Mobile.Validations
{
    /// <summary>
    ///  Validatable object with validation rules which are being fed
    /// </summary>
    /// <typeparam name="T">type of value</typeparam>
    public class ValidatableObject<T> : ExtendedBindableObject
    {
        /// <summary>
        /// IsValid backing field
        /// </summary>
        private bool? isValid;

        /// <summary>
        /// Validatable value backing field
        /// </summary>
        private T validatableValue;

        /// <summary>
        /// Error list backing field
        /// </summary>
        private List<string> errorsList = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public ValidatableObject()
        {
            this.Errors = new List<string>();
            this.Validations = new List<IValidationRule<T>>();
        }

        /// <summary>
        /// Gets or sets Value which is validateable
        /// </summary>
        public T Value
        {
            get => this.validatableValue;
            set => this.SetProperty(ref this.validatableValue, value);
        }

        /// <summary>
        /// Gets or sets Validations to be applied
        /// </summary>
        public IList<IValidationRule<T>> Validations { get; set; }

        /// <summary>
        /// Gets or sets Is passing all validations
        /// </summary>
        public bool? IsValid
        {
            get => this.isValid;
            set => this.SetProperty(ref this.isValid, value);
        }

        /// <summary>
        /// Gets or sets Errors which are predominantly string lists
        /// </summary>
        public List<string> Errors
        {
            get => this.errorsList;
            set => this.SetProperty(ref this.errorsList, value);
        }

        /// <summary>
        /// Validate content with validations and populates various properties
        /// </summary>
        /// <returns>true if passes validations</returns>
        public virtual bool Validate()
        {
            this.Errors.Clear();

            if (this.Validations == null)
            {
                throw new ExtendedArgumentException(string.Format("No validation rules are set for property: {0}, so can't be validated", this.Value));
            }

            IEnumerable<string> validations = this.Validations.Where(v => !v.Check(this.Value))
                                                         .Select(v => v.ValidationMessage);

            this.Errors = validations.ToList();

            this.IsValid = !this.Errors.Any();

            return this.IsValid.HasValue && this.isValid.Value;
        }
    }
}
