namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum of premise check validation failure types.
    /// </summary>
    public enum PremiseCheckFailureType
    {
        /// <summary>
        /// This premise is not valid for new service
        /// </summary>
        PremiseIneligible,

        /// <summary>
        /// The premise has a valid open fraud case and cannot create a new account until case is instatus 
        /// </summary>
        FraudExists,

        /// <summary>
        /// SAP Contract check flagged level 3.5 dunning for contract.
        /// </summary>
        DunningLevel35,

        /// <summary>
        /// Electric disconnected because of storm
        /// </summary>
        StormMode_ElectricDisconnect,

        /// <summary>
        /// Gas disconnected because of storm
        /// </summary>
        StormMode_GasDisconnect,

        /// <summary>
        /// Gas and Electric disconnected because of storm
        /// </summary>
        StormMode_DualFuelDisconnect,

        /// <summary>
        /// Gas disconnected for non payment
        /// </summary>
        GasDisconnect,

        /// <summary>
        /// Electric disconnected for non payment
        ///</summary>
        ElectricDisconnect,

        /// <summary>
        /// Gas and Electric disconnected for non payment
        ///</summary>
        DualFuelDisconnect,

        /// <summary>
        /// Disconnected At source
        ///</summary>
        DisconnectedAtSource,

        /// <summary>
        /// Premise is not active
        ///</summary>
        FullDisconnect,

        /// <summary>
        /// Electric service is disconnected due to dunning (meets 3.5 logic)
        /// SAP Failure reason:  6 with Combination Electric Flag = true 
        /// and dunning stage = 3 or dunning stage = 5, and disconnect notice days diff < 5 business days
        /// </summary>
        ElectricDunnDisconnLessThanFiveBussDaysDiffBP,

        /// <summary>
        /// Electric service is disconnected due to dunning (meets 3.5 logic)
        /// SAP Failure reason:  56 with Combination Electric Flag = true 
        /// and dunning stage = 3 or dunning stage = 5, and disconnect notice days diff >= 5 business days
        /// </summary>
        ElectricDunnDisconnMoreThanFiveBussDaysDiffBP,

        /// <summary>
        /// Electric service is disconnected due to dunning (meets 3.5 logic) with statement business partners and Combination Electric Flag = true 
        /// </summary>
        ElectricDunnDisconnSameBP,

        /// <summary>
        /// No failures found
        /// </summary>
        None
    }
}
