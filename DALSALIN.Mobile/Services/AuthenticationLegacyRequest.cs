/*
 * Username, password and email address for a legacy authentication request.
 */
namespace DALSALIN.Mobile.Services
{
    public class AuthenticationLegacyRequest
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string EmailAddress { get; set; }
    }
}
