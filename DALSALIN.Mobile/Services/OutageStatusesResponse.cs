/*
 * Wraps the list of outage statuses returned by the statuses endpoint.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class OutageStatusesResponse
    {
        public List<OutageStatusResponse> OutageStatuses { get; set; }
    }
}
