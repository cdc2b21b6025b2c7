/*
 * Lists whether biometric authentication can be used, or why it cannot.
 */
namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// biometrics availability types
    /// </summary>
    public enum BiometricAvailability
    {
        /// <summary>
        /// Zero makes Available the default for any unset value.
        /// </summary>
        Available = 0,
        NoImplementation,
        NoApi,
        NoPermission,
        NoSensor,
        NoFingerprint,
        Unknown,
        Denied
    }
}
