/*
 * Budget bill history: a list of entries, each with an action, an amount and the date as text.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class BudgetBillHistoryResponse
    {
        public List<BudgetBillHistoryDetailedResponse> history { get; set; }
    }

    public class BudgetBillHistoryDetailedResponse
    {
        public string action { get; set; }
        public double amount { get; set; }
        public string date { get; set; }
    }
}
