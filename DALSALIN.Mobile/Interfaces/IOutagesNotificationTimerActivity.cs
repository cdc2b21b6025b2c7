/*
 * Extends ITimerActivity for a timer that gathers outage notifications. It raises them through
 * NotificationsListener and holds the current interval's results in
 * NotificationsInCurrentTimerInterval.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IOutagesNotificationTimerActivity : ITimerActivity
    {
        /// <summary>
        /// Handle this to be nortified about notifications changed.
        /// </summary>
        EventHandler<OutageNotificationEventArgs> NotificationsListener { get; set; }

        Task EnsureRequiredParameters();

        Task CheckWhetherCustomerNavigatingThrougSpecificContractAndProceed();

        /// <summary>
        /// Takes an account number together with that account's usage points.
        /// </summary>
        Task FetchActiveOutageNotificationsForSpecificContractAccount(string accountNumber, List<LegacyUsagePoint> usagePointForSpecificContractAccount);

        List<OutageNotificationInfo> NotificationsInCurrentTimerInterval { get; set; }
    }
}
