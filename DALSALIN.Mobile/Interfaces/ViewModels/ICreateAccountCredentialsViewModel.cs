/*
 * Declares rule setup for each credential field of account creation, with separate rules for
 * confirm password and confirm email.
 */
namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface ICreateAccountCredentialsViewModel
    {
        void AddValidationRulesToUserName();
        void AddValidationRulesToPassword();
        void AddValidationRuleToConfirmPassword();
        void AddValidationRulesToEmail();
        void AddValidationRuleToConfirmEmail();
        void AddValidationRulesToPhoneNumber();
    }
}
