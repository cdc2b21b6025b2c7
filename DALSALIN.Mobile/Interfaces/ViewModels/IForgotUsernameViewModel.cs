/*
 * Declares the forgot-username form's email field, its rule setup and a success flag.
 */
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface IForgotUsernameViewModel
    {
        ValidatableObject<string> Email { get; set; }
        bool IsSuccess { get; set; }

        void AddValidationRulesToEmail();
    }
}
