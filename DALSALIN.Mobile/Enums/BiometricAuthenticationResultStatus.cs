/*
 * Lists the outcomes a biometric authentication attempt can report.
 */
namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// biometrics authentication result status
    /// </summary>
    public enum BiometricAuthenticationResultStatus
    {
        /// <summary>
        /// Zero is the default value, so an unset status reads as Unknown, which is separate from
        /// UnknownError.
        /// </summary>
        Unknown = 0,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }
}
