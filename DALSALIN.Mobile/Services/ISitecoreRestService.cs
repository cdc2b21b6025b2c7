/*
 * Contract fetching a SitecoreDTO from the server, either for a given item id or, without
 * arguments, for outage map, OMS outage or payment arrangement content.
 */
using DALSALIN.Mobile.Models.Sitecore;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public interface ISitecoreRestService
    {
        Task<SitecoreDTO> GetSitecoreContentFromServerAsync(string itemID);

        Task<SitecoreDTO> GetSitecoreOutageMapFromServerAsync();

        Task<SitecoreDTO> GetSitecoreOmsOutageFromServerAsync();

        Task<SitecoreDTO> GetSitecorePaymentArrangementContentFromServerAsync();
    }
}
