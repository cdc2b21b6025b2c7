/*
 * Contract for a response object carrying a readable and writable sessionId string.
 */
namespace DALSALIN.Mobile.Services
{
    public interface ISessionIdResponse
    {
        string sessionId { get; set; }
    }

}
