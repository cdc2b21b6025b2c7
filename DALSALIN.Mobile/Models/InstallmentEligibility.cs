/*
 * Plain model of an account's installment eligibility: status, plan type, frequency, eligibility
 * and reason text, a permitted-installment count, and the proposed installments.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models  
{
    public class InstallmentEligibility
    {
        private string _status;
        private string _installmentPlanType;
        private string _frequency;
        private string _eligibility;
        private string _reasonCode;
        private string _reason;
        private int _numberOfInstallmentPermitted;
        private List<Installment> _installments;

        public InstallmentEligibility()
        {
            // The backing field is still null at this point in construction, so the check passes
            // and the list starts empty.
            if (Installments == null)
            {
                Installments = new List<Installment>();
            }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string InstallmentPlanType
        {
            get { return _installmentPlanType; }
            set { _installmentPlanType = value; }
        }

        public string Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        public string Eligibility
        {
            get { return _eligibility; }
            set { _eligibility = value; }
        }

        public string ReasonCode
        {
            get
            {
                return _reasonCode;
            }
            set
            {
                _reasonCode = value;
            }
        }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        /// <summary>
        /// An int, so an unset count reads as 0.
        /// </summary>
        public int NumberOfInstallmentPermitted
        {
            get { return _numberOfInstallmentPermitted; }
            set { _numberOfInstallmentPermitted = value; }
        }

        /// <summary>
        /// Not null after construction, but the setter accepts null.
        /// </summary>
        public List<Installment> Installments
        {
            get { return _installments; }
            set { _installments = value; }
        }
    }
}
