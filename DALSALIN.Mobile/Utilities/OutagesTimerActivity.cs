/*
 * Refreshes the outage map on a recurring schedule. Each run downloads the public outage events
 * into AppSession. For a signed-in user it also adds one home pin per distinct electric or gas
 * service address, then pushes the result to OutagesViewModel and broadcasts an "Outages" message.
 * The timer manager drives it through OnRegistration and OnScheduleAsync, and both end in
 * GetOutagesAsync. SetAuthenticatedUserOutageMapEventsAsync must run before the view model is
 * filled, because it removes from the shared AppSession list the public events that a home pin
 * replaces; the home pins themselves are kept separately in AppSession.UserOutageMapEvents.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities.TimerActivities;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms.Maps;
using DALSALIN.Mobile.Services.DTO;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Utilities
{
    public class OutagesTimerActivity : IOutagesTimerActivity
    {
        /// <summary>
        /// Counted in TimerManager ticks of one minute each, so the outages are refreshed every 15
        /// minutes.
        /// </summary>
        public int DesiredTimerInterval => 15;
        public ActivityPriority Priority => ActivityPriority.High;

        private IOutageService outageService;
        private IAppManager appManager;
        public long affectedCustomerCount = 0;

        public OutagesTimerActivity(IOutageService outageService, IAppManager appManager)
        {
            this.outageService = outageService;
            this.appManager = appManager;
        }

        /// <summary>
        /// Fetches at once on registration so the map is filled without waiting for the first
        /// 15-tick countdown; the index is not used.
        /// </summary>
        public async Task<bool> OnRegistration(int index)
        {
            await OnScheduleAsync();
            return await Task.FromResult(true);
        }

        public async Task<bool> OnScheduleAsync()
        {
            await GetOutagesAsync();
            return await Task.FromResult(true);
        }

        public bool OnStopOrCompletion()
        {
            return true;
        }

        
        /// <summary>
        /// Any error in the fetch or the view model update is logged to telemetry and swallowed. A
        /// failed run therefore leaves the previous view model data in place and sends no "Outages"
        /// message.
        /// </summary>
        public async Task GetOutagesAsync()
        {
            try
            {
                AppSession.OutageEvents = await outageService.GetOutageEventsAsync();
                // Home pins are built only when an auth token is present. The merge edits
                // AppSession.OutageEvents.OutageMapEvents in place, so it has to finish before
                // that list is copied into the view model below.
                if (!String.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                {
                    await SetAuthenticatedUserOutageMapEventsAsync();
                }
                OutagesViewModel outagesViewModel = App.Locator.OutagesViewModel;
                if (AppSession.OutageEvents != null)
                    outagesViewModel.OutagesListUpdateDateTime = AppSession.OutageEvents.LastUpdated;
                // When the event list is missing or empty, the view model keeps its previous
                // events, down time and total; only the update time above is refreshed.
                if (AppSession.OutageEvents?.OutageMapEvents?.Count > 0)
                {
                    // The new collection is built from the session list as it stands after
                    // home-pin removals, so it holds the remaining public events and not the home
                    // pins.
                    outagesViewModel.OutageMapEvents = new System.Collections.ObjectModel.ObservableCollection<OutageMapEvent>(AppSession.OutageEvents.OutageMapEvents);
                    outagesViewModel.OutageMapDownTime = AppSession.OutageEvents.OutageMapDownTime;


                    // Numbers the entries from 1 in list order; for example, the third event,
                    // named X, gets the DisplayName "3. X".
                    for (int i = 1; i <= outagesViewModel.OutageMapEvents.Count; i++)
                    {
                        outagesViewModel.OutageMapEvents[i - 1].DisplayName = $"{i}. {outagesViewModel.OutageMapEvents[i - 1].Name}";
                    }

                    // The total covers only the public events still in the list; an event removed
                    // in favour of a home pin no longer adds to it.
                    outagesViewModel.TotalCustomerAffected = outagesViewModel.OutageMapEvents.Sum(a => a.CustomersAffected);
                }
                // Notify subscribers that the outages collection has been updated.
                MessagingCenter.Send(this, "Outages");
            }
            catch (Exception ex)
            {

                App.Telemetry.Error(ex,GetType(),nameof(GetOutagesAsync));
            }
        }
        /// <summary>
        /// Builds the signed-in user's home pins and trims the public event list, swallowing any
        /// exception. For each account it gathers usage points, geocodes each electric or gas
        /// address once and asks the outage service for that usage point's status. It then matches
        /// the status to a public event by rounded coordinates. A matched event is folded into the
        /// pin and removed from AppSession.OutageEvents.OutageMapEvents, so the same outage is not
        /// drawn twice.
        /// </summary>
        public async Task SetAuthenticatedUserOutageMapEventsAsync()
        {
            try
            {
                // With no accounts nothing is changed, and any earlier UserOutageMapEvents stay in
                // place.
                if (AppSession.Accounts.Count > 0)
                {
                    List<OutageMapEvent> userOutageEvents = new List<OutageMapEvent>();
                    // This is the same list instance the session holds, so the Remove calls below
                    // also shrink the list these lookups search.
                    List<OutageMapEvent> outagePoints = AppSession.OutageEvents.OutageMapEvents;
                    foreach (var account in AppSession.Accounts)
                    {
                        var usagePoints = appManager.GetUsagePointsFromSession(account.AccountNumber);
                        // Usage points are requested from the service only when the session has
                        // none for the account. The call's result is not used; the points are read
                        // back from the session on the next line.
                        if (usagePoints == null || usagePoints.Count == 0)
                        {
                            await appManager.GetUsagePointsFromServiceAsync(account.AccountNumber, true);
                        }
                        usagePoints = appManager.GetUsagePointsFromSession(account.AccountNumber);

                        if (usagePoints != null)
                        {
                            foreach (var usagePoint in usagePoints)
                            {
                                if (usagePoint.MeterType != Services.DTO.UsagePointMeterType.Water)
                                {
                                    if (usagePoint.MeterType == Services.DTO.UsagePointMeterType.Electric ||
                                        usagePoint.MeterType == Services.DTO.UsagePointMeterType.Gas)
                                    {
                                        // Keeps one pin per CompleteAddress: a gas and an electric
                                        // meter at the same address produce a single pin, taken
                                        // from whichever usage point comes first.
                                        if (userOutageEvents.Count <= 0 || userOutageEvents
                                                .Find(add => add.CompleteAddress == usagePoint.CompleteAddress) == null)
                                        {
                                            // GetPosition returns (0, 0) when the geocoder finds
                                            // nothing, so such an address gets no pin.
                                            var position = await GetPosition(usagePoint.CompleteAddress);
                                            if (position.Latitude != 0 || position.Longitude != 0)
                                            {
                                                // These defaults stay in the pin when the service
                                                // reports no status: empty text, DateTime.MinValue
                                                // times and zero customers.
                                                var outageStatus = "";
                                                var cause = string.Empty;
                                                var startTime = DateTime.MinValue;
                                                var etrTime = DateTime.MinValue;
                                                var lastUpdateTime = DateTime.MinValue;

                                                int customersAffected = 0;

                                                OutageStatusMicroResponse outageStatusResponse =
                                                    await outageService.GetOutageStatusForUsagePointAsync(
                                                        usagePoint.AccountNumber, usagePoint.Id, false);
                                                // The response coordinates are parsed with the
                                                // invariant culture, so a decimal point is expected
                                                // whatever the device locale. A public event matches
                                                // when both coordinates agree to two decimals; for
                                                // example, 32.7767 and 32.7771 both round to 32.78.
                                                if (!String.IsNullOrWhiteSpace(outageStatusResponse?.status?.status))
                                                {
                                                    var eventForUsagePointLocation = outagePoints.FirstOrDefault(o =>
                                                        Math.Round(o.Latitude, 2) ==
                                                        Math.Round(
                                                            double.Parse(
                                                                outageStatusResponse.status.latitude, CultureInfo.InvariantCulture),
                                                            2) &&
                                                        Math.Round(o.Longitude, 2) ==
                                                        Math.Round(
                                                            double.Parse(
                                                                outageStatusResponse.status.longitude, CultureInfo.InvariantCulture),
                                                            2));
                                                    if (eventForUsagePointLocation != null)
                                                    {
                                                        customersAffected = eventForUsagePointLocation
                                                            .CustomersAffected;
                                                        // A matched event counts at least one customer. When
                                                        // it covers only that one, it is taken out of the
                                                        // public list because the home pin now stands for
                                                        // it; larger events stay on the map.
                                                        customersAffected = customersAffected > 0
                                                            ? customersAffected
                                                            : 1;
                                                        if (customersAffected <= 1)
                                                            AppSession.OutageEvents.OutageMapEvents.Remove(
                                                                eventForUsagePointLocation);
                                                    }

                                                    outageStatus = outageStatusResponse.status.status;
                                                    cause = outageStatusResponse.status.cause;
                                                    startTime = outageStatusResponse.status.startTime;
                                                    etrTime = outageStatusResponse.status.etr;
                                                    lastUpdateTime = outageStatusResponse.status.lastUpdated;
                                                }

                                                // A non-empty outage event token triggers a second
                                                // match, this time between the geocoded service
                                                // address and any point of an event. The customer
                                                // count from this match overrides the one found
                                                // above.
                                                if (!String.IsNullOrWhiteSpace(outageStatusResponse?.status
                                                    ?.outageEventToken))
                                                {
                                                    var eventForUsagePointPosition = outagePoints.FirstOrDefault(
                                                        o => o.Points.Any(p =>
                                                            Math.Round(p.Latitude, 2) ==
                                                            Math.Round(position.Latitude, 2) &&
                                                            Math.Round(p.Longitude, 2) ==
                                                            Math.Round(position.Longitude, 2)));
                                                    if (eventForUsagePointPosition != null)
                                                    {
                                                        customersAffected = eventForUsagePointPosition
                                                            .CustomersAffected;
                                                        customersAffected = customersAffected > 0
                                                            ? customersAffected
                                                            : 1;

                                                        // Fields the status response left empty are filled
                                                        // from the matched event; the response's own values
                                                        // win wherever they are present.
                                                        if (string.IsNullOrWhiteSpace(outageStatus))
                                                            outageStatus = eventForUsagePointPosition.Status;
                                                        if (string.IsNullOrWhiteSpace(cause))
                                                            cause = eventForUsagePointPosition.Cause;

                                                        // When a status was read above, startTime already
                                                        // holds the response value, so this falls back to
                                                        // the event's time only when the response carried
                                                        // DateTime.MinValue. The same holds for etrTime and
                                                        // lastUpdateTime below.
                                                        if (startTime == DateTime.MinValue)
                                                            startTime = (outageStatusResponse.status.startTime ==
                                                                         DateTime.MinValue)
                                                                ? eventForUsagePointPosition.StartDateTime
                                                                : outageStatusResponse.status.startTime;
                                                        if (etrTime == DateTime.MinValue)
                                                            etrTime = (outageStatusResponse.status.etr ==
                                                                       DateTime.MinValue)
                                                                ? eventForUsagePointPosition
                                                                    .EstimatedRestoreDateTime
                                                                : outageStatusResponse.status.etr;
                                                        if (lastUpdateTime == DateTime.MinValue)
                                                            lastUpdateTime = (outageStatusResponse.status
                                                                                  .lastUpdated == DateTime.MinValue)
                                                                ? eventForUsagePointPosition.LastUpdated
                                                                : outageStatusResponse.status.lastUpdated;

                                                        // Unlike the first match, the event found by
                                                        // position is removed whatever its customer count.
                                                        AppSession.OutageEvents.OutageMapEvents.Remove(
                                                            eventForUsagePointPosition);
                                                    }
                                                }

                                                // The pin sits at the geocoded service address
                                                // rather than at the event's coordinates and is
                                                // named by account number; OutageEventId holds the
                                                // usage point id.
                                                OutageMapEvent outageMapEvent = new OutageMapEvent
                                                {
                                                    Latitude = position.Latitude,
                                                    Longitude = position.Longitude,
                                                    Name = account.AccountNumber,
                                                    Status = outageStatus,
                                                    Cause = cause,
                                                    CustomersAffected = customersAffected,
                                                    OutageEventId = usagePoint.Id,
                                                    StartDateTime = startTime,
                                                    LastUpdated = lastUpdateTime,
                                                    CompleteAddress = usagePoint.CompleteAddress,
                                                    EstimatedRestoreDateTime = etrTime,
                                                    IsHomePin = true,
                                                };
                                                userOutageEvents.Add(outageMapEvent);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // Events are removed only on a path that also adds a pin. When no pins were
                    // built, the view model and the session's home pins are therefore left as they
                    // were.
                    if (userOutageEvents != null && userOutageEvents.Count > 0)
                    {
                        var outagesViewModel = App.Locator.OutagesViewModel;
                        // Rebuilds the view model from the trimmed public list. When called from
                        // GetOutagesAsync, that method replaces the list again afterwards with the
                        // same content.
                        outagesViewModel.OutageMapEvents =
                            new System.Collections.ObjectModel.ObservableCollection<OutageMapEvent>(
                                AppSession.OutageEvents.OutageMapEvents);

                        for (var i = 1; i <= outagesViewModel.OutageMapEvents.Count; i++)
                        {
                            outagesViewModel.OutageMapEvents[i - 1].DisplayName =
                                $"{i}. {outagesViewModel.OutageMapEvents[i - 1].Name}";
                        }
                        outagesViewModel.RaisePropertyChanged(nameof(OutagesViewModel.OutageMapEvents));
                        // The session's home pins are replaced as a whole, not merged with those
                        // of the previous run.
                        AppSession.UserOutageMapEvents.Clear();
                        AppSession.UserOutageMapEvents.AddRange(userOutageEvents);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Trims the address, asks the app's geocoder and returns the first position. With no
        /// result it returns a default Position, whose latitude and longitude are 0; the caller
        /// treats that as "not found".
        /// </summary>
        public async Task<Position> GetPosition(string address)
        {
            var positions = await App.Locator.GeoCoder.GetPositionForAddressAsync(address.Trim());
            if (positions != null && positions.Count() > 0)
                return positions.ToList()[0];
            return new Position();
        }
    }
}
