namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// biometrics authentication types
    /// </summary>
    public enum BiometricAuthenticationType
    {
        /// <summary>
        /// None is 0, so an unset value means no biometric type.
        /// </summary>
        None = 0,
        Fingerprint,
        Face
    }
}
