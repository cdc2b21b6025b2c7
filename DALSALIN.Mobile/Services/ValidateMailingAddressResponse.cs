/*
 * Validated mailing address together with its validity flag.
 */
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class ValidateMailingAddressResponse
    {
        public MailingAddressModel address { get; set; }
        public bool isValid { get; set; }
    }
}
