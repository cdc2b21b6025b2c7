/*
 * Pairs a ServiceAddress with one preformatted display string for it.
 */
namespace DALSALIN.Mobile.Models
{
    public class FormattedServiceAddress
    {
        public FormattedServiceAddress()
        {
        }

        public ServiceAddress ServiceAddressInfo { get; set; }

        public string FormattedAddress { get; set; }
    }
}
