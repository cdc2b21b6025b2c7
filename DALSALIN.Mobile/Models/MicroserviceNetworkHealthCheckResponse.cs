using System.Net;
using System.Net.Http;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Packages the response state, and the time it took for a microservice network
    /// call to be made.
    /// </summary>
    public class MicroserviceNetworkHealthCheckResponse
    {
        /// <summary>
        /// Packages the response of the http request made for health check.
        /// </summary>
        public HttpStatusCode HealthCheckStatusCode { get; set; }
        /// <summary>
        /// The length of time the health check + http request took to complete.
        /// </summary>
        public int HealthCheckTimeSpan { get; set; }
    }
}
