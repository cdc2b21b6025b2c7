/*
 * Contract for loading content from the server or storm-based sources, reporting success as a
 * bool, and for building or returning a SiteCoreRepositoryModel and loading the OMS outage page
 * item.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Models.Sitecore;

namespace DALSALIN.Mobile.Services
{
    public interface ISitecoreContentService
    { 
        Task<bool> LoadAndStoreServerBasedContentAsync();

        Task<bool> LoadStormBasedContentAsync();

        Task<SiteCoreRepositoryModel> GenerateStaticSitecoreContentAsync();

        Task<SiteCoreRepositoryModel> GetContentAsync();

        Task<OmsOutagePageItem> LoadAndStoreOmsOutageContentAsync();
    }
}
