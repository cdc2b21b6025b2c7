/*
 * Declares rule setup for the name-as-per-bill and account number fields.
 */
namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface ICreateAccountViewModel
    {
        void AddValidationsToNameAsPerBill();
        void AddValidationsToAccountNumber();
    }
}
