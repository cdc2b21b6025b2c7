using System.Collections.Generic;
using System.Linq;

namespace DALSALIN.Mobile.Validations.Common
{

    /// <summary>
    /// Validates security question as per the supplied reference
    /// </summary>
    /// <typeparam name="T">Must be of char strings</typeparam>
    public class SecurityQuestionValidationRule<T> : IValidationRule<T>
    {
        public List<string> ValidatableQuestions;
        public SecurityQuestionValidationRule()
        {            
        }


        /// <summary>
        /// First Security Question
        /// </summary>
        public string ReferenceFieldOneValue
        {
            get;
            set;
        }

        /// <summary>
        /// Second Security Question
        /// </summary>
        public string ReferenceFieldTwoValue
        {
            get;
            set;
        }

        /// <summary>
        /// Third Security Question
        /// </summary>
        public string ReferenceFieldThreeValue
        {
            get;
            set;
        }


        /// <summary>
        /// Fourth Security Question
        /// </summary>
        public string ReferenceFieldFourValue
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
            if(value == null)
            {
                return false;
            }


            if (value != null && !string.IsNullOrEmpty(value as string) && this.ValidatableQuestions.Contains(value as string))
            {
                return false;
            }

            return true;
        }
    }
}
