using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// A collection of outage events and a down time 'cache' for when the OMS Apis become unavailable.
    /// </summary>
    public class OutageEvents
    {
        /// <summary>
        /// See <see cref="OutageMapDownTime"/>
        /// </summary>
        public OutageMapDownTime OutageMapDownTime { get; set; }
        /// <summary>
        /// <see cref="OutageMapEvent"/>
        /// </summary>
        public List<OutageMapEvent> OutageMapEvents { get; set; }

        /// <summary>
        /// The outage event per coordinate retrieved from the gis
        /// </summary>

        public List<OutageMapEvent> MapEvents { get; set; }

        /// <summary>
        /// The last time the OutageEvents were updated, UTC taken from the server..
        /// </summary>
        public DateTimeOffset LastUpdated { get; set; }
    }
}
