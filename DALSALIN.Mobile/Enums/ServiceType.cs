namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// The serivce types that Energy meters will service
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// It's a gas service type
        /// </summary>
        G,

        /// <summary>
        /// It's an electric service type
        /// </summary>
        E,

        /// <summary>
        /// This type is for both Electric and Gas together (Combination gas and electric)
        /// </summary>
        Both,

        /// <summary>
        /// None service type
        /// </summary>
        None
    }
}
