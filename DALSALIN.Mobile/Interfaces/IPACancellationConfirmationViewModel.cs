/*
 * Declares a page view model made of an account info control and a balance panel, loaded through
 * OnLoadInitializerAsync.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IPACancellationConfirmationViewModel
    {
        IAccountInfoControlViewModel AccountInfoControlViewModel { get; set; }       
        IPAAccountBalanceViewModel PAAccountBalanceViewModel { get; set; }

        Task OnLoadInitializerAsync(bool useCache = true);
    }
}
