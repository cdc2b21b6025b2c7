namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// A service address in DALSALIN.Mobile MSs.
    /// </summary>
    public class ServiceAddress : BaseAddress
    {
        /// <summary>
        /// Premise Id of the service address
        /// </summary>
        public string PremiseId { get; set; }

        /// <summary>
        /// Device location id of the service address
        /// </summary>
        public string DeviceLocationId { get; set; }
    }
}
