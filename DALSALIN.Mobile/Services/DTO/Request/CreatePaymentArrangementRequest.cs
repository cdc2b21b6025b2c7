/*
 * Payment arrangement request: the channel, the type, a TestRun text flag, the frequency, the
 * number of payments permitted, and the list of installments.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class CreatePaymentArrangementRequest
    {
        public string Channel { get; set; }
        public string ArrangementType { get; set; }
        public string TestRun { get; set; }
        public string Frequency { get; set; }
        public int NoOfPaymentsPermitted { get; set; }
        public List<InstallmentRequest> Installments { get; set; }
    }
}
