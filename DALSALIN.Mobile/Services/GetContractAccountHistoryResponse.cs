using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class GetContractAccountHistoryResponse
    {
        public List<ContractAccountHistoryItem> orchestartionResponse { get; set; }
    }

    /// <summary>
    /// One entry of the account history: type is "Bill due", "Payment", "BudgetBill" or "PaymentArrangement".
    /// </summary>
    public class ContractAccountHistoryItem
    {
        public string id { get; set; }
        public string type { get; set; }
        public double amount { get; set; }
        public string activityDate { get; set; }
        public string activityType { get; set; }
        public string dueDate { get; set; }
    }
}
