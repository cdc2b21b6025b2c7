/*
 * Forgot-username result that exposes one success flag through IForgotUsernameResponse.
 */
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Models
{
    public class ForgotUsernameResponse : IForgotUsernameResponse
    {
        public bool success { get; set; }
    }
}
