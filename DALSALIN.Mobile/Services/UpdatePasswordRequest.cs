/*
 * Request body carrying the current password and the new password.
 */
namespace DALSALIN.Mobile.Services
{
    public class UpdatePasswordRequest
    {
        public string OldPassword { get; set; }

        public string NewPassword { get; set; }
    }
}
