/*
 * Statement summary with its dates kept as text. A null DueDate is left out when serializing.
 * BillingAndPayment.BillInfo holds one of these.
 */
using Newtonsoft.Json;

namespace DALSALIN.Mobile.Models
{
    public class Statement
    {
        public double AmountDue { get; set; }

        public string StatementDate { get; set; }

        public bool StatementImageAvail { get; set; }

        public string StatementToken { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DueDate { get; set; }
        
    }
}
