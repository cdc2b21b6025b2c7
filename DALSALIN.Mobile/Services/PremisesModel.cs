/*
 * Premises shape that IOutageService takes for outage lookup by location; contract dates are
 * strings.
 */
namespace DALSALIN.Mobile.Services
{
    public class PremisesModel
    {
        public Models.AddressInfo serviceAddress { get; set; }

        public string installationAccountNumber { get; set; }

        public string contractAccountStartDate { get; set; }

        public string contractAccountEndDate { get; set; }
    }
}
