/*
 * Wraps the injected request provider to answer three questions about the backend: what support
 * information the app should show, whether the outage-status endpoint answers with data, and how
 * quickly the microservice health check responds. All endpoint addresses come from
 * GlobalSetting.Instance. PingMicroserviceHealthCheck repeats slow pings. The static
 * ErrorFromMicroserviceNetworkHealthCheckResponse turns the final ping result into a user-facing
 * ErrorResponse, or null when the ping was healthy.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using System;
using System.Net;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public class GeneralInformationService : IGeneralInformationService
    {
        private readonly IRequestProvider _requestProvider;

        public GeneralInformationService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        public async Task<AppSupportResponse> GetAppSupport()
        {
            var uri = GlobalSetting.Instance.AppSupportEndPoint;
            return await _requestProvider.GetAsyncWithNoToken<AppSupportResponse>(uri, false);
        }

        public async Task<bool> IsConnected()
        {
            try
            {
                var uri = new UriBuilder($"{GlobalSetting.Instance.OutageStatusesEndpoint}").ToString();
                var result = await _requestProvider.GetAsync<OutageStatusesResponse>(uri, false);
                // Connectivity means a non-null response that carries a non-null OutageStatuses
                // collection, so an empty collection still counts as connected.
                return result?.OutageStatuses == null ? false : true;
            }
            catch
            {
                // Any exception, whether a network failure or a deserialisation error, is reported
                // as "not connected" and is not passed to the caller.
                return false;
            }
        }

        public async Task<MicroserviceNetworkHealthCheckResponse> PingMicroserviceHealthCheck(int MicroserviceHealthCheckRetries = 1)
        {
            var response = await _requestProvider.GetHealthCheckPingWithTimingInfo(GlobalSetting.Instance.MicroserviceHealthCheckEndPoint);
            // A null response makes the lifted comparison false, so it is never retried. Starting
            // from the default of 1, a retries count of 3 allows pings at counter values 1, 2 and
            // 3 to each trigger one more call, for up to four pings. The last response is returned
            // even if it is still slow.
            if (response?.HealthCheckTimeSpan > Utilities.Constants.HealthCheckTimeOutSeconds && MicroserviceHealthCheckRetries <= Utilities.Constants.MicroserviceHealthCheckRetriesCount)//Retry logic to check microservice health for 3 times
            {
                MicroserviceHealthCheckRetries++;
                return await PingMicroserviceHealthCheck(MicroserviceHealthCheckRetries);
            }
            return response;
        }

        public static ErrorResponse ErrorFromMicroserviceNetworkHealthCheckResponse(MicroserviceNetworkHealthCheckResponse response)
        {
            // The response must be non-null, because its status code is read before any check.
            if (response.HealthCheckStatusCode == HttpStatusCode.OK)
            {
                // The OK branch splits on timing. A time from the slow threshold up to the
                // timeout, inclusive, produces the network message. A time above the timeout
                // produces the system-issue message. A time below the slow threshold falls through
                // to null.
                if (response.HealthCheckTimeSpan >= Utilities.Constants.SlowNetworkThresholdSeconds &&
                    response.HealthCheckTimeSpan <= Utilities.Constants.HealthCheckTimeOutSeconds)
                {
                    return new ErrorResponse { Code = -1, Message = "Please check your network connection!" };
                }
                else if (response.HealthCheckTimeSpan > Utilities.Constants.HealthCheckTimeOutSeconds)
                {
                    return new ErrorResponse { Code = -1, Message = "We’re experiencing system issues. Please try again later." };
                }
            }
            else
            {
                return new ErrorResponse { Code = -1, Message = "We’re experiencing system issues. Please try again." };
            }
            // Null means no error: the status was OK and the ping finished under the slow-network
            // threshold.
            return null;
        }
    }
}
