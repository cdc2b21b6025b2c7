namespace DALSALIN.Mobile.Interfaces
{
    /// <summary>
    /// The account-creation confirmation view model. Callers use the concrete
    /// CreateAccountConfirmationVM, so nothing is asked through this interface.
    /// </summary>
    public interface ICreateAccountConfirmationVM
    {
    }
}
