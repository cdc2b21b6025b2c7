/*
 * Declares the guest payment form: account number and ZIP code as validatable fields, commands for
 * binding, and editing handlers. It also declares rule setup for both fields, an overall validity
 * check, button status updates, the make-payment action and ResetPage.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IMakePaymentUnauthenticatedViewModel
    {
        ValidatableObject<string> AccountNumber { get; set; }
        ValidatableObject<string> ZipCode { get; set; }
        ICommand MakePaymentCommand { get; set; }
        ICommand ValidateAccountNumberCommand { get; set; }
        ICommand ValidateZipCodeCommand { get; set; }
        void OnAccountNumberChanging();
        void OnZipCodeEditing();
        Task OnMakePaymentClicked();
        bool IsAllFieldsValid();
        void UpdateMakePaymentButtonStatus();
        void AddValidationsToAccountNumber();
        void AddValidationRulesToZipCode();
        void ResetPage();
    }
}
