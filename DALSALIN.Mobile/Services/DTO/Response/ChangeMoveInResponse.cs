/*
 * Result of a change call: a success flag and a status message.
 */
namespace DALSALIN.Mobile.Services.DTO.Response
{
    public class ChangeMoveInResponse
    {
        public bool success { get; set; }
        public string statusMessage { get; set; }
    }
}
