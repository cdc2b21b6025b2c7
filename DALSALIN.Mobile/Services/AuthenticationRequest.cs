/*
 * Username, password and email sent to authenticate a user.
 */
namespace DALSALIN.Mobile.Services
{
    public class AuthenticationRequest
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }
    }
}
