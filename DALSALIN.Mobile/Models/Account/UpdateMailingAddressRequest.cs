namespace DALSALIN.Mobile.Models.Account
{
    /// <summary>
    /// The mailing address sent to the service, with the flag that skips its address-quality check.
    /// </summary>
    public class UpdateMailingAddressRequest : AddressInfo
    {
        public bool skipDqm { get; set; }
    }
}
