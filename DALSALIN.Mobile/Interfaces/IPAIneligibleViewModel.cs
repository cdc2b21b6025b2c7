/*
 * Declares a page showing an ineligibility reason beside an account info control, loaded through
 * OnLoadInitializer.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IPAIneligibleViewModel
    {
        string IneligibleReason { get; set; }
        IAccountInfoControlViewModel AccountInfoControlViewModel { get; set; }

        Task OnLoadInitializer(bool useCache = true);
    }
}
