/*
 * Lookup result holding the bpId and whether the customer already has a web account.
 */
namespace DALSALIN.Mobile.Models
{
    public class CustomerLookUp
    {
        public string bpId { get; set; }
        public bool hasWebAccount { get; set; }
    }
}
