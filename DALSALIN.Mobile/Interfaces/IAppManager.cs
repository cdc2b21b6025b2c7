/*
 * Declares the app-wide coordinator for signed-in data. It fetches accounts, usage points and
 * outage statuses, keeps usage points per account in session, and remembers the last viewed
 * account locally. It also refreshes login, tokens and session IDs. In-flight fetches are exposed
 * as settable Task properties, which lets callers await a fetch that has already started.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IAppManager
    {
        bool IsUserNavigatingThroughSpecificContractAccount { get; set; }

        Task AccountsFetchingTaskAsync { get; set; }

        Task UsagePointsFetchingForSpecificContractAccountTaskAsync { get; set; }

        Task OutageStatusesTaskAsync { get; set; }

        Task RefreshingAccountHistoryTaskAsync { get; set; }

        void InitiateDataFetching();

        Task GetAccountsAsync(bool useCache = true);

        Task GetUsagePointsFromServiceAsync(string accountNumber, bool useCache = true);

        Task GetUsagePointsForAllAccountsFromServiceAsync(bool useCache = true);

        /// <summary>
        /// Usage points are stored against an account number, and GetUsagePointsFromSession reads
        /// them back by the same key.
        /// </summary>
        void SetUsagePointInSession(string accountNumber, List<LegacyUsagePoint> usagePoints);

        List<LegacyUsagePoint> GetUsagePointsFromSession(string accountNumber);

        Task GetOutageStatusesAsync();

        void SaveLastViewedAccountToLocalDB(AccountInfo accountInfo);

        AccountInfo GetLastViewedAccountFromLocalDB();

        void SetupAfterAuthentication();

        void RegisterOutagesNotificationsTimer();

        Task UpdateSessionAndTransactionIDsAsync(bool useCache = false);

        Task RefreshAccountHistoryAsync(string contractAccountId, bool useCache = false);

        Task<SiteCoreRepositoryModel> GetSitecoreContentAsync();

        Task<bool> RefreshLoginAsync();

        Task<bool> RefreshAuthTokenAsync();

        Task<AppSupportResponse> GetAppSupportInfoAsync();

        void SetDeviceTokenForPush(string token);
    }
}
