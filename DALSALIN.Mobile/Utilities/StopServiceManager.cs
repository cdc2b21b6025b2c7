/*
 * A lazily created, process-wide holder for data collected across the stop-service screens. It
 * adds stop-specific dates, billing, deposit and status fields to the shared base class. The
 * instance is created empty, and Clear, through InitializeMembers, gives the reference properties
 * their starting objects, strings and dates.
 */
using DALSALIN.Mobile.Models;
using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Utilities
{
    public sealed class StopServiceManager : StopStartServiceManager
    {
        /// <summary>
        /// Unlike StartServiceManager, the constructor leaves every property at its default.
        /// Collections and objects stay null until Clear has been called at least once.
        /// </summary>
        private StopServiceManager()
        {
        }

        private static StopServiceManager stopServiceManagerInstance = null;
        private static readonly object syncRoot = new Object();
        /// <summary>
        /// Double-checked locking creates the single instance once, even when several threads read
        /// this property at the same time.
        /// </summary>
        public static StopServiceManager StopServiceManagerInstance
        {
            get
            {
                if (stopServiceManagerInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (stopServiceManagerInstance == null)
                        {
                            stopServiceManagerInstance = new StopServiceManager();
                        }
                    }
                }
                return stopServiceManagerInstance;
            }
        }

        /// <summary>
        /// Resets the existing instance in place, creating it first if needed. Flows should call
        /// this before use, because only this fills the collections.
        /// </summary>
        public static void Clear()
        {
            StopServiceManagerInstance.InitializeMembers();
        }

        /// <summary>
        /// PaymentInstallments, BillingInstallments, SecurityDeposit, InstallationHistory,
        /// CompleteExistingMailingAddress and the start update/keep flags are not reset here and
        /// survive Clear.
        /// </summary>
        private void InitializeMembers()
        {
            ServiceAddress = new ServiceAddress();
            PremiseDetails = new PremiseInstallation();
            ActiveInstallations = new List<InstallationWrapper>();
            Installations = new List<Installation>();
            ResidentialInformation = new ProfileInfoMicro();
            CustomerProfileInformation = new ProfileInfoMicro();
            MailingAddress = new UpdateMailingAddressInfo();
            ManagePremises = new ManagePremises();
            // MinValue and empty strings mark dates and IDs the user has not supplied yet.
            MoveInDate = DateTime.MinValue;
            ContractAccountID = string.Empty;
            Address = string.Empty;
            LetterOfCredit = false;
            StopServiceDate = string.Empty;
            BusinessAgreementID = string.Empty;
            StopDateFrom = DateTime.MinValue;
            StopDateTo = DateTime.MinValue;
            IsInEditMode = false;
            IsStopServiceOnlineAccount = false;
            IsStopServiceNewAccount = false;
            IsStopServiceExistingAccount = false;
            LeasedServicesDueAmountPaymentModeWillPayDepreciatedValues = false;
            LeasedServicesDueAmountPaymentModeWillConsultRealtor = false;
            Workflow = WorkflowType.Reset;
            SecurityDepositAmount = 0;
            IsStopSuccessful = false;
            FinalBillDate = string.Empty;
            FinalBillDueDate = string.Empty;
            // WarmHomeFund can hold null, but a reset sets it to 0, not null.
            WarmHomeFund = 0; 
            Status = new Dictionary<string, string>();
            ServiceNames = string.Empty;  
            CustomerFullInformation = string.Empty;
        }

        public DateTime StopDateFrom { get; set; }
        public DateTime StopDateTo { get; set; }
        public List<Installation> Installations { get; set; }
        public bool LetterOfCredit { get; set; }
        public ProfileInfoMicro CustomerProfileInformation { get; set; }
        public string Address { get; set; }
        public Installment PaymentInstallments { get; set; }
        public Installment BillingInstallments { get; set; }
        public string SecurityDeposit { get; set; }
        /// <summary>
        /// Internal setters let only code in this assembly change these flags; other code can read
        /// them but not set them.
        /// </summary>
        public bool IsStopServiceOnlineAccount { get; internal set; }
        public bool IsStopServiceNewAccount { get; internal set; }
        public bool IsStopServiceExistingAccount { get; internal set; }
        public double SecurityDepositAmount { get; set; }
        public string ContractAccountID { get; set; }
        public string StopServiceDate { get; set; }
        public bool LeasedServicesDueAmountPaymentModeWillPayDepreciatedValues { get; internal set; }
        public bool LeasedServicesDueAmountPaymentModeWillConsultRealtor { get; internal set; }
        public bool IsInEditMode { get; internal set; }
        public DateTime MoveInDate { get; set; }
        public ManagePremises ManagePremises { get; set; }
        public string FinalBillDate { get; set; }
        public string FinalBillDueDate { get; set; }

        public double? WarmHomeFund { get; set; }
        /// <summary>
        /// Emptied on every reset.
        /// </summary>
        public Dictionary<string, string> Status { get; set; }

        public bool IsStopSuccessful { get; set; }
        public string BusinessAgreementID { get; set; }
        public string ServiceNames { get; set; }
        public string CustomerFullInformation { get; set; }
    }
}
