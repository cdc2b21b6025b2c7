/*
 * Contract for installment plans on a contract account: checking eligibility for a plan type,
 * frequency and installment count, listing payment arrangements, creating one and cancelling one.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public interface IInstallmentService
    {
        Task<InstallmentEligibility> GetEligibility(string contractAccountId, InstallmentPlanType installmentPlanType, string frequency, int numberOfInstallments, bool useCache = true);
        void GetHistory();
        Task<List<PaymentArrangement>> GetPaymentArrangement(string contactAccountId, bool useCache = true);
        Task<PaymentArrangement> CreatePaymentArrangement(string contractAccountId, PaymentArrangement paymentArrangement, string paymentFreqency, int numberOfInstallments, bool useCache = true);
        /// <summary>
        /// Cancellation names the arrangement by its long id within the contract account and
        /// returns a response object.
        /// </summary>
        Task<PACancellationResponse> CancelPaymentArrangement(string contractAccountId, long paymentArrangementId);

    }
}
