/*
 * A metered device location with its meter id, service type, disconnected flag and a service
 * address in the AddressInfo shape.
 */
namespace DALSALIN.Mobile.Models
{
    public class DeviceLocation 
    {
        public long deviceLocationId { get; set; }
        public string meterId { get; set; }
        public bool disconnectedIndicator { get; set; }
        public string serviceType { get; set; }
        public AddressInfo serviceAddress { get; set; }
    }
}
