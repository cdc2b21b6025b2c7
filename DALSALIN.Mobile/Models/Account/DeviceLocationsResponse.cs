/*
 * Wraps the list of device locations carried by a single response.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models.Account
{
    public class DeviceLocationsResponse
    {
        public List<DeviceLocation> deviceLocations { get; set; }
    }
}
