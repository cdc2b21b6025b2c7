// Stand-in for the Plugin.Fingerprint package (not served here): a device with no biometric sensor,
// unless a host sets CrossFingerprint.Availability / AuthenticationType / AuthenticationStatus.
// Enum members and values follow the real package, which the app's own enums in DALSALIN.Mobile/Enums mirror
// (the app casts between them).
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Fingerprint.Abstractions
{
    public enum AuthenticationType { None = 0, Fingerprint, Face }

    public enum FingerprintAvailability
    {
        Available = 0, NoImplementation, NoApi, NoPermission, NoSensor, NoFingerprint, Unknown, Denied
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown = 0, Succeeded, FallbackRequested, Failed, Canceled, TooManyAttempts, UnknownError, NotAvailable, Denied
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class AuthenticationRequestConfiguration
    {
        // The stand-in shows no dialog, so the title and reason are not kept.
        public AuthenticationRequestConfiguration(string title, string reason) { }
    }

    public interface IFingerprint
    {
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
    }
}

namespace Plugin.Fingerprint
{
    using Plugin.Fingerprint.Abstractions;

    public static class CrossFingerprint
    {
        // What the stand-in device reports; set by a host to simulate a sensor.
        public static FingerprintAvailability Availability { get; set; } = FingerprintAvailability.NoSensor;
        public static AuthenticationType AuthenticationType { get; set; } = AuthenticationType.None;
        // Result of AuthenticateAsync while Availability is Available.
        public static FingerprintAuthenticationResultStatus AuthenticationStatus { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;

        public static IFingerprint Current { get; } = new StandInFingerprint();

        sealed class StandInFingerprint : IFingerprint
        {
            public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(AuthenticationType);

            public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false) =>
                Task.FromResult(Availability);

            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) =>
                Task.FromResult(Availability == FingerprintAvailability.Available);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var result = Availability == FingerprintAvailability.Available
                    ? new FingerprintAuthenticationResult { Status = AuthenticationStatus }
                    : new FingerprintAuthenticationResult
                    {
                        Status = FingerprintAuthenticationResultStatus.NotAvailable,
                        ErrorMessage = $"Biometric authentication is not available ({Availability})."
                    };
                return Task.FromResult(result);
            }
        }
    }
}
