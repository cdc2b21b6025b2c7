/*
 * Tokens returned by authentication, together with flags saying whether a security question or
 * email verification is required.
 */
namespace DALSALIN.Mobile.Models
{
    public class AuthResponse : IAuthResponse
    {
        public string jwtAccessToken { get; set; }

        public bool requiresSecurityQuestion { get; set; }

        public bool requiresEmailVerification { get; set; }

        public string idToken { get; set; }

        public int expiresIn { get; set; }

        public string refreshToken { get; set; }
    }
}
