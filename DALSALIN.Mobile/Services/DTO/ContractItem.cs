/*
 * Contract data for one premise: the business agreement id, the security deposit amount, and two
 * pairs of From/To DateTime bounds.
 */
using System;

namespace DALSALIN.Mobile.Services.DTO
{
    public class ContractItem
    {
        public long PremiseID { get; set; }
        public string BusinessAgreementID { get; set; }
        public double SecDepositAmt { get; set; }
        public DateTime AllowMIDteFrom { get; set; }
        public DateTime AllowMIDteTo { get; set; }
        public DateTime AllowMODteFrom { get; set; }
        public DateTime AllowMODteTo { get; set; }
    }
}
