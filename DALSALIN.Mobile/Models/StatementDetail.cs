/*
 * Detailed statement data. It holds current and previous amounts and dates, charge totals by
 * category and pledges. It also holds budget billing figures, the child accounts of a collective
 * bill and usage per meter. The lists have no initializer, so they stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    public class StatementDetail 
    {

        public double statementAmount { get; set; }
        /// <summary>
        /// The document id is a double here, while StatementMS keeps it as a string.
        /// </summary>
        public double statementDocumentId { get; set; }
        public DateTime statementDate { get; set; }
        public DateTime statementDueDate { get; set; }
        public DateTime previousStatementDate { get; set; }
        public double previousStatementAmount { get; set; }
        public double totalElecCharges { get; set; }
        public double totalGasCharges { get; set; }
        public double totalOtherCharges { get; set; }
        public double totalLeaseCharges { get; set; }
        public double totalPledges { get; set; }
        public string locationDescription { get; set; }
        public List<Pledges> pledges { get; set; }
        public string budgetBillPreviousDueDate { get; set; }
        public double previousBudgetBal { get; set; }
        public double budgetBillLastpayment { get; set; }
        public DateTime budgetBillStartdate { get; set; }
        public DateTime budgetBillEndDate { get; set; }
        public double budgetBillCurrentBudgetBal { get; set; }
        public bool billCorrectionFlag {get; set;} 
        public List<CollectiveChildAccounts> collectiveChildAccounts { get; set; }
        public List<Meters> meters { get; set; }
        public double previousTotalBalance { get; set; }

    }
}
