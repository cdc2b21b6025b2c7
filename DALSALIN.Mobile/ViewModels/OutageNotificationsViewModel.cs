/*
 * Keeps the list of active outage notifications for whichever page is currently showing. When a
 * page appears, it subscribes to the timer activity's notifications event and copies the session's
 * active notifications. It then asks the outage service about each usage point to refresh
 * estimated restoration times. When the page disappears, it unsubscribes. Each event replaces the
 * whole collection, and every replacement recomputes CanShowParentView.
 * CurrentPageOnAppearingAsync and CurrentPageOnDisappearing are meant to be called in pairs so
 * that one handler stays attached per visible page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using Xamarin.Forms;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.ViewModels
{
    public class OutageNotificationsViewModel : GalaSoft.MvvmLight.ObservableObject, IOutageNotificationsViewModel
    {
        /// <summary>
        /// Source of the NotificationsListener event; the same instance is unregistered from
        /// TimerManager by UnRegisterOutagesNotificationsTimer.
        /// </summary>
        IOutagesNotificationTimerActivity outagesNotificationTimerActivity;
        IOutageService outagesService;
        ObservableCollection<OutageNotificationInfo> outagesNotifications;
        bool canShowParentView;
        /// <summary>
        /// Guards whole-collection replacements from the appearing path and from timer events, so
        /// they do not interleave.
        /// </summary>
        readonly object notificationsLock = new object();

        public OutageNotificationsViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IOutageService outageService,
            IOutagesNotificationTimerActivity outagesNotificationTimerActivity)
        {
            this.outagesService = outageService;
            this.outagesNotificationTimerActivity = outagesNotificationTimerActivity;
            OutagesNotifications = new ObservableCollection<OutageNotificationInfo>();
        }

        /// <summary>
        /// Settings are read from the app locator on each access rather than being injected.
        /// </summary>
        protected IAppSettings Settings => App.Locator.Settings;

        public ExtendedViewModelBase CurrentPageViewModel { get; set; }

        public ObservableCollection<OutageNotificationInfo> OutagesNotifications
        {
            get { return outagesNotifications; }
            set
            {
                Set(ref outagesNotifications, value, nameof(OutagesNotifications));
                // Visibility is recomputed only when the collection reference is replaced, not
                // when items are added or removed inside it.
                UpdateParentViewVisibility();
            }
        }

        public bool CanShowParentView
        {
            get { return canShowParentView; }
            set { Set(ref canShowParentView, value, nameof(CanShowParentView)); }
        }

        public async Task CurrentPageOnAppearingAsync(ExtendedViewModelBase currentPageViewModel)
        {
            try
            {
                // The handler is attached before the snapshot is taken, so a notification raised
                // during loading still replaces the list.
                AttacheNotificationsEventHandler();

                CurrentPageViewModel = currentPageViewModel;
                UpdateParentViewVisibility();
                lock (notificationsLock)
                {
                    // Copies the session list into a new collection, so changes here do not alter
                    // AppSession.ActiveOutagesNotifications.
                    OutagesNotifications = new ObservableCollection<OutageNotificationInfo>(AppSession.ActiveOutagesNotifications);
                }

                // The service is queried only when there is at least one notification to refresh.
                if (outagesNotifications?.Count > 0)
                {
                    await CheckingForUpdatedETRAsync();
                }
            }
            catch(Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(CurrentPageOnAppearingAsync));
            }
            
        }

        public void CurrentPageOnDisappearing()
        {
            CurrentPageViewModel = null;
            // Detaching stops timer events from rebuilding the list while no page is shown.
            DetachNotificationsEventHandler();
        }

        public bool UnRegisterOutagesNotificationsTimer()
        {
            return TimerManager.TimerManagerInstance.UnRegisterTimerActivity(outagesNotificationTimerActivity);
        }

        public void AttacheNotificationsEventHandler()
        {
            outagesNotificationTimerActivity.NotificationsListener += OnNotificationsChanged;
        }

        public void DetachNotificationsEventHandler()
        {
            outagesNotificationTimerActivity.NotificationsListener -= OnNotificationsChanged;
        }

        public void OnNotificationsChanged(object sender, OutageNotificationEventArgs args)
        {
            lock (notificationsLock)
            {
                // Each event replaces the whole collection rather than merging, so the event's
                // list becomes the complete current set.
                OutagesNotifications = new ObservableCollection<OutageNotificationInfo>(args.Notifications);
            }
        }

        public async Task CheckingForUpdatedETRAsync()
        {
            try
            {
                var updatedNotifications = new List<OutageNotificationInfo>();
                var loopup = outagesNotifications.Select(q => q.UsagePointInfoWithAccountNumber);
                if (loopup == null)
                    return;

                foreach (var item in loopup)
                {
                    // One service call is made per notification, awaited in sequence, so n
                    // notifications cost n round trips.
                    var outageInformation = await outagesService.GetOutageStatusForUsagePointAsync(item.AccountNumber, item.UsagePointValue.Id, false);
                    // Only responses with a non-blank status become candidate updates.
                    if (outageInformation != null && !string.IsNullOrWhiteSpace(outageInformation.status.status))
                    {
                        updatedNotifications.Add(new OutageNotificationInfo
                        {
                            ID = outageInformation.status.outagteEventId,
                            UsagePointInfoWithAccountNumber = item,
                            ServiceAddress = item.UsagePointValue.CompleteAddress,
                            ETRTime = outageInformation.status.etr
                        });
                    }
                }
                if (updatedNotifications.Count > 0)
                {
                    foreach (var notification in updatedNotifications)
                    {
                        // A match needs the same outage ID and a different ETR. For example, if ID
                        // 7 is stored with 10:00 and the service returns 11:00, it matches; if it
                        // returns 10:00, nothing changes.
                        var found = OutagesNotifications.FirstOrDefault(p => p.ID == notification.ID && p.ETRTime != notification.ETRTime );
                        if (found != null)
                        {
                            // Removing, updating and re-adding the item raises collection change
                            // notifications so a bound list redraws. As a side effect, the item
                            // moves to the end of the list.
                            OutagesNotifications.Remove(found);
                            found.ETRTime = notification.ETRTime;
                            OutagesNotifications.Add(found);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(CheckingForUpdatedETRAsync));
            }
        }

        public void UpdateParentViewVisibility()
        {
            // The list is shown only with at least one notification and a non-empty auth token, so
            // a signed-out user sees nothing.
            if (outagesNotifications != null && outagesNotifications.Count > 0 && !string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
            {
                CanShowParentView = true;
            }
            else
            {
                CanShowParentView = false;
            }
        }           
    }
}
