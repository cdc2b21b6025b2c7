/*
 * A lazily created, process-wide holder for data collected across the start-service screens. It
 * adds start-specific fields to the shared base class. The private constructor fills every
 * initialized member, and Clear resets that same set on the existing instance. Installations are
 * added and removed through two helpers, so screens share one list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using UserPreference = DALSALIN.Mobile.Models.UserPreference;

namespace DALSALIN.Mobile.Utilities
{
    public sealed class StartServiceManager : StopStartServiceManager
    {
        /// <summary>
        /// The lock object guards only the first creation of the singleton.
        /// </summary>
        private static readonly object syncRoot = new Object();
        private static StartServiceManager startServiceManager = null;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock after creation, and the inner
        /// test stops two threads that both passed the outer test from each creating an instance.
        /// </summary>
        public static StartServiceManager Instance
        {
            get
            {
                if (startServiceManager == null)
                {
                    lock (syncRoot)
                    {
                        if (startServiceManager == null)
                        {
                            startServiceManager = new StartServiceManager();
                        }
                    }
                }

                var json = JsonConvert.SerializeObject(startServiceManager);
                return startServiceManager;
            }
        }

        /// <summary>
        /// Unlike StopServiceManager, the constructor initializes members, so the instance is
        /// usable as soon as it is first read.
        /// </summary>
        private StartServiceManager()
        {
            InitializeMembers();
        }

        /// <summary>
        /// Resets fields on the same instance, so any references held by screens see the reset
        /// values. Calling it before first use creates the instance.
        /// </summary>
        public static void Clear()
        {
            Instance.InitializeMembers(); 
        }

        /// <summary>
        /// Not every property is reset here. bp_id, CurrentScreen, IsOwner,
        /// PurchaseBlocksForSolarChoice, the start, stop and move account flags,
        /// InstallationHistory and CompleteExistingMailingAddress keep their values across Clear.
        /// </summary>
        private void InitializeMembers()
        {
            ServiceAddress = new ServiceAddress();
            PremiseDetails = new PremiseInstallation();
            ActiveInstallations = new List<InstallationWrapper>();
            LeasedServicesScreenData = new TypeOfLeaseAndCharge();
            // MinValue marks a start date that the user has not chosen yet.
            StartDate = DateTime.MinValue;
            // Purchase amounts are strings, and null means that no amount was entered.
            PurchaseAmountForCarbonBalance = null;
            PurchaseAmountForGreenPower = null;
            PurchaseAmountForSolarChoice = null;
            ResidentialInformation = new ProfileInfoMicro();
            MailingAddress = new UpdateMailingAddressInfo();
            NotificationPreference = new List<UserPreference.NotificationPreferenceSet>();
            AddedContactCustomerList = new ObservableCollection<AuthorizedContactRequest>();
            MeterAccess = string.Empty;
            ProfileInfo = new ProfileInfo();
            IsPaperBillingSelected = false;
            IsEbillingSelected = false;
            IsElectricReconnectingWithFee = false;
            IsInEditMode = false;
            // Reset puts the workflow back to its neutral state, so a later flow begins fresh.
            Workflow = WorkflowType.Reset;
            VisitedScreens = new List<int>();
            PersonalIdentifierNumber = null; 
            PersonalIdentifierType = null;
            IsStartServiceKeepAccount = false; 
            IsStartServiceUpdateAccount = false;  
        }

        public int bp_id { get; set; }
        /// <summary>
        /// Screens store visited screen numbers here; the list is emptied on reset.
        /// </summary>
        public List<int> VisitedScreens { get; set; }
        public int CurrentScreen { get; set; }
        public bool IsOwner { get; set; }
        public TypeOfLeaseAndCharge LeasedServicesScreenData { get; set; }
        public DateTime StartDate { get; set; }
        public string PurchaseAmountForCarbonBalance { get; set; }
        public string PurchaseAmountForGreenPower { get; set; }
        public string PurchaseAmountForSolarChoice { get; set; }
        public int PurchaseBlocksForSolarChoice { get; set; }
        public bool IsElectricReconnectingWithFee { get; set; }
        public string PersonalIdentifierType { get; set; }
        public string PersonalIdentifierNumber { get; set; }
        public List<UserPreference.NotificationPreferenceSet> NotificationPreference { get; set; }
        public ObservableCollection<AuthorizedContactRequest> AddedContactCustomerList { get; set; }
        public string MeterAccess { get; set; }
        public ProfileInfo ProfileInfo { get; set; }
        public bool IsPaperBillingSelected { get; set; }
        public bool IsEbillingSelected { get; set; }
        public bool IsInEditMode { get; set; }
        public bool IsStartServiceOnlineAccount { get; set; }
        public bool IsStartServiceNewAccount { get; set; }
        public bool IsStartServiceExistingAccount { get; set; }
        public bool IsStopServiceOnlineAccount { get; set; }
        public bool IsStopServiceNewAccount { get; set; }
        public bool IsStopServiceExistingAccount { get; set; }
        public bool IsMoveServiceOnlineAccount { get; set; }
        public bool IsMoveServiceNewAccount { get; set; }
        public bool IsMoveServiceExistingAccount { get; set; }

        /// <summary>
        /// Duplicates are not checked, so adding the same wrapper twice stores it twice.
        /// </summary>
        public void AddActiveInstallation(InstallationWrapper installation)
        {
            ActiveInstallations.Add(installation);
        }

        /// <summary>
        /// Removes only the first matching entry; an entry that is not present leaves the list
        /// unchanged.
        /// </summary>
        public void RemoveActiveInstallation(InstallationWrapper installation)
        {
            if (ActiveInstallations.Contains(installation))
            {
                ActiveInstallations.Remove(installation);
            }
        }
    }
}
