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
        EnergyStandard_PA1,

        /// <summary>
        /// The same plan under the code the eligibility call checks: for it the request sends
        /// installmentPlanType 05 with the frequency and number of installments.
        /// </summary>
        V000 = EnergyStandard_PA1
    }
}
