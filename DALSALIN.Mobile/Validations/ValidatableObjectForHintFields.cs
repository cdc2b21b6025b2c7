using System.Collections.Generic;
using System.Linq;

namespace DALSALIN.Mobile.Validations
{
    /// <summary>
    /// Validatable object with validation rules that are able to avoid few validations/error messages on UI when validation fails
    /// </summary>
    /// <typeparam name="T">type of value</typeparam>
    public class ValidatableObjectForHintFields<T> : ValidatableObject<T>
    {
        private bool canShowHiddenErrorMessage;

        /// <summary>
        /// List of hint messages whose errors are kept apart from the other error messages.
        /// </summary>
        List<string> HintMesages = new List<string>();

        /// <summary>
        /// Initializes the given hints list that need to be hidden.
        /// </summary>
        /// <param name="hintMessages">Array of error messages that are used to filter and maintain seperate visibilty of UI components</param>
        public ValidatableObjectForHintFields(List<string> hintMessages)
        {
            this.HintMesages = hintMessages;
        }

        public bool CanShowHiddenErrorMessage

        {
            get { return canShowHiddenErrorMessage; }
            set { SetProperty(ref canShowHiddenErrorMessage, value); }
        }


        /// <summary>
        /// Validate content with validations and populates various properties
        /// </summary>
        /// <returns>true if passes validations</returns>
        public override bool Validate()
        {
            var result = base.Validate();
            CanShowHiddenErrorMessage = result ? false : Errors.Any(q => !HintMesages.Contains(q));
            
            return result;
        }
    }
}
