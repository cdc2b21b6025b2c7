/*
 * Carries one session identifier and implements ISessionIdResponse.
 */
namespace DALSALIN.Mobile.Services
{
    public class SessionIdResponse : ISessionIdResponse
    {
        public string sessionId { get; set; }
    }
}
