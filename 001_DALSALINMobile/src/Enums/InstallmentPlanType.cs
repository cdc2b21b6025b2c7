namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// The Kind of Instalment Plans offered
    /// </summary>
    public enum InstallmentPlanType
    {
        /// <summary>
        /// Type contract Energy Standard and Plan PA1
        /// </summary>
        EnergyStandard_PA1
    }
}
