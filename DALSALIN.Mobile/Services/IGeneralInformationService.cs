/*
 * Contract for fetching app support data, checking connectivity, and pinging a microservice health
 * check with a retry count defaulting to 1.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.DTO;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public interface IGeneralInformationService
    {
        Task<AppSupportResponse> GetAppSupport();

        Task<bool> IsConnected();

        Task<MicroserviceNetworkHealthCheckResponse> PingMicroserviceHealthCheck(int MicroserviceHealthCheckRetries = 1);
    }
}
