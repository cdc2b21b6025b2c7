/*
 * Carries the full saved state of a service application draft: the screens visited, the current
 * screen, customer and address data, installations, renewable selections and billing choices.
 * CanResumeApplicationOnMobile is excluded from JSON. It decides whether the draft can be reopened
 * here by checking each visited screen against NavigationService.IsPageExistOnMobile.
 */
using Newtonsoft.Json;
using DALSALIN.Mobile.Services;
using System;
using System.Collections.Generic;
using DALSALIN.Mobile.Models.UserPreference;

namespace DALSALIN.Mobile.Models
{
    public class ApplicationDraftDetailsResponse
    {
        public string ApplicationId { get; set; }

        public long PremiseId { get; set; }

        public string LastUpdated { get; set; }

        /// <summary>
        /// Screen identifiers as integers; CanResumeApplicationOnMobile checks each of them.
        /// </summary>
        public List<int> VisitedScreens { get; set; }

        public int CurrentScreen { get; set; }

        public int bp_id { get; set; }

        public ProfileInfoMicro ResidentialInformation { get; set; }

        /// <summary>
        /// This is a public field rather than a property; Json.NET serializes public fields by
        /// default, so it still round-trips.
        /// </summary>
        public UpdateMailingAddressInfo MailingAddress;

        public ServiceAddress ServiceAddress { get; set; }

        public List<InstallationWrapper> ActiveInstallations { get; set; }

        public PremiseInstallation PremiseDetails { get; set; }

        public List<NotificationPreferenceSet> NotificationPreference { get; set; }

        public ProfileInfo ProfileInfo { get; set; }

        public DateTime StartDate { get; set; }

        public string PurchaseAmountForCarbonBalance { get; set; }

        public string PurchaseAmountForGreenPower { get; set; }

        public string PurchaseAmountForSolarChoice { get; set; }

        public string leasedServicesScreenData { get; set; }


        public int PurchaseBlocksForSolarChoice { get; set; }

        public List<DraftApplicationRenewable> SelectedRenewables { get; set; }

        public string MeterAccess { get; set; }

        public string PersonalIdentifierType { get; set; }

        public string PersonalIdentifierNumber { get; set; }

        public bool IsElectricReconnectingWithFee { get; set; }

        public bool IsPaperBillingSelected { get; set; }

        public bool IsEbillingSelected { get; set; }

        public bool IsStartServiceOnlineAccount { get; set; }

        public bool IsStartServiceNewAccount { get; set; }

        public bool IsStartServiceExistingAccount { get; set; }

        public bool IsStartServiceUpdateAccount { get; set; }

        public bool IsStartServiceKeepAccount { get; set; }

        public bool IsOwner { get; set; }

        public List<Installation> Installation { get; set; }

        public PremiseInstallation PremiseInstallation { get; set; }

        public List<InstallationWrapper> InstallationWrappers { get; set; }

        public List<AuthorizedContactRequest> addedContactCustomerList { get; set; }

        [JsonIgnore]
        public bool CanResumeApplicationOnMobile
        {
            get
            {
                // A draft with no visited screens, or with at least one selected renewable, can't
                // be resumed whatever screens it holds.
                if (VisitedScreens == null 
                    || VisitedScreens.Count == 0 
                    || (SelectedRenewables != null && SelectedRenewables.Count > 0))
                {
                    return false;
                }

                // Every visited screen must have a mobile page. For example, with screens [1, 2,
                // 5] the loop returns false at the first one that has none, and true only after
                // all three pass.
                foreach (var screen in VisitedScreens)
                {
                    if (!NavigationService.IsPageExistOnMobile(screen))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
