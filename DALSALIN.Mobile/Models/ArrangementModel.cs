using DALSALIN.Mobile.Services.DTO.Response;


namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Groups one account's payment arrangement with its statement details, installment eligibility
    /// and balance due, alongside the account number.
    /// </summary>
    public class ArrangementModel
    {
        /// <summary>
        /// Gets or sets the Account Number.
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets the Payment Arrangement details.
        /// </summary>
        public PaymentArrangement PaymentArrangement { get; set; }

        /// <summary>
        /// Gets or sets the CurrentBillDetail of the Account.
        /// </summary>
        public StatementDetail StatementDetails { get; set; }

        /// <summary>
        /// Gets or sets the InstallmentEligibility of the Account.
        /// </summary>
        public InstallmentEligibility InstallmentEligibility { get; set; }

        /// <summary>
        /// Gets or sets the DueAmountdetail of the Account.
        /// </summary>
        public BalanceDueResponse BalanceDue { get; set; }
    }
}
