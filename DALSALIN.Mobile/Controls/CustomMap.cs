/*
 * A map that keeps its outage markers in its own CustomPins collection and signals other code
 * through MessagingCenter. SetOutages clears the pins, rebuilds CustomPins from the session's user
 * outage events and then the passed events, and finally sends "RefreshOutages". Rerender sends
 * only "Rerender". New pins go into CustomPins alone; the base Pins list is only cleared here,
 * never filled.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.Controls
{
    public class CustomMap : Map
    {
        public ObservableCollection<CustomPin> CustomPins { get; set; }
        /// <summary>
        /// Plain auto-properties, not bindable, so setting either one raises no change
        /// notification.
        /// </summary>
        public bool ZoomControlsEnabled { get; set; }
        public bool CurrentLocationControlEnabled { get; set; }

        public CustomMap()
        {
            CustomPins = new ObservableCollection<CustomPin>();

            // To fix map pinned location to USA by default on loading the map for the first time
            this.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(47.614033, -122.195030), Xamarin.Forms.Maps.Distance.FromMiles(1)));
        }

        /// <summary>
        /// Stores a callback that takes a string; this class only holds it and never calls it.
        /// </summary>
        public static readonly BindableProperty PinClickedCallbackProperty =
            BindableProperty.Create("PinClickedCallback", typeof(Action<string>), typeof(CustomMap), null, BindingMode.OneWay, null);

        public Action<string> PinClickedCallback
        {
            get { return (Action<string>)GetValue(PinClickedCallbackProperty); }
            set { SetValue(PinClickedCallbackProperty, value); }
        }

        /// <summary>
        /// Clearing both lists first means every call starts from an empty map. Session user events
        /// are added before the passed events, so they come first in CustomPins, and duplicates
        /// across the two sources are kept. The message is sent only after all pins are added.
        /// </summary>
        public void SetOutages(IList outageMapEvents)
        {
            Pins?.Clear();
            CustomPins?.Clear();

            foreach(OutageMapEvent dataPin in AppSession.UserOutageMapEvents)
            {
                AddPinsToTheMap(dataPin);
            }

            foreach(OutageMapEvent outageEvent in outageMapEvents)
            {
                AddPinsToTheMap(outageEvent);
            }

            MessagingCenter.Send<CustomMap>(this, "RefreshOutages");
        }

        public void Rerender()
        {
            MessagingCenter.Send<CustomMap>(this, "Rerender");
        }

        /// <summary>
        /// Copies position, event id (as the label), status, shape points, bounding box and home
        /// flag into a new CustomPin whose Id is always "Xamarin". If anything throws, the error is
        /// logged to telemetry with this type and method name and only that event is skipped.
        /// </summary>
        public void AddPinsToTheMap(OutageMapEvent outageMapEvent)
        {
            try
            {
                var pin = new CustomPin
                {
                    Type = PinType.Place,
                    Position = new Position(outageMapEvent.Latitude, outageMapEvent.Longitude),
                    Label = outageMapEvent.OutageEventId,
                    Id = "Xamarin",
                    Status = outageMapEvent.Status,
                    Points = outageMapEvent.Points,
                    BoundingBox = outageMapEvent.BoundingBox,
                    IsHomePin = outageMapEvent.IsHomePin
                };

                CustomPins.Add(pin);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(AddPinsToTheMap));
            }
        }

    }
}
