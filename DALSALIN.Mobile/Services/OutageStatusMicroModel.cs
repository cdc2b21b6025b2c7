/*
 * Two plain data shapes for outage status. One uses camelCase names for an outage event's timing,
 * cause, location and status. The other is a PascalCase summary with an integer status. Neither
 * type has any behaviour.
 */
using System;

namespace DALSALIN.Mobile.Services
{
    public class OutageStatusMicroModel
    {
        /// <summary>
        /// The DateTime fields are non-nullable, so an absent value stays DateTime.MinValue. Counts
        /// and coordinates are held as strings.
        /// </summary>
        public DateTime etr { get; set; }
        public DateTime startTime { get; set; }
        public string cause { get; set; }
        public string subCause { get; set; }
        public string outageEventToken { get; set; }
        public string customersAffected { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public DateTime lastUpdated { get; set; }
        public bool planned { get; set; }
        public string orderType { get; set; }
        public string outagteEventId { get; set; }
        public string status { get; set; }
    }

    public class OutageStatusResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Status is an int here, while the camelCase model keeps status as a string.
        /// </summary>
        public int Status { get; set; }
        public string Cause { get; set; }
        public string Subcause { get; set; }
        public DateTime EstimatedRestoreDateTime { get; set; }
        public DateTime StartDateTime { get; set; }
    }
}
