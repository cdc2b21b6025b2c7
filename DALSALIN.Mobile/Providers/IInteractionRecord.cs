/*
 * Declares creating a customer interaction record from account interaction data.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.Providers
{
    public interface IInteractionRecord
    {
        Task<CustomerInteractionResponse> CreateAsync(AccountInteractionRecord data);
    }
}
