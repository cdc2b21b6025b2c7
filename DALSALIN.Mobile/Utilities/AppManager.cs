/*
 * Coordinates data loading after sign-in: it fetches accounts, usage points, outage statuses and
 * Sitecore content through injected services and stores the results in the static AppSession.
 * InitiateDataFetching starts the outage and account fetches as tasks exposed through properties,
 * then chains a usage points fetch for the last viewed or first account once accounts finish.
 * GetAccountsAsync, GetUsagePointsFromServiceAsync and GetOutageStatusesAsync check connectivity
 * first, show an error dialog and return early when offline, and log exceptions through
 * App.Telemetry instead of rethrowing. The usage points dictionary is read and written under a
 * lock on itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using IOutageService = DALSALIN.Mobile.Interfaces.IOutageService;

namespace DALSALIN.Mobile.Utilities
{
    /// <summary>
    /// App Manager handles all globally required services
    /// </summary>
    public class AppManager : IAppManager
    {
        /// <summary>
        /// Injected services, assigned once in the constructor and used by the fetch methods below.
        /// </summary>
        private IAuthenticationService authenticatedService;
        private IAccountService accountService;
        private IOutageService outageService;
        private ICredentialsService credentialsService;
        private IGeneralInformationService generalInformationService;
        private IHelper helper;
        private INetworkStateManager networkStateManager;
        private ISitecoreContentService sitecoreContentService;
        /// <summary>
        /// Shows the connectivity error dialog in each network-checking method; created per
        /// AppManager instance rather than injected.
        /// </summary>
        private DialogService dailog = new DialogService();

        /// <summary>
        /// Only stores the dependencies; no fetching starts until InitiateDataFetching or
        /// SetupAfterAuthentication is called.
        /// </summary>
        public AppManager(IAccountService accountService, IAuthenticationService authenticationService, IOutageService outageService, IHelper helper, IAppSettings settings, INetworkStateManager networkStateManager, IGeneralInformationService generalInformationService, ICredentialsService credentialsService, ISitecoreContentService sitecoreContentService)
        {
            this.accountService = accountService;
            this.authenticatedService = authenticationService;
            this.outageService = outageService;
            this.helper = helper;
            this.credentialsService = credentialsService;
            this.Settings = settings;
            this.networkStateManager = networkStateManager;
            this.sitecoreContentService = sitecoreContentService;
            this.generalInformationService = generalInformationService;
        }

        /// <summary>
        /// Gets or sets Settings
        /// </summary>
        protected IAppSettings Settings { get; set; }

        public bool IsUserNavigatingThroughSpecificContractAccount { get; set; }

        /// <summary>
        /// Set by InitiateDataFetching and awaited by GetUsagePointsForAllAccountsFromServiceAsync;
        /// it stays null until InitiateDataFetching first runs.
        /// </summary>
        public Task AccountsFetchingTaskAsync { get; set; }

        /// <summary>
        /// Assigned inside the continuation on the accounts task, so it is null until accounts have
        /// finished loading and an account number was found.
        /// </summary>
        public Task UsagePointsFetchingForSpecificContractAccountTaskAsync { get; set; }

        /// <summary>
        /// Replaced with a new task on every InitiateDataFetching call.
        /// </summary>
        public Task OutageStatusesTaskAsync { get; set; }
        public Task RefreshingAccountHistoryTaskAsync { get; set; }

        /// <summary>
        /// Starts the outage and account fetches without awaiting them; callers observe progress
        /// through the task properties.
        /// </summary>
        public void InitiateDataFetching()
        {
            try
            {
                // get the outagestatus infomation
                OutageStatusesTaskAsync = this.GetOutageStatusesAsync();

                // get the account information
                if (AccountsFetchingTaskAsync == null)
                {
                    // useCache false forces a fresh account list; the task is created only once,
                    // so later calls reuse it unless something sets the property back to null.
                    AccountsFetchingTaskAsync = this.GetAccountsAsync(false);
                }

                // Runs after the accounts task finishes whether it succeeded or not; because
                // GetAccountsAsync logs its own exceptions, AppSession.Accounts is then the new
                // list, an empty list, or its previous value.
                AccountsFetchingTaskAsync.ContinueWith((t) =>
                {
                    // get the usage points for a specific account number
                    var accountNumber = (this.GetLastViewedAccountFromLocalDB()?.AccountNumber) ?? AppSession.Accounts.FirstOrDefault()?.AccountNumber;
                    // The saved last viewed account wins; otherwise the first session account is
                    // used; with nothing saved and an empty account list, no usage points are
                    // fetched.
                    if (accountNumber != null)
                    {
                        // useCache false makes GetUsagePointsFromServiceAsync call the service
                        // even when the session already holds points for this account.
                        UsagePointsFetchingForSpecificContractAccountTaskAsync =
                        GetUsagePointsFromServiceAsync(accountNumber, false);
                    }
                });
            }
            catch (Exception ex)
            {
                // Only synchronous failures while starting the tasks land here; faults inside the
                // tasks are handled by the methods themselves.
                App.Telemetry.Error(ex, GetType(), nameof(InitiateDataFetching));
            }
        }


        /// <summary>
        /// Replaces AppSession.Accounts and ServiceNotification from the account service; failures
        /// are logged and leave both unchanged.
        /// </summary>
        public async Task GetAccountsAsync(bool useCache = true)
        {
            try
            {
                var isConnected = this.networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                // Offline: shows the connectivity dialog and returns, keeping the previous
                // AppSession values.
                if(isConnected == AppResources.NetworkNotConnected) 
                {
                    await dailog.ShowError(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null); 
                    return; 
                }

                // Reads the auth token from App.Locator.CredentialsService rather than the
                // injected credentialsService field.
                var accountsResponse = await this.accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);
                // A null response yields an empty list rather than null.
                AppSession.Accounts = accountsResponse != null ? accountsResponse.Accounts : new System.Collections.Generic.List<AccountInfo>();
                // Null when either the response or its Notification is null.
                AppSession.ServiceNotification = accountsResponse?.Notification?.ToString();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error($"Exception while getting accounts", ex, GetType(), nameof(GetAccountsAsync));
            }
        }

        /// <summary>
        /// Fills AppSession.UsagePoints for one account; it returns no data itself, so callers read
        /// the result through GetUsagePointsFromSession.
        /// </summary>
        public async Task GetUsagePointsFromServiceAsync(string accountNumber, bool useCache = true)
        {
            try
            {
                var isConnected = this.networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if(isConnected == AppResources.NetworkNotConnected) 
                {
                    await dailog.ShowError(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null); 
                    return; 
                }

                // Calls the service when the session has no entry for the account or when useCache
                // is false; for example, useCache true with an entry already stored makes no call.
                if (this.GetUsagePointsFromSession(accountNumber) == null || !useCache)
                {
                    // The same useCache flag is also passed on to the service call.
                    var usagePoints = await this.accountService.GetUsagePoints(accountNumber, useCache: useCache);

                    // Overwrites any existing entry, including with null if the service returns
                    // null, which makes the next cached call fetch again.
                    this.SetUsagePointInSession(accountNumber, usagePoints);
                }
            }
            catch (Exception ex)
            {
                // Logged with the account number; the session keeps whatever it held before.
                App.Telemetry.Error($"Exception while getting usege points for account:{accountNumber}", ex, GetType(), nameof(GetUsagePointsFromServiceAsync));
            }
        }

        /// <summary>
        /// Waits for the accounts fetch, then loads usage points one account at a time.
        /// </summary>
        public async Task GetUsagePointsForAllAccountsFromServiceAsync(bool useCache = true)
        {
            try
            {
                // Waiting here makes the loop walk the list the accounts fetch produces rather
                // than the one held before it.
                if (!AccountsFetchingTaskAsync.IsCompleted)
                {
                    await AccountsFetchingTaskAsync;
                }

                // Sequential awaits: with three accounts the service is called up to three times
                // in turn, each call skipped when cached and useCache is true.
                foreach (var account in AppSession.Accounts)
                {
                    await GetUsagePointsFromServiceAsync(account.AccountNumber, useCache);
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error($"Exception while fetching usage points for all accounts", ex, GetType(), nameof(GetUsagePointsForAllAccountsFromServiceAsync));
            }
        }

        /// <summary>
        /// Inserts or replaces the usage points for one account under a lock on the shared
        /// dictionary.
        /// </summary>
        public void SetUsagePointInSession(string accountNumber, System.Collections.Generic.List<LegacyUsagePoint> usagePoints)
        {
            // The outage timer's background runs, the sign-in's first fetch and the pages all fill this one dictionary.
            lock (AppSession.UsagePoints)
            {
                // Checking first avoids the ArgumentException that Dictionary.Add throws on a
                // duplicate key.
                if (AppSession.UsagePoints.ContainsKey(accountNumber))
                {
                    AppSession.UsagePoints[accountNumber] = usagePoints;
                }
                else
                {
                    AppSession.UsagePoints.Add(accountNumber, usagePoints);
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, or null when the account has no entry; the lock covers
        /// only the lookup, not later use of the list.
        /// </summary>
        public System.Collections.Generic.List<LegacyUsagePoint> GetUsagePointsFromSession(string accountNumber)
        {
            lock (AppSession.UsagePoints)
            {
                if (AppSession.UsagePoints.ContainsKey(accountNumber))
                {
                    return AppSession.UsagePoints[accountNumber];
                }
            }

            return null; // value not in AppSession
        }

        /// <summary>
        /// Replaces AppSession.OutageStatusList; offline or on failure the old list stays.
        /// </summary>
        public async Task GetOutageStatusesAsync()
        {
            try
            {
                var isConnected = this.networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if(isConnected == AppResources.NetworkNotConnected) 
                {
                    await dailog.ShowError(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null); 
                    return; 
                }

                var outageStatuses = await outageService.GetOutageStatusesAsync();
                // A null response becomes an empty list.
                AppSession.OutageStatusList = outageStatuses != null ? outageStatuses.OutageStatuses : new System.Collections.Generic.List<OutageStatusResponse>();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error($"Exception while fetching Outage Statueses for all accounts", ex, GetType(), nameof(GetOutageStatusesAsync));
            }
        }

        /// <summary>
        /// Persists the account as a serialized string in app settings so InitiateDataFetching can
        /// prefer it over the first session account.
        /// </summary>
        public void SaveLastViewedAccountToLocalDB(AccountInfo accountInfo)
        {
            Settings.LastViewedContractAccount = helper.SearilizeData(accountInfo);
        }

        public AccountInfo GetLastViewedAccountFromLocalDB()
        {
            // Nothing saved yet, or an empty string, yields null and lets callers fall back to the
            // first session account.
            if (!string.IsNullOrEmpty(Settings.LastViewedContractAccount))
            {
                return helper.Desearilize<AccountInfo>(Settings.LastViewedContractAccount);
            }

            return null; // no account found
        }


        /// <summary>
        /// Asks the auth service for a new token with the stored user name and refresh token;
        /// exceptions are not caught here and reach the caller.
        /// </summary>
        public async Task<bool> RefreshLoginAsync()
        {
            var tokenObtained = await authenticatedService.RefreshAuthToken(credentialsService.UserName, credentialsService.RefreshToken);

            return tokenObtained;
        }


        /// <summary>
        /// Makes the same service call as RefreshLoginAsync and returns its result.
        /// </summary>
        public async Task<bool> RefreshAuthTokenAsync()
        {
            var tokenObtained = await authenticatedService.RefreshAuthToken(credentialsService.UserName, credentialsService.RefreshToken);

            return tokenObtained;
        }

        /// <summary>
        /// Post-login sequence: start the session timer, register the outage timer, start data
        /// fetching, then run the outage activity once in the background.
        /// </summary>
        public void SetupAfterAuthentication()
        {
            // The session timer starts from the auth service's remaining session time.
            App.Locator.SessionTimerActivity.StartAuthenticatedSession(this.authenticatedService.SessionTimeLeft);
            this.RegisterOutagesNotificationsTimer();
            this.InitiateDataFetching();

            Task.Run(async () =>
            {
                // Not awaited, so this method returns before the first outage check finishes and
                // its result is dropped.
                return await App.Locator.OutagesNotificationTimerActivity.OnScheduleAsync();
            });

        }

        public void RegisterOutagesNotificationsTimer()
        {
            // Registers the outage activity instance from App.Locator with the shared
            // TimerManager.
            TimerManager.TimerManagerInstance.RegisterTimerActivity(App.Locator.OutagesNotificationTimerActivity);
        }

        /// <summary>
        /// Obtains a session ID for unauthenticated calls and derives a transaction ID from it.
        /// </summary>
        public async Task UpdateSessionAndTransactionIDsAsync(bool useCache = false)
        {
            try
            {
                var OSType = helper.GetOSType();
                // Must come first: the transaction ID below is built from this session ID, the OS
                // type and the app version.
                AppSession.SessionIDForUnauthenticated = await this.authenticatedService.GetSession(OSType, AppSession.AppVersion, useCache);
                AppSession.TransactionID = this.helper.GenerateTransactionID(AppSession.SessionIDForUnauthenticated, OSType, AppSession.AppVersion);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(UpdateSessionAndTransactionIDsAsync));

                // On failure both values are reset to empty strings so a stale pair is not left
                // behind.
                AppSession.SessionIDForUnauthenticated = string.Empty;
                AppSession.TransactionID = string.Empty;
            }
        }

        public async Task<AppSupportResponse> GetAppSupportInfoAsync()
        {
            // No try/catch, so service errors reach the caller.
            return await this.generalInformationService.GetAppSupport();
        }

        public async Task RefreshAccountHistoryAsync(string contractAccountId, bool useCache = false)
        {
            try
            {
                // The returned value is discarded; errors are logged and swallowed.
                await this.accountService.GetAccountHistoryDetailsForContactAccount(contractAccountId, App.Locator.CredentialsService.AuthToken, useCache);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error($"Exception while refreshing account-history", ex, GetType(), nameof(RefreshAccountHistoryAsync));
            }
        }

        /// <summary>
        /// Returns the locally stored content at once and refreshes from the server in the
        /// background, so the caller gets the value before any refresh.
        /// </summary>
        public async Task<SiteCoreRepositoryModel> GetSitecoreContentAsync()
        {
            // Local read first and awaited, so the returned value never waits on the network
            // refresh.
            App.SitecoreContent = await this.sitecoreContentService.GetContentAsync();

            // Not awaited, so App.SitecoreContent may change after this method has returned.
            Task.Run(async () =>
            {
                try
                {
                    var isConnected = this.networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                    // Offline, no refresh is tried and the content from the first read stays.
                    if (isConnected == AppResources.NetworkConnected)
                    {
                        var updatedSitecoreContent = await this.sitecoreContentService.LoadAndStoreServerBasedContentAsync();

                        // Either way the local content is read again; only the failure branch
                        // logs.
                        if (updatedSitecoreContent)
                        {
                            App.SitecoreContent = await this.sitecoreContentService.GetContentAsync();
                        }
                        else
                        {
                            App.Telemetry.Error("Cannot fetch Sitecore Data", null, GetType(), nameof(GetSitecoreContentAsync));

                            App.SitecoreContent = await this.sitecoreContentService.GetContentAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error($"Exception while fetching Sitecore Data", ex, GetType(), nameof(GetSitecoreContentAsync));
                }
            }).ContinueWith((task) =>
            {
                // Logs only if the background task itself faults; errors inside its try are
                // already logged there.
                if (task.IsFaulted)
                {
                    App.Telemetry.Error($"Sitecore data fetching faild", task.Exception, GetType(), nameof(GetSitecoreContentAsync));
                }
            });

            // Still the value from the first read, since the background refresh is not awaited.
            return App.SitecoreContent;
        }

        public void SetDeviceTokenForPush(string token)
        {
            // Stores the token on the GlobalSetting singleton.
            GlobalSetting.Instance.DeviceTokenForPush = token;
        }
    }

    /// <summary>
    /// App Session is used store the global variable
    /// </summary>
    public static class AppSession
    {
        /// <summary>
        /// This variable is used to get the SessionID for UnAuthenticated transactions
        /// </summary>
        public static string SessionIDForUnauthenticated { get; set; }

        /// <summary>
        /// This variable is used to get the status of the service
        /// </summary>
        public static string ServiceNotification;

        /// <summary>
        /// This variable is used to get the TransactionID generated using a Cryptographic Algoritms
        /// </summary>
        public static string TransactionID { get; set; }

        /// <summary>
        /// This variable is used to get the Application Version
        /// </summary>
        public static string AppVersion { get; set; }

        /// <summary>
        /// This variable is used to get the get Outage Events based on each account being logged
        /// </summary>
        public static OutageEvents OutageEvents;

        public static bool IsUserDeletedLatePaymentAlert { get; set; }

        public static System.Collections.Generic.List<OutageNotificationInfo> ActiveOutagesNotifications = new System.Collections.Generic.List<OutageNotificationInfo>();
        public static System.Collections.Generic.List<OutageNotificationInfo> UserDeletedNotifications = new System.Collections.Generic.List<OutageNotificationInfo>();

        /// <summary>
        /// Replaced wholesale by GetAccountsAsync; the continuation in InitiateDataFetching uses
        /// its first entry as a fallback.
        /// </summary>
        public static System.Collections.Generic.List<AccountInfo> Accounts = new System.Collections.Generic.List<AccountInfo>();
        /// <summary>
        /// Keyed by account number; SetUsagePointInSession and GetUsagePointsFromSession lock on
        /// this dictionary object.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<LegacyUsagePoint>> UsagePoints = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<LegacyUsagePoint>>();
        /// <summary>
        /// Replaced by GetOutageStatusesAsync, which never sets it to null.
        /// </summary>
        public static System.Collections.Generic.List<OutageStatusResponse> OutageStatusList = new System.Collections.Generic.List<OutageStatusResponse>();

        public static System.Collections.Generic.List<OutageMapEvent> UserOutageMapEvents = new System.Collections.Generic.List<OutageMapEvent>();
        public static System.Collections.Generic.List<OutageMapEvent> OutageMapEvents = new System.Collections.Generic.List<OutageMapEvent>();
    }
}
