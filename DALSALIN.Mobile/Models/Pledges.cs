/*
 * One pledge on a statement, with amount, source and status, listed in StatementDetail.pledges.
 */
namespace DALSALIN.Mobile.Models {
	public class Pledges
	{
        public double pledgeAmount { get; set; }
        public string pledgeSource { get; set; }
        public string pledgeStatus { get; set; }
	}
}
