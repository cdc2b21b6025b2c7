/*
 * Request body with the new username and the account password.
 */
namespace DALSALIN.Mobile.Services
{
    public class UpdateUsernameRequest
    {
        public string NewUsername { get; set; }

        public string Password { get; set; }
    }
}
