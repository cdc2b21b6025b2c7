using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using DALSALIN.Mobile.Extensions;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// A coordinate of an outage
    /// </summary>
    public class Point
    {
        /// <summary>
        /// Latitude of the outage event
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Longitude of the outage event
        /// </summary>
        public double Longitude { get; set; }
    }
    /// <summary>
    /// The bounding box from the json returned from DALSALIN's OMS api.
    /// </summary>
    public class BoundingBox
    {
        /// <summary>
        /// The maximum th bounding box extends to in every direction
        /// </summary>
        public Point Max { get; set; }

        /// <summary>
        /// The absolute minimum the boundingbox extends to in each direction.
        /// </summary>
        public Point Min { get; set; }
    }
    /// <summary>
    /// For every outage (map)event in the app this class encompasses, with the properties having bindings with update event propogations
    /// upon change.
    /// </summary>
    public class OutageMapEvent : ObservableObject
    {
        /// <summary>
        /// Backing fields; the dates hold the value as it was set, and the public getters convert
        /// it to local time on every read.
        /// </summary>
        private string name;
        private string areaName;
        private string displayName;
        private string status;
        private DateTime estimatedRestoreDateTime;
        private DateTime lastUpdated;
        private DateTime startDateTime;
        private string cause;
        private int customersAffected;
        private string completeAddress;

        /// <summary>
        /// Order type of the outage
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// Boolean flag declaring if the outage is planned
        /// </summary>
        public bool Planned { get; set; }

        /// <summary>
        /// All of the points in the area which makes up what we've defined with our domain as the outage area.
        /// </summary>
        public List<Point> Points { get; set; }

        /// <summary>
        /// Name of the coordinate on the map, may be overridden by the <see cref="OutageMapEvent.AreaName"/> property which has
        /// higher precedence.
        /// </summary>
        public string Name { get { return name; }
            set {
                // MVVM Light's Set raises PropertyChanged only when the new value differs from the
                // stored one.
                Set(ref name, value);
            } }

        /// <summary>
        /// Area name of the outage
        /// </summary>
        public string AreaName {
            get { return areaName; }

            set
            {
                // Assigned directly, so AreaName itself raises no change notification. A non-empty
                // area name overrides Name, which does notify; a null or empty value leaves Name
                // as it was.
                areaName = value;
                if (!string.IsNullOrEmpty(areaName))
                {
                    Name = areaName;
                }
            }
        }

        /// <summary>
        /// The display name of the Outage event
        /// </summary>
        public string DisplayName { get => displayName; set => Set(ref displayName, value); }

        /// <summary>
        /// The unique id of the outage event
        /// </summary>
        public string OutageEventId { get; set; }

        /// <summary>
        /// The last updated time of the outage, in local time
        /// </summary>
        public DateTime LastUpdated
        {
            // ToLocalTime treats a Kind of Utc or Unspecified as UTC and leaves Local unchanged,
            // so the stored value is expected to be UTC.
            get => lastUpdated.ToLocalTime();
            set
            {
                Set(ref lastUpdated, value);
                // LastUpdatedString has no setter, so its bindings refresh only because of this
                // explicit notification.
                RaisePropertyChanged(() => LastUpdatedString);
            } }

        /// <summary>
        /// Display text, recomputed on each read from the local-time LastUpdated.
        /// </summary>
        public string LastUpdatedString { get => this.LastUpdated.DateTimeToPSTConvertion(); }

        /// <summary>
        /// The start time of the outage model. 
        /// </summary>
        public DateTime StartDateTime
        {
            get => startDateTime.ToLocalTime();
            set
            {
                Set(ref startDateTime, value);
                // StartDateTimeString is derived with no setter, so it must be raised here to
                // refresh.
                RaisePropertyChanged(() => StartDateTimeString);
            }
        }
        /// <summary>
        /// The Start date time in PST format
        /// </summary>
        
        public string StartDateTimeString { get => this.StartDateTime.DateTimeToPSTConvertion(); }


        /// <summary>
        /// The resolved service address
        /// </summary>
        public string CompleteAddress { get => completeAddress;
            set
            {
                Set(ref completeAddress, value);
                RaisePropertyChanged(() => CompleteAddress);
            } }
        /// <summary>
        /// Status of the outage event
        /// </summary>

        public string Status { get => status; set => Set(ref status, value); }
        /// <summary>
        /// See Cause Codes Appendix for detailed list
        /// </summary>
        public string Cause { get => cause; set => Set(ref cause, value); }

        /// <summary>
        /// ETR
        /// </summary>
        public DateTime EstimatedRestoreDateTime
        {
            get => estimatedRestoreDateTime.ToLocalTime();
            set
            {
                Set(ref estimatedRestoreDateTime, value);
                // The display string depends on this value, so it is raised explicitly to refresh
                // its bindings.
                RaisePropertyChanged(() => EstimatedRestoreDateTimeString);
            }
        }

        /// <summary>
        /// ETR in PST
        /// </summary>
        public string EstimatedRestoreDateTimeString
        {
            get
            {   try
                {
                    // When IsDefaultDate reports the restore time as unset, fixed text is shown
                    // instead of a converted date.
                    if (this.EstimatedRestoreDateTime.IsDefaultDate())
                    return "To Be Determined";
                    return this.EstimatedRestoreDateTime.DateTimeToPSTConvertion();
                    }
                catch (Exception) // This is expected when parsing a default datetime
                {
                    return "To Be Determined";
                }


            }
        }

        /// <summary>
        /// Latitude of the outage event
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Longitude of the outage event
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Customers affected
        /// </summary>
        public int CustomersAffected
        {
            get => customersAffected;
            set => Set(ref customersAffected, value); }

        /// <summary>
        /// Bounding Box of the Event
        /// </summary>
        public BoundingBox BoundingBox { get; set; }

        /// <summary>
        /// True if this event is shown as the home pin.
        /// </summary>
        public bool IsHomePin { get; set; }
    }
}
