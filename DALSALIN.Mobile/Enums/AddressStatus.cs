namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Address validation status
    /// </summary>
    public enum AddressStatus
    {
        /// <summary>
        /// Address was not found for state code and zip, 
        /// existing code should display (city not found, invalid, unrecognized?)
        /// </summary>
        NotFound,

        /// <summary>
        /// Another user is updating this address
        /// </summary>
        AddressUpdated,

        /// <summary>
        /// State code and zip exist in DB
        /// </summary>
        Found,

        /// <summary>
        /// Address is found
        ///     @see <seealso cref="ResultStatus"/> details
        /// </summary>
        Match
    }
}
