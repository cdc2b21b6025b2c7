/*
 * One child account under a collective statement, with its service address and billed charges.
 */
namespace DALSALIN.Mobile.Models
{
    public class CollectiveChildAccounts
    {
        public long childContractAccountID { get; set; }
        public string serviceAddress { get; set; }
        public double billedcharges { get; set; }
    }
}
