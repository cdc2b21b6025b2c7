/*
 * Wire shape of the eligibility reply that GetEligibility copies field by field into
 * InstallmentEligibility.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class PAEligibilityResponse
    {
        public PAEligibilityResponse()
        {
            // The check is always true during construction, so a new instance starts with an empty
            // list. A later assignment can still set it to null, which is why GetEligibility reads
            // it with ?.
            if (installments == null)
            {
                installments = new List<InstallmentResponse>();
            }
        }

        public string status { get; set; }
        public string installmentPlanType { get; set; }
        public string frequency { get; set; }
        public string eligibility { get; set; }
        public string reasonCode { get; set; }
        public string reason { get; set; }
        public int numberOfInstallmentPermitted { get; set; }
        public List<InstallmentResponse> installments { get; set; }
    }
}
