/*
 * Success flag and message returned after a username update.
 */
namespace DALSALIN.Mobile.Services
{
    public class UsernameUpdateResponse
    {
        public string message { get; set; }
        public bool success { get; set; }
    }
}
