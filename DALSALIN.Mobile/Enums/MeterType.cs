namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Same member order as ServiceType (G, E, Both, None), so the numeric values line up.
    /// </summary>
    public enum MeterType
    {
        /// <summary>
        /// Gas Type meter
        /// </summary>
        Gas,

        /// <summary>
        /// Electric Type meter
        /// </summary>
        Electric,

        /// <summary>
        /// This is both Electric and Gas Services
        /// </summary>
        Both,

        None
    }
}
