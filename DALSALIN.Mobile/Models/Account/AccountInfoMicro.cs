/*
 * Holds one account's id, its two addresses, program flags, dates, status and balances as settable
 * properties with no logic.
 */
namespace DALSALIN.Mobile.Models.Account
{
    /// <summary>
    /// One account as the micro API returns it, in the account list and in the account details.
    /// </summary>
    public class AccountInfoMicro
    {
        public long ContractAccountId { get; set; }
        public AddressInfo ServiceAddress { get; set; }
        public AddressInfo MailingAddress { get; set; }
        public bool HasCarbon { get; set; }
        public bool HasSolar { get; set; }
        public bool HasGreenPower { get; set; }
        /// <summary>
        /// Dates are kept as the strings received, and nothing here parses them.
        /// </summary>
        public string StartDate { get; set; }
        public string StopDate { get; set; }
        public string Status { get; set; }
        public int NumOfDaysClosed { get; set; }
        /// <summary>
        /// Amounts are stored as doubles, so sums of them can carry binary rounding error.
        /// </summary>
        public double AmountDue { get; set; }
        public double PastDueAmount { get; set; }
        public string DueDate { get; set; }
        public bool Bankruptcy { get; set; }
        public bool Ebill { get; set; }
        public bool IsAutoPayEnabled { get; set; }
        public bool FeeIndicator { get; set; }
        public string DunningStatus { get; set; }
        public string billConsolidator { get; set; }
    }
}
