namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Region delivery type
    /// </summary>
    public enum DeliveryRegionType
    {
        /// <summary>
        /// United States standard
        /// </summary>
        UnitedStatesStandard,

        /// <summary>
        /// POBox and PMB are separate members here, while AddressType merges them into pOBoxAndPMB.
        /// </summary>
        POBox,
        PMB,
        Foriegn,
        Military,
        GeneralDelivery
    }
}
