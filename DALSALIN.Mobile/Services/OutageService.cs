/*
 * Builds outage requests and sends them through the injected IRequestProvider, one call per
 * method, with no state besides that provider. Each method reads its endpoint from
 * GlobalSetting.Instance, wraps it in a UriBuilder and passes the resulting string on. Reads use
 * GetAsync. Reports and subscriptions use PostAsync when a response body is wanted, and
 * NoContentReturningPostAsync when only a success flag comes back. Both outage reports reuse
 * LegacyCreateOutageRequest but fill different fields of it.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Utilities;
using System;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// The outage operations over the micro API. Statuses have no micro endpoint and still come
    /// from the legacy one.
    /// </summary>
    public class OutageService : Interfaces.IOutageService
    {
        /// <summary>
        /// The only collaborator; every HTTP call in this class goes through it.
        /// </summary>
        private readonly IRequestProvider requestProvider;

        public OutageService(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider;
        }

        public async Task<OutageEvents> GetOutageEventsAsync()
        {
            // The endpoint setting is a format string, and the outage micro-API version fills its
            // placeholder; true is the same flag GetOutageStatusForUsagePointAsync passes as
            // useCache.
            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.OutageEventsEndpoint_MicroAPI, GlobalSetting.Instance.Outage_MicroAPIVersion));
            return await requestProvider.GetAsync<OutageEvents>(uri.ToString(), true);
        }

        public async Task<OutageStatusMicroResponse> GetOutageStatusForUsagePointAsync(string accountNumber, string deviceLocationId, bool useCache = false)
        {
            // The id is appended as-is with no separator, so the endpoint setting must already end
            // where the id begins.
            var uri = new UriBuilder($"{GlobalSetting.Instance.OutageStatusForUsagePointEndpoint_MicroAPI}{deviceLocationId}");
            return await requestProvider.GetAsync<OutageStatusMicroResponse>(uri.ToString(), useCache);
        }

        public async Task<OutageStatusesResponse> GetOutageStatusesAsync()
        {
            var uri = new UriBuilder(GlobalSetting.Instance.OutageStatusesEndpoint);
            // Statuses are always requested with true, the same flag used as useCache in the
            // usage-point read.
            return await requestProvider.GetAsync<OutageStatusesResponse>(uri.ToString(), true);
        }

        public async Task<bool> ReportAuthenticatedOutageAsync(string accountNumber, LegacyUsagePoint data, string phoneNumber)
        {
            // A signed-in report identifies the meter and usage point and sets the numeric
            // OutageType to 0; AddressID, SessionId and TransactionId stay null.
            var outageRequest = new LegacyCreateOutageRequest
            {
                CallbackPhoneNumber = phoneNumber,
                CompleteAddress = data.CompleteAddress,
                MeterId = data.MeterId,
                UsagePointId = data.Id,
                OutageType = 0
            };

            var uri = new UriBuilder(GlobalSetting.Instance.AuthenticatedOutageAccountNumberEndpoint_MicroAPI);
            var microResponse = await requestProvider.PostAsync<ReportAuthenticateOutageResponse>(uri.ToString(), outageRequest);
            // A null response yields false without calling the mapper; otherwise the mapper's
            // result decides success.
            return microResponse != null && MicroAPIToLegacyMapper.Map(microResponse);
        }

        public async Task<bool> ReportUnAuthenticatedOutageAsync(string sessionId, string addressId, string phoneNumber, string transactionId)
        {
            // An anonymous report carries a type code, address id, session and transaction instead
            // of meter and usage point data.
            var outageRequest = new LegacyCreateOutageRequest
            {
                CallbackPhoneNumber = phoneNumber,
                OutageTypeCode = "AOUT",
                AddressID = addressId,
                SessionId = sessionId,
                TransactionId = transactionId
            };

            var uri = new UriBuilder(GlobalSetting.Instance.ReportUnAuthenticatedEndPoint_MicroAPI);
            return await requestProvider.NoContentReturningPostAsync(uri.ToString(), outageRequest);
        }

        public async Task<bool> SubscribeToNotificationsWithDeviceLocationIDAsync(string deviceLocationId, string emailAddress, string phoneNumber)
        {
            var subscriptionRequest = new OutageNotificationSubscriptionRequest
            {
                deviceLocationId = Convert.ToInt64(deviceLocationId),
                email = emailAddress,
                phoneNumber = phoneNumber
            };

            var uri = new UriBuilder(GlobalSetting.Instance.OutageNotificationSubscribeEndpoint);
            return await requestProvider.NoContentReturningPostAsync(uri.ToString(), subscriptionRequest);
        }

        public async Task<OutageNotificationSubscriptionResponse> SubscribeToNotificationsWithEventIdAsync(string outageEventID, string emailAddress, string phoneNumber)
        {
            var subscriptionRequest = new OutageNotificationSubscriptionWithEventIDRequest
            {
                orderId = outageEventID,
                email = emailAddress,
                phoneNumber = phoneNumber
            };

            var uri = new UriBuilder(GlobalSetting.Instance.OutageNotificationSubscribeWithEventIDEndpoint);
            // The event id travels as the string field orderId, and the parsed response object is
            // returned to the caller.
            return await requestProvider.PostAsync<OutageNotificationSubscriptionResponse>(uri.ToString(), subscriptionRequest);
        }
    }
}
