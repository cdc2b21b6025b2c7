/*
 * Outcome flag and message returned when reporting an outage.
 */
namespace DALSALIN.Mobile.Services
{
    public class ReportAuthenticateOutageResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
    }
}
