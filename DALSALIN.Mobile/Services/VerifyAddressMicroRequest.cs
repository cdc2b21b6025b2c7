/*
 * Request body with street lines, city and postal code, used for address verification.
 */
namespace DALSALIN.Mobile.Services
{
    public class VerifyAddressMicroRequest
    {
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string PostalCode { get; set; }
    }
}
