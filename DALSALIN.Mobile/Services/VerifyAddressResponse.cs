/*
 * One verified address, with premise and device location identifiers kept as strings.
 * ServiceAddressResponse carries a list of these.
 */
namespace DALSALIN.Mobile.Services
{
    public class VerifyAddressResponse
    {
        public string address1 { get; set; }

        public string address2 { get; set; }

        public string city { get; set; }

        public string postalCode { get; set; }

        public string premiseId { get; set; }

        public string deviceLocationId { get; set; }
    }
}
