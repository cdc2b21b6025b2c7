/*
 * Flat model of one installation at a premise, holding identifiers, the move-in window, ownership
 * and contract, lease, disconnect status and eligibility for renewable programs.
 */
using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Installation DTO
    /// Model Class: This class abstracts the installation API
    /// </summary>
    public class Installation
    {
        public Int64 InstallationId { get; set; }
        public Boolean MoveInEligibility { get; set; }
        public String DivisionId { get; set; }
        public long PremiseId { get; set; }
        public String InstallationGuid { get; set; }
        public Int64 BusinessPartnerId { get; set; }
        public String CurrentOwner { get; set; }
        public Int64 OwnerContractAccountId { get; set; }
        /// <summary>
        /// The non-nullable DateTime fields read as DateTime.MinValue when no value is set.
        /// </summary>
        public DateTime MoveInDateFrom { get; set; }
        public DateTime MoveInDateTo { get; set; }
        public DateTime FutureMoveInDate { get; set; }
        public String Fraud { get; set; }
        public String StreetLight { get; set; }
        public String Lease { get; set; }
        public Double LeaseAmount { get; set; }
        public String orderPrinted { get; set; }
        public String LeaseType { get; set; }
        public string ProcessVariant { get; set; }
        /// <summary>
        /// LastBillEndDate and DisconnectDate are strings, not DateTime, so their format is
        /// whatever the source supplies.
        /// </summary>
        public String LastBillEndDate { get; set; }
        public String DisconnectStatus { get; set; }
        public String DisconnectSource { get; set; }
        public String DisconnectDate { get; set; }
        public Int32 DisconnectDays { get; set; }
        public Int32 DisconnectBusinessDays { get; set; }
        public Int32 availableSolarBlocks { get; set; }
        /// <summary>
        /// Nothing here initializes this list, so it stays null unless a value is assigned.
        /// </summary>
        public List<String> MeterNumbers { get; set; }
        public Boolean IsGreenPowerEligible { get; set; }
        public Boolean IsSolarChoiceEligible { get; set; }
        public Boolean IsCarbonBalanceEligible { get; set; }
        /// <summary>
        /// Nullable, unlike the other dates in this model, so a missing value stays null instead of
        /// becoming DateTime.MinValue.
        /// </summary>
        public DateTime? PastBillEndDate { get; set; }

        /// <summary>
        /// A separate Int64 member from the Int32 DisconnectBusinessDays above. Both exist on the
        /// model.
        /// </summary>
        public Int64 DisconnectedBusinessDays { get; set; }
    }
}
