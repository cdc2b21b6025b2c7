/*
 * Keeps one shared handler that loads, resumes, saves and deletes a customer's start-service
 * application drafts through ICustomerService, sending the credentials service's auth token or
 * BPID with each call. FetchApplicationsAsync fills Applications newest first, and
 * DeleteApplicationAsync removes entries from that list, so a fetch must come first. Resuming
 * takes two steps: GetApplicationDetails loads one draft, then ResumeApplication copies it into
 * the StartServiceManager singleton and navigates by its saved screen code. SaveForLaterAsync
 * works the other way, writing the current page and account flags onto StartServiceManager before
 * sending it. Service failures are logged and returned as null or false.
 */
using Newtonsoft.Json;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Class to handle draft Applications
    /// </summary>
    public class ApplicationDraftsHandler
    {
        /// <summary>
        /// Lock object that makes the check and the creation in Instance one step, so two
        /// concurrent first calls cannot each build a handler.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Set by the first Instance call and returned unchanged after that.
        /// </summary>
        private static ApplicationDraftsHandler instance = null;
        private readonly ICustomerService customerService;
        /// <summary>
        /// Null until something assigns it. FetchApplicationsAsync assigns it only when its service
        /// call completes without throwing.
        /// </summary>
        public List<ApplicationDraft> Applications { get; set; }
        public const int MAXApplicationToLoad = 10;

        /// <summary>
        /// Gets the single ApplicationDraftsHandler instance.
        /// </summary>
        /// <param name="customerService"> Customer Service</param>
        public static ApplicationDraftsHandler Instance(ICustomerService customerService)
        {
            // The null check and the creation both run under the lock, so every call takes the
            // lock, even after the instance exists.
            lock (padlock)
            {
                if (instance == null)
                {
                    // Only the customerService passed on the first call is kept. Arguments passed
                    // on later calls are ignored.
                    instance = new ApplicationDraftsHandler(customerService);
                }
                return instance;
            }
        }

        /// <summary>
        /// Private, so the only way to get an instance is through Instance.
        /// </summary>
        private ApplicationDraftsHandler(ICustomerService customerService)
        {
            this.customerService = customerService;
        }
        

        /// <summary>
        /// Fetches all draft applications and sorts them by Last updated.
        /// </summary>
        public async Task FetchApplicationsAsync()
        {
            App.Telemetry.Debug("Loading draft applications", this.GetType(), nameof(FetchApplicationsAsync));
            try
            {
                // The auth token is read when the call is made, so the request carries whatever
                // credentials are current at that moment.
                var response = await customerService.GetStartServiceApplicationDraftsAsync(App.Locator.CredentialsService.AuthToken);
                // A null response is treated as having no drafts, which leaves Applications empty
                // rather than null.
                var savedApps = response != null ? response.SavedApplications : new List<ApplicationDraft>();

                // Sorted in descending order, so a draft with a later LastUpdated comes before one
                // with an earlier LastUpdated.
                Applications = savedApps.OrderByDescending(x => x.LastUpdated).ToList();
            }
            catch (Exception ex)
            {
                // On failure, Applications keeps its previous value. The exception is logged and
                // not rethrown.
                App.Telemetry.Error(ex, this.GetType(), nameof(this.FetchApplicationsAsync));
            }
        }

        /// <summary>
        /// To get the Application details for the selected PremiseId.
        /// </summary>
        /// <param name="premiseId">Premise Id</param>
        public async Task<ApplicationDraftDetailsResponse> GetApplicationDetails(long premiseId)
        {
            App.Telemetry.Debug("Resuming draft applications to "+premiseId, this.GetType(), nameof(GetApplicationDetails));
            try
            {
                // The service result is returned as it is, and it may itself be null.
                return await customerService.GetStartServiceApplicationDraftDetails(App.Locator.CredentialsService.AuthToken, premiseId);
            }
            catch (Exception e) 
            {
                App.Telemetry.Error($"Error in ApplicationDraftsHandler.GetApplicationDetails for premiseID {premiseId}.", e, this.GetType(), nameof(this.GetApplicationDetails));
            }
            // Reached only when the service call threw, so callers receive null. ResumeApplication
            // does nothing when given null.
            return null;
        }

        /// <summary>
        /// To Delete Application for selected PremiseId
        /// </summary>
        /// <param name="premiseId">PremiseId</param>
        /// <returns>Application deletion status</returns>
        public async Task<bool> DeleteApplicationAsync(long premiseId)
        {

            // Stays null if the service call throws, which sends the method to the false branch
            // below.
            ApplicationDraftDeletedResponse response = null;

            try
            {
                // The premise id is sent as its decimal string form.
                response =
                    await customerService.DeleteStartServiceApplicationDraftAsync(App.Locator.CredentialsService.AuthToken, premiseId.ToString());
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.DeleteApplicationAsync));
            }


            // The local list is changed only after the service reports IsDeleted, so Applications
            // does not drop a draft the server still holds.
            if (response != null && response.IsDeleted)
            {
                // Takes the first draft whose PremiseId matches. List.Remove then removes that one
                // entry, and any other drafts with the same premise stay in the list.
                var app = Applications.Where(X => X.PremiseId == premiseId).ToList().First();
                Applications.Remove(app);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// To save for later Applications.
        /// </summary>
        /// <returns>Application saved status</returns>
        public async Task<bool> SaveForLaterAsync(string pageKey)
        {
            // Stays null if any step in the try block throws, which makes the method return false.
            ApplicationDraftSavedResponse response = null;

            try
            {
                // Stores the screen number of the page being left. A resumed draft brings this
                // back as CurrentScreen, and RedirectApplication routes on it.
                StartServiceManager.Instance.CurrentScreen = App.Locator.Navigation.GetPageNumberForKey(pageKey);
                // A saved draft is marked as an online-account application, and the
                // existing-account and new-account flags are cleared before the manager is sent.
                StartServiceManager.Instance.IsStartServiceOnlineAccount = true;
                StartServiceManager.Instance.IsStartServiceExistingAccount = false;
                StartServiceManager.Instance.IsStartServiceNewAccount = false;
                // BPID is parsed as an int. A value that is not numeric or does not fit throws,
                // the catch below logs it, and the method returns false.
                StartServiceManager.Instance.bp_id = int.Parse(App.Locator.CredentialsService.BPID);
                // The StartServiceManager singleton itself is passed as the draft payload.
                response = await customerService.SaveStartServiceApplicationDraftAsync(StartServiceManager.Instance);

            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(this.SaveForLaterAsync));
            }

            // Returns true only when a response arrived and it reports IsSaveSuccessful.
            if (response != null && response.IsSaveSuccessful)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// To resume Existing Application.
        /// </summary>
        public void ResumeApplication(ApplicationDraftDetailsResponse applicationDetailsResponse)
        {
            // A null argument, such as the result of a failed GetApplicationDetails, leaves all
            // state unchanged and navigates nowhere.
            if (applicationDetailsResponse != null)
            {
                // Clear runs first, and the assignments below then write the draft's values onto
                // the manager.
                StartServiceManager.Clear();
                StartServiceManager.Instance.ResidentialInformation = applicationDetailsResponse.ResidentialInformation;
                StartServiceManager.Instance.ServiceAddress = applicationDetailsResponse.ServiceAddress;
                StartServiceManager.Instance.MailingAddress = applicationDetailsResponse.MailingAddress;
                StartServiceManager.Instance.ActiveInstallations = applicationDetailsResponse.ActiveInstallations;
                StartServiceManager.Instance.PremiseDetails = applicationDetailsResponse.PremiseDetails;
                // A missing ProfileInfo is replaced with a new empty one, so the manager's
                // ProfileInfo is not null after this assignment.
                StartServiceManager.Instance.ProfileInfo = applicationDetailsResponse.ProfileInfo ?? new ProfileInfo();
                StartServiceManager.Instance.StartDate = applicationDetailsResponse.StartDate;
                StartServiceManager.Instance.CurrentScreen = applicationDetailsResponse.CurrentScreen;
                StartServiceManager.Instance.VisitedScreens = applicationDetailsResponse.VisitedScreens;
                StartServiceManager.Instance.NotificationPreference = applicationDetailsResponse.NotificationPreference;
                StartServiceManager.Instance.IsEbillingSelected = applicationDetailsResponse.IsEbillingSelected;
                StartServiceManager.Instance.IsElectricReconnectingWithFee = applicationDetailsResponse.IsElectricReconnectingWithFee;
                StartServiceManager.Instance.IsOwner = applicationDetailsResponse.IsOwner;
                StartServiceManager.Instance.IsPaperBillingSelected = applicationDetailsResponse.IsPaperBillingSelected;
                StartServiceManager.Instance.IsStartServiceExistingAccount = applicationDetailsResponse.IsStartServiceExistingAccount;
                StartServiceManager.Instance.IsStartServiceKeepAccount = applicationDetailsResponse.IsStartServiceKeepAccount;
                StartServiceManager.Instance.IsStartServiceNewAccount = applicationDetailsResponse.IsStartServiceNewAccount;
                StartServiceManager.Instance.IsStartServiceOnlineAccount = applicationDetailsResponse.IsStartServiceOnlineAccount;
                StartServiceManager.Instance.IsStartServiceUpdateAccount = applicationDetailsResponse.IsStartServiceUpdateAccount;
                StartServiceManager.Instance.MeterAccess = applicationDetailsResponse.MeterAccess;
                StartServiceManager.Instance.PersonalIdentifierNumber = applicationDetailsResponse.PersonalIdentifierNumber;
                StartServiceManager.Instance.PersonalIdentifierType = applicationDetailsResponse.PersonalIdentifierType;
                StartServiceManager.Instance.PurchaseAmountForCarbonBalance = applicationDetailsResponse.PurchaseAmountForCarbonBalance;
                StartServiceManager.Instance.PurchaseAmountForGreenPower = applicationDetailsResponse.PurchaseAmountForGreenPower;
                StartServiceManager.Instance.PurchaseAmountForSolarChoice = applicationDetailsResponse.PurchaseAmountForSolarChoice;
                StartServiceManager.Instance.PurchaseBlocksForSolarChoice = applicationDetailsResponse.PurchaseBlocksForSolarChoice;
                // The ObservableCollection constructor throws on a null list, so a missing
                // addedContactCustomerList is replaced with an empty one.
                StartServiceManager.Instance.AddedContactCustomerList = new System.Collections.ObjectModel.ObservableCollection<AuthorizedContactRequest>(applicationDetailsResponse.addedContactCustomerList ?? Enumerable.Empty<AuthorizedContactRequest>());
                // The restored application is set to the Start workflow, whatever workflow the
                // manager had before.
                StartServiceManager.Instance.Workflow = WorkflowType.Start;

                // Navigation comes after all the field assignments, so the target page opens with
                // the resumed data already in place.
                RedirectApplication(applicationDetailsResponse.CurrentScreen);
                return;
            }
        }


       
        /// <summary>
        /// Maps a saved screen code to a page key. Several codes can share a page, and a code with
        /// no case navigates nowhere. Because it is async void, callers cannot await the navigation
        /// or catch exceptions it throws.
        /// </summary>
        public async void RedirectApplication(int currentScreen)
        {
            switch (currentScreen)
            {
                case 1010:
                case 1011:
                case 2106:
                case 2116:
                case 2303:
                case 2304:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceCreatePersonalIdentifierPage");
                    break;

                case 1014:
                case 2310:
                case 2313:
                    // This case and the two other cases passing false are the only ones that give
                    // NavigateToAsync a second argument. The rest pass only the page key.
                    await App.Locator.Navigation.NavigateToAsync("StartServiceMailingAddressPage", false);
                    break;

                case 2201:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceServiceAddressPage");
                    break;

                case 2202:
                case 2203:
                    await App.Locator.Navigation.NavigateToAsync("LeasedServicesInstallationPage");
                    break;

                case 2301:
                case 2302:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceLeasedServicesCustomerInformationPage",false);
                    break;

                case 2402:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceAccountAdditionsPage");
                    break;

                case 2308:
                case 2309:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceStartDateRenewablePage");
                    break;

                case 2311:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceMailingServiceNavigationPage",false);
                    break;

                case 2403:
                    await App.Locator.Navigation.NavigateToAsync("StartServiceSummaryPage");
                    break;
            }
        }

    }
}
