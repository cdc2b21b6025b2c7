/*
 * Eligibility for changing the bill due date, with each allowed range given as a pair of unparsed
 * date strings.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.Account
{
    public class ChangeBillDueDate
    {
        public bool isEligible { get; set; }
        public List<EligibleDateRange> eligibleDateRanges { get; set; }
    }

    public class EligibleDateRange
    {
        public string Fromdate { get; set; }
        public string Todate { get; set; }
    }
}
