/*
 * Result of a forgot-password request, reduced to a single success flag.
 */
namespace DALSALIN.Mobile.Models
{
    public class ForgotPasswordResponse
    {
        public bool success { get; set; }
    }
}
