/*
 * Declares the outage operations that consumers depend on: a microservice health ping, outage
 * lookups by premises or by outage and contract number, outage reporting, installation address
 * lookup and a reachability check. The lookups take a useCache flag, which defaults to cached
 * except for the address lookup.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.METScoutSchema;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public interface IOutageService
    {
        Task<MicroserviceNetworkHealthCheckResponse> PingMicroserviceHealthCheck();

        Task<OutagesByLocationResponse> GetOutageMETGetOutagesByLocation(
            PremisesModel premisesModel,
            bool useCache = true);

        Task<OutagesResponse> GetOutageMETScoutOutageNumberAsync(
            string outageNumber,
            string contractnumber,
            bool useCache = true);

        /// <summary>
        /// ReportOutage returns the same type it accepts, so callers receive a
        /// ReportOutageParameters back.
        /// </summary>
        Task<ReportOutageParameters> ReportOutage(ReportOutageParameters reportOutageParameters);

        Task<VerifyOutageAddressResponse> GetAddressesAsync(
            string installationNumber,
            bool useCache = false);

        Task<bool> IsAuthOutageReachable();
    }
}
