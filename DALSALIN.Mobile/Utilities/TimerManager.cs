/*
 * Runs registered activities on a shared one-minute tick. Each activity holds a countdown of
 * DesiredTimerInterval ticks; when it reaches zero, the activity's OnScheduleAsync is started and
 * the countdown is reset. A single lazily created instance owns the list. StartTimerActivities and
 * StopTimerActivities control the tick through a CancellationTokenSource that is swapped out on
 * every stop. ReduceCountForBackgroundDateTime subtracts the minutes spent in the background so
 * that overdue activities fire on the next tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Utilities.TimerActivities;
using Xamarin.Forms;

using static DALSALIN.Mobile.App;

namespace DALSALIN.Mobile.Utilities
{
    public class TimerManager
    {
        protected IAppSettings Settings => Locator.Settings;
        private const int TIME_INTERVAL = 1; // Number of minutes.

        public class TimerActivityMetadata
        {
            /// <summary>
            /// Ticks left before the activity next runs; it can go negative after a background
            /// adjustment.
            /// </summary>
            public int Counter { get; set; }
            public ITimerActivity Activity { get; set; }
        }
        CancellationTokenSource cancellation;
        private List<TimerActivityMetadata> TimerActivities;

        private static TimerManager timerManagerInstance = null;
        public static TimerManager TimerManagerInstance
        {
            get
            {
                if (timerManagerInstance == null)
                {
                    timerManagerInstance = new TimerManager();
                }
                return timerManagerInstance;
            }

        }

        private TimerManager()
        {
            TimerActivities = new List<TimerActivityMetadata>();
            this.cancellation = new CancellationTokenSource();
        }

        /* Can be called multiple times. Registering an activity that is already registered
         * has no effect.
         */
        public void RegisterTimerActivity(ITimerActivity activity)
        {
            // Activities are compared with Equals, so an activity is not added twice. A new
            // activity's countdown starts at its full interval, e.g. 15 ticks for an interval of
            // 15. OnRegistration is started without being awaited and receives the new list count,
            // which is the activity's 1-based position.
            if (TimerActivities.Find(t => t.Activity.Equals(activity)) != null)
            {
                return;
            }
            TimerActivityMetadata tam = new TimerActivityMetadata
            {
                Counter = (activity.DesiredTimerInterval / TIME_INTERVAL),
                Activity = activity
            };
            TimerActivities.Add(tam);
            activity.OnRegistration(TimerActivities.Count);
        }
        public void RegisterTimerActivities(List<ITimerActivity> activities)
        {
            List<ITimerActivity> newActivities = new List<ITimerActivity>();
            foreach (var activity in activities)
            {
                // The lookup also sees activities added earlier in this loop, so a duplicate
                // within the input list is registered once.
                if (TimerActivities.Find(t => t.Activity.Equals(activity)) == null)
                {
                    TimerActivityMetadata tam = new TimerActivityMetadata
                    {
                        Counter = (activity.DesiredTimerInterval / TIME_INTERVAL),
                        Activity = activity
                    };
                    newActivities.Add(activity);
                    TimerActivities.Add(tam);
                }
            }

            // OnRegistration runs on a background thread, only for the newly added activities,
            // with each one's 0-based position in this batch as index.
            Task.Run(() =>
            {
                for (int index = 0; index < newActivities.Count; index++)
                {
                    newActivities[index].OnRegistration(index);
                }
            });
        }

        public bool UnRegisterTimerActivity(ITimerActivity activity)
        {
            try
            {
                // Returns true whether or not the activity was found; only an exception gives
                // false.
                TimerActivityMetadata act = TimerActivities.Find(t => t.Activity.Equals(activity));
                if (act != null)
                {
                    TimerActivities.Remove(act);
                }
                return true;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex,GetType(),nameof(UnRegisterTimerActivity));

                return false;
            }
        }
        public void UnRegisterTimerActivities()
        {
            // The tick is stopped before the list is cleared.
            StopTimerActivities();
            if(TimerActivities.IsNotNullAndCountNotZero())
            {
                TimerActivities.Clear();
            }
        }
        public void StartTimerActivities()
        {
            // The callback keeps the source that was current when this timer started. Once
            // StopTimerActivities swaps in a new source and cancels this one, the callback returns
            // false and Device.StartTimer stops repeating. A later StartTimerActivities starts a
            // separate timer with the fresh source.
            CancellationTokenSource cts = this.cancellation; // safe copy
            Device.StartTimer(new TimeSpan(0, TIME_INTERVAL, 0), () =>
            {
                if (cts.IsCancellationRequested)
                {
                    return false;
                }
                else
                {
                    Telemetry.Debug($"Timer started - {DateTime.Now}", GetType(), nameof(StartTimerActivities));
                    return InvokeTimerActivities();
                }
            });
        }
        public void StopTimerActivities()
        {
            Telemetry.Debug($"Timer stopped - {DateTime.Now}",GetType(),nameof(StopTimerActivities));
            // Swaps the field atomically before cancelling, so the running timer sees its own
            // source cancelled while the next start gets an uncancelled one.
            var cts = Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource());
            cts.Cancel();
        }

        public bool InvokeTimerActivities()
        {
            // Returning true keeps the device timer repeating even when nothing is registered. The
            // All calls below use a lambda that returns true so that every item is visited.
            if (TimerActivities == null || TimerActivities.Count == 0)
            {
                return true;
            }

            // decrement counters
            TimerActivities.All(t => { --t.Counter; return true; });

            //get major buckets
            foreach (var activity in TimerActivities.Where(t => t.Counter <= 0).ToList().OrderBy(x => x.Activity.Priority))
            {
                // Due activities are started in ascending Priority order without being awaited, so
                // they run concurrently and the tick does not wait for them to finish.
                activity.Activity.OnScheduleAsync();
            }

            // reset counters at the end
            TimerActivities.All(t =>
            {
                // Only activities that just ran get their countdown reset. For example, an
                // interval of 15 counts down from 15 to 0, runs, then returns to 15, so it fires
                // every 15 ticks.
                if (t.Counter <= 0)
                {
                    t.Counter = (t.Activity.DesiredTimerInterval / TIME_INTERVAL);
                }
                return true;
            });
            return true;
        }

        public bool ReduceCountForBackgroundDateTime()
        {
            if (TimerActivities == null || TimerActivities.Count == 0)
            {
                return false;
            }
            // DateTime.MinValue means no background period is pending. The stored time is compared
            // with DateTime.UtcNow, so it is expected in UTC.
            if (Settings.EnteredBackgroundTime != DateTime.MinValue)
            {
                double minutesSinceBackgrounded = DateTime.UtcNow.Subtract(Settings.EnteredBackgroundTime).TotalMinutes;
                if (minutesSinceBackgrounded > 0)
                {
                    // Only whole minutes count: after 37.8 minutes away every countdown drops by
                    // 37, so a 15-tick activity with 10 ticks left reaches -27 and runs on the
                    // next tick.
                    int counter = (int)((minutesSinceBackgrounded / TIME_INTERVAL));
                    TimerActivities.All(t => { t.Counter -= counter; return true; });
                }
                else
                {
                    // A zero or negative span, such as after the clock moved backwards, changes no
                    // countdown. The stored time is cleared in both branches, so the same period
                    // is never subtracted twice.
                    Settings.EnteredBackgroundTime = DateTime.MinValue;
                    return false;
                }
                Settings.EnteredBackgroundTime = DateTime.MinValue;
                return true;
            }
            return false;
        }
    }
}
