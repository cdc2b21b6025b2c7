/*
 * Declares a response that carries only a success flag.
 */
namespace DALSALIN.Mobile.Models
{
    public interface IForgotUsernameResponse
    {
        bool success { get; set; }
    }
}
