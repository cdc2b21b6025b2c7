/*
 * Declares the sign-in form: user name and password fields, rule setup for both, success and
 * appearing flags, and UserSignInAsync to perform the sign-in.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface ISignInViewModel
    {
        ValidatableObject<string> UserName { get; set; }
        ValidatableObject<string> Password { get; set; }
        bool IsSignInSuccess { get; set; }
        bool IsOnAppearing { get; set; }
        void AddValidationRulesToUserNamePassword();
        Task UserSignInAsync();
    }
}
