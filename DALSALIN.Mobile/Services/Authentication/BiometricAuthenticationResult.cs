/*
 * Carries the outcome of a biometric prompt: the authenticator's status and error message.
 * Authenticated is true only when the status is Succeeded.
 */
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Services.Authentication
{
    public class BiometricAuthenticationResult
    {
        public BiometricAuthenticationResult(BiometricAuthenticationResultStatus status, string errorMessage)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }

        public bool Authenticated => Status == BiometricAuthenticationResultStatus.Succeeded;
        public BiometricAuthenticationResultStatus Status { get; }
        public string ErrorMessage { get; }
    }
}
