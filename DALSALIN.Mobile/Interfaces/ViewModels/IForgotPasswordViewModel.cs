/*
 * Declares the forgot-password form's email and user name fields, a success flag, and rule setup
 * for each field.
 */
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface IForgotPasswordViewModel
    {
        ValidatableObject<string> Email { get; set; }
        ValidatableObject<string> UserName { get; set; }
        bool IsSuccess { get; set; }
        void AddValidationRulesToEmail();
        void AddValidationRulesToUsername();
    }
}
