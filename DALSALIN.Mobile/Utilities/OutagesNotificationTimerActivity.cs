/*
 * A periodic timer job that gathers active outage notifications for the user's contract accounts
 * and publishes them. Each scheduled run first clears the per-run list. It then waits for
 * accounts, usage points and outage statuses to be loaded through the shared app manager. Next it
 * queries the outage service per usage point, either for the last viewed account only or for every
 * account in the session. Results are sorted newest first, filtered against user-deleted
 * notifications and deduplicated by outage ID. They are then stored in
 * AppSession.ActiveOutagesNotifications and passed to NotificationsListener when one is set.
 */
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities.TimerActivities;
using IOutageService = DALSALIN.Mobile.Interfaces.IOutageService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Utilities
{
    public class OutagesNotificationTimerActivity : IOutagesNotificationTimerActivity, ITimerActivity
    {
        IOutageService outageService;
        IAppManager appManager; 

        public OutagesNotificationTimerActivity(IOutageService outageService, IAppManager appManager)
        {
            this.NotificationsInCurrentTimerInterval = new List<OutageNotificationInfo>();
            this.outageService = outageService;
            this.appManager = appManager;
        }

        /// <summary>
        /// The timer reads this fixed value of 15 as the interval this activity wants between runs.
        /// </summary>
        public int DesiredTimerInterval
        {
            get
            {
                return 15;
            }
        }

        /// <summary>
        /// Registration needs no setup here, so the index is ignored and the result is always true.
        /// </summary>
        public async Task<bool> OnRegistration(int index)
        {
            return await Task.FromResult(true);
        }

        /// <summary>
        /// The two steps run in order, because the notification check relies on accounts, usage
        /// points and statuses that EnsureRequiredParameters loads. The check catches its own
        /// exceptions, so false is returned in practice only when the clear or parameter loading
        /// throws.
        /// </summary>
        public async Task<bool> OnScheduleAsync()
        {
            try
            {
                // Without this clear, notifications from earlier runs would pile up, because the
                // fetch method only ever appends to this list.
                NotificationsInCurrentTimerInterval.Clear();
                await Task.Run(async () =>
                {
                    await this.EnsureRequiredParameters();
                });

                await Task.Run(async () =>
                {
                    await this.CheckWhetherCustomerNavigatingThrougSpecificContractAndProceed();
                });

                return true;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(OnScheduleAsync));
                return false;
            }
        }

        public bool OnStopOrCompletion()
        {
            return true;
        }

        /// <summary>
        /// A list rebuilt on every scheduled run; it holds raw results before sorting, filtering
        /// and deduplication.
        /// </summary>
        public List<OutageNotificationInfo> NotificationsInCurrentTimerInterval { get; set; }
        
        /// <summary>
        /// Builds the notification list either for the account currently being viewed or for every
        /// session account, then publishes the filtered result. Any exception is logged and
        /// swallowed, so callers never see a failure from here.
        /// </summary>
        public async Task CheckWhetherCustomerNavigatingThrougSpecificContractAndProceed()
        {
            try
            {
                if (appManager.IsUserNavigatingThroughSpecificContractAccount)
                {
                    var accountInfo = appManager.GetLastViewedAccountFromLocalDB();

                    if (accountInfo != null)
                    {
                        List<LegacyUsagePoint> usagePoints = null;
                        usagePoints = appManager.GetUsagePointsFromSession(accountInfo.AccountNumber);

                        // Usage points come from the session cache when present; otherwise they
                        // are fetched, which is expected to refill the session.
                        if (usagePoints == null)
                        {
                            await appManager.GetUsagePointsFromServiceAsync(accountInfo.AccountNumber, true);
                        }

                        // The session is read again after the fetch. If it is still null, the
                        // fetch method returns without adding anything.
                        usagePoints = appManager.GetUsagePointsFromSession(accountInfo.AccountNumber);
                        await FetchActiveOutageNotificationsForSpecificContractAccount(accountInfo.AccountNumber, usagePoints);
                    }
                }
                else
                {
                    await appManager.GetUsagePointsForAllAccountsFromServiceAsync(true);

                    // Each account has its own try/catch, so an error for one account is logged
                    // and the remaining accounts are still processed.
                    foreach (var account in AppSession.Accounts)
                    {
                        try
                        {
                            await FetchActiveOutageNotificationsForSpecificContractAccount(account.AccountNumber, appManager.GetUsagePointsFromSession(account.AccountNumber));
                        }
                        catch (Exception ex)
                        {
                            App.Telemetry.Error(ex, GetType(), nameof(CheckWhetherCustomerNavigatingThrougSpecificContractAndProceed));
                        }
                    }
                }

                // Sorting comes first on purpose: GroupBy keeps items in first-seen order, so the
                // entry kept for each outage ID is the one with the latest StartDateTime. For
                // example, two entries for ID 7 starting at 09:00 and 11:00 keep the 11:00 entry.
                NotificationsInCurrentTimerInterval = NotificationsInCurrentTimerInterval.OrderByDescending(q => q.StartDateTime).ToList();
                // Drops notifications the user deleted, matched by outage ID. It also keeps one
                // notification per outage ID, so duplicates collapse.
                AppSession.ActiveOutagesNotifications = NotificationsInCurrentTimerInterval.Where(n => !AppSession.UserDeletedNotifications.Any(d => d.ID == n.ID)).GroupBy(n => n.ID).Select(g => g.First()).ToList();

                // Listeners receive the filtered session list, not the raw per-run list, and are
                // skipped when no handler is assigned.
                if (NotificationsListener != null)
                {
                    NotificationsListener(this, new OutageNotificationEventArgs { Notifications = AppSession.ActiveOutagesNotifications });
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(CheckWhetherCustomerNavigatingThrougSpecificContractAndProceed));
            }
        }
        /// <summary>
        /// Does nothing when the list is null. Otherwise it queries each usage point in turn and
        /// appends a notification only when a status object is returned and its status text is not
        /// blank. For example, three usage points where only one reports a status add one entry.
        /// </summary>
        public async Task FetchActiveOutageNotificationsForSpecificContractAccount(string accountNumber, List<LegacyUsagePoint> usagePointForSpecificContractAccount)
        {
            if (usagePointForSpecificContractAccount == null)
            {
                return;
            }

            foreach (var usagePoint in usagePointForSpecificContractAccount)
            {
                var outageStatus = await outageService.GetOutageStatusForUsagePointAsync(accountNumber, usagePoint.Id, false);

                if (outageStatus != null && !string.IsNullOrWhiteSpace(outageStatus.status.status))
                {
                    NotificationsInCurrentTimerInterval.Add(new OutageNotificationInfo
                    {
                        ID = outageStatus.status.outagteEventId,
                        UsagePointInfoWithAccountNumber = new AccountNumberUsagePointMapper { AccountNumber = accountNumber, UsagePointValue = usagePoint },
                        ServiceAddress = usagePoint.CompleteAddress,
                        ETRTime = (outageStatus.status.etr),
                        StartDateTime = (outageStatus.status.startTime)
                    });
                }
            }
        }

        /// <summary>
        /// Waits only for loads that are still missing. Tasks are stored on the app manager, so
        /// later runs and other callers reuse a load in progress instead of starting a new one.
        /// </summary>
        public async Task EnsureRequiredParameters()
        {
            if (appManager.AccountsFetchingTaskAsync == null)
            {
                appManager.AccountsFetchingTaskAsync = appManager.GetAccountsAsync(false);
            }
            // When accounts already exist in the session, a pending fetch is not awaited and the
            // run continues with the accounts it has.
            if (AppSession.Accounts.Count == 0 && !appManager.AccountsFetchingTaskAsync.IsCompleted)
            {
                await appManager.AccountsFetchingTaskAsync;
            }

            if (appManager.IsUserNavigatingThroughSpecificContractAccount)
            {
                if (appManager.UsagePointsFetchingForSpecificContractAccountTaskAsync == null)
                {
                    // Falls back to the first session account when no last viewed account is
                    // stored. When neither exists, no fetch starts and the await below is skipped
                    // through the null-conditional check.
                    var accountNumber = appManager.GetLastViewedAccountFromLocalDB()?.AccountNumber ?? AppSession.Accounts.FirstOrDefault()?.AccountNumber;
                    if (accountNumber != null)
                        appManager.UsagePointsFetchingForSpecificContractAccountTaskAsync = appManager.GetUsagePointsFromServiceAsync(accountNumber, true);
                }

                if (appManager.UsagePointsFetchingForSpecificContractAccountTaskAsync?.IsCompleted == false)
                {
                    await appManager.UsagePointsFetchingForSpecificContractAccountTaskAsync;
                }
            }

            // OutageStatusesTaskAsync is read without a null check, so it must already be assigned
            // before a run starts.
            if (!appManager.OutageStatusesTaskAsync.IsCompleted)
            {
                await appManager.OutageStatusesTaskAsync;
            }
            // If the status list is still empty after the shared task, another load is requested
            // directly.
            if(AppSession.OutageStatusList.Count == 0)
            {
                await appManager.GetOutageStatusesAsync();
            }
        }

        /// <summary>
        /// A plain delegate property rather than an event, so assigning a handler replaces any
        /// earlier one.
        /// </summary>
        public EventHandler<OutageNotificationEventArgs> NotificationsListener { get; set; }

        /// <summary>
        /// The timer reads this fixed High priority when ordering this activity among others.
        /// </summary>
        public ActivityPriority Priority
        {
            get
            {
                return ActivityPriority.High;
            }
        }
    }
}
