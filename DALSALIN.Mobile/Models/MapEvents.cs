using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// An outage map event.
    /// </summary>
    public class MapEvents 
    {
        /// <summary>
        /// An identifier for the event
        /// </summary>
        public string OutageEventId { get; set; }
        /// <summary>
        /// When the Outage began
        /// </summary>
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// Estimated Restore Date Time.
        /// </summary>
        public DateTime EstimatedRestoreDateTime { get; set; }
        /// <summary>
        /// Customers affected by the outage
        /// </summary>
        public string CustomersAffected { get; set; }
        /// <summary>
        /// Cause of the Outage event
        /// </summary>
        public string Cause { get; set; }
        /// <summary>
        /// Status of the outage event
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Latitude of the event
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Longitude of the event
        /// </summary>
        public double Longitude { get; set; }
        /// <summary>
        /// The outage events area name; as well as within <see cref="OutageMapEvent"/>'s
        /// Name property.
        /// </summary>
        public string AreaName { get; set; }
        /// <summary>
        /// Last Updated time as calculated by the api backend
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// The coordinate points defining the area of the outage event.
        /// </summary>
        public List<Point> Points { get; set; }

        /// <summary>
        /// If the outage was planned
        /// </summary>
        public bool Planned { get; set; }

        /// <summary>
        /// Order type of the outage event
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// The bounding box for the outage event
        /// </summary>
        public BoundingBox BoundingBox { get; set; }
    }
}
