namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Address Types
    /// </summary>
    public enum AddressType
    {
        /// <summary>
        /// United States standard
        /// </summary>
        uSStandard,

        /// <summary>
        /// Address type is P.O. Box or PMB
        /// </summary>
        pOBoxAndPMB,

        /// <summary>
        /// Address type is international
        /// </summary>
        foreign,

        /// <summary>
        /// Address type is military
        /// </summary>
        military,

        /// <summary>
        /// Address type is general
        /// </summary>
        general
    }
}
