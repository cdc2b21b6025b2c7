/*
 * Declares an auth result: access, id and refresh tokens, an int expiresIn, and flags for security
 * question and email verification.
 */
namespace DALSALIN.Mobile.Models
{
    public interface IAuthResponse
    {
        string jwtAccessToken { get; set; }
        bool requiresSecurityQuestion { get; set; }
        bool requiresEmailVerification { get; set; }
        string idToken { get; set; }
        int expiresIn { get; set; }
        string refreshToken { get; set; }
    }
}
