/*
 * Declares outage calls: listing outage events and getting outage status for one usage point or
 * for all. It also declares reporting an outage with or without sign-in, and subscribing to
 * notifications by device location ID or by outage event ID.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IOutageService
    {
        Task<OutageEvents> GetOutageEventsAsync();

        Task<bool> SubscribeToNotificationsWithDeviceLocationIDAsync(string deviceLocationId, string emailAddress, string phoneNumber);

        Task<OutageNotificationSubscriptionResponse> SubscribeToNotificationsWithEventIdAsync(string outageEventID, string emailAddress, string phoneNumber);

        /// <summary>
        /// The unauthenticated report takes session and transaction IDs explicitly, while the
        /// authenticated one takes an account number and a usage point.
        /// </summary>
        Task<bool> ReportUnAuthenticatedOutageAsync(string sessionId, string addressId, string phoneNumber, string transactionId);

        Task<OutageStatusMicroResponse> GetOutageStatusForUsagePointAsync(string accountNumber,
            string deviceLocationId, bool useCache = false);

        Task<OutageStatusesResponse> GetOutageStatusesAsync();

        Task<bool> ReportAuthenticatedOutageAsync(string accountNumber, LegacyUsagePoint data,
            string phoneNumber);
    }
}
