/*
 * Wraps the CrossFingerprint plugin to find which biometric sensor the device has, show a login
 * prompt worded for that sensor, and report availability or a display name. AuthenticateAsync and
 * GetBiometricDeviceNameAsync each look up the sensor type first and then branch on it. The
 * plugin's enums are cast to the app's own enums by numeric value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DALSALIN.Mobile.Enums;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

using Xamarin.Forms;

namespace DALSALIN.Mobile.Services.Authentication
{
    public class BiometricAuthenticationService : IBiometricAuthenticationService
    {
        #region Methods
        public async Task<BiometricAuthenticationType> GetBiometricAuthenticationTypeAsync()
        {
            // The cast goes by underlying number, so BiometricAuthenticationType must keep the
            // same values as the plugin's authentication type enum.
            return (BiometricAuthenticationType)await CrossFingerprint.Current.GetAuthenticationTypeAsync();
        }

        public async Task<BiometricAuthenticationResult> AuthenticateAsync(CancellationToken cancellationToken)
        {
            var authType = await GetBiometricAuthenticationTypeAsync();

            // "g" gives the member name, which is lowercased into the prompt; for example,
            // Fingerprint gives "Please use your fingerprint to login."
            var authMessage = $"Please use your {authType.ToString("g").ToLower()} to login.";
            AuthenticationRequestConfiguration request = new AuthenticationRequestConfiguration(authMessage, "Confirm your identity before you can use this app.");

            switch (authType)
            {
                case BiometricAuthenticationType.Fingerprint:
                    var faceIdResult = await CrossFingerprint.Current.AuthenticateAsync(request, cancellationToken);
                    return new BiometricAuthenticationResult((BiometricAuthenticationResultStatus)faceIdResult.Status, faceIdResult.ErrorMessage);

                case BiometricAuthenticationType.Face:
                    var fingerPrintResult = await CrossFingerprint.Current.AuthenticateAsync(request, cancellationToken);
                    return new BiometricAuthenticationResult((BiometricAuthenticationResultStatus)fingerPrintResult.Status, fingerPrintResult.ErrorMessage);
            }

            // Reached for any sensor type other than Fingerprint or Face. In that case callers get
            // null, not a failed result, and must check for it.
            return null;
        }

        public async Task<BiometricAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
        {
            // allowAlternativeAuthentication is passed unchanged to the plugin, which returns its
            // own availability enum cast by value.
            return (BiometricAvailability)await CrossFingerprint.Current.GetAvailabilityAsync(allowAlternativeAuthentication);
        }

        public async Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return await CrossFingerprint.Current.IsAvailableAsync(allowAlternativeAuthentication);
        }

        /// <summary>
        /// Maps the sensor type to a label the user sees, which also depends on the platform.
        /// </summary>
        public async Task<string> GetBiometricDeviceNameAsync()
        {
            string biometricDeviceName = string.Empty;
            var authType = await GetBiometricAuthenticationTypeAsync();
            switch (authType)
            {
                case BiometricAuthenticationType.Fingerprint:
                    // On platforms other than iOS and Android, the name stays empty.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        biometricDeviceName = "Touch ID";
                    }

                    if (Device.RuntimePlatform == "Android")
                    {
                        biometricDeviceName = "Fingerprint";
                    }

                    break;

                case BiometricAuthenticationType.Face:
                    if (Device.RuntimePlatform == "iOS")
                    {
                        biometricDeviceName = "Face ID";
                    }

                    if (Device.RuntimePlatform == "Android")
                    {
                        biometricDeviceName = "Facial Recognition";
                    }

                    break;

                default:
                    // Types with no mapping fall back to the enum member's name.
                    biometricDeviceName = $"{authType.ToString("g")}";
                    break;
            }

            return biometricDeviceName;
        }
        #endregion
    }
}
