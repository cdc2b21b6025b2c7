/*
 * Holds only whether the e-bill enrollment succeeded.
 */
namespace DALSALIN.Mobile.Models.Account
{
    public class EnrollEBillResponse
    {
        public bool successful { get; set; }
    }
}
