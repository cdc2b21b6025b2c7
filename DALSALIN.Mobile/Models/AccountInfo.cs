/*
 * Extends the shared account fields with billing, service and status data, and composes a
 * multi-line status text for display. AccountInfoDescription puts a closed or active label in
 * front of the base AccountDescription. It then appends the due-status text that the app's helper
 * builds from DueDate, PayAmount and the closed flag. AccountInfoDescriptionWithNewLine adds one
 * more trailing line break.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.Models
{
    public class AccountInfo : AccountBase
    {
        public DateTime DueDate { get; set; }
        public string FeeIndicator { get; set; }
        public bool IsEligibleForEnergyCenter { get; set; }
        public DateTime LastStatementDate { get; set; }        
        public DateTime LastStatementDueDate { get; set; }
        public DateTime NextStatementDate { get; set; }
        public double LastStatementDueAmount { get; set; }
        public string ViewBillLink { get; set; }
        public double BalanceForward { get; set; }
        public double PayAmount { get; set; }
        public double PastDueAmount { get; set; }
        public bool PaperlessIndicator { get; set; }
        public int ServicesProvided { get; set; }
        public bool IsNonConsumption { get; set; }        
        public string LastStatementToken { get; set; }
        public bool IsAccountActive { get; set; }
        public bool IsAutoPayEnabled { get; set; }
        public List<LegacyUsagePoint> UsagePoints { get; set; }
        public bool HasElectricService { get; set; }
        public bool HasGasService { get; set; }
        public bool HasCarbon { get; set; }
        public bool HasSolar { get; set; }
        public bool HasGreenPower { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        /// <summary>
        /// Any value above zero makes AccountInfoDescription treat the account as closed; zero or a
        /// negative count means active.
        /// </summary>
        public int numOfDaysClosed { get; set; }
        public string DunningStatus { get; set; }
        public bool Ebill { get; set; }
        public string billConsolidator { get; set; }

        public string AccountInfoDescription
        {
            get
            {
                var isClosed = numOfDaysClosed > 0;
                // For example, numOfDaysClosed 3 and account "123" with no address give the closed
                // label, a space, "123" and a line break, followed by the helper's text.
                var statusDescription = ((isClosed) ? AppResources.ClosedAccountText : AppResources.ActiveAccountText) + " " + AccountDescription + "\n";
                // The closed flag is passed on as well, so the helper gets the same status that
                // chose the label.
                return statusDescription + App.Locator.Helper.GetDueStatusString(DueDate, PayAmount, isClosed);
            }
        }
        public string AccountInfoDescriptionWithNewLine
        {
            get
            {
                return AccountInfoDescription + "\n";
            }
        }
    }
}
