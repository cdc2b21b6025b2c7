/*
 * Contract for finding which biometric method a device offers and whether it is available,
 * optionally allowing alternative authentication, and for running a cancellable authentication
 * that yields a result.
 */
using DALSALIN.Mobile.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services.Authentication
{
    public interface IBiometricAuthenticationService
    {
        Task<BiometricAuthenticationType> GetBiometricAuthenticationTypeAsync();

        Task<BiometricAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);

        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<BiometricAuthenticationResult> AuthenticateAsync(CancellationToken cancellationToken);

        Task<string> GetBiometricDeviceNameAsync();
    }
}
