/*
 * Result of a cancel call: a success flag and a status message.
 */
namespace DALSALIN.Mobile.Services.DTO.Response
{
    public class CancelMoveInResponse
    {
        public bool success { get; set; }
        public string statusMessage { get; set; }
    }
}
