/*
 * Contract for app settings exposed as readable and writable properties: user name and full name,
 * background entry time, last viewed contract account, app version, create-account inputs, pending
 * email verification, push registration and biometric authentication flags. Every property has a
 * setter, so any holder of the interface can change them.
 */
using System;

namespace DALSALIN.Mobile.Utilities
{
    public interface IAppSettings
    {
        string UserName { get; set; }
        bool IsOptedForRememberMe { get; set; }
        DateTime EnteredBackgroundTime { get; set; }
        string LastViewedContractAccount { get; set; }
        string UserFullName { get; set; }
        bool IsUserNameUpdated { get; set; }
        string AppVersionInFullFormat { get; set; }
        string CreateAccountUserName { get; set; }
        string CreateAccountPhoneNumber { get; set; }
        string CreateAccountPhoneType { get; set; }
        bool IsPhoneNumberUpdatedInCreateAccount { get; set; }
        string PendingEmailVerification { get; set; }
        bool IsDeviceRegisteredForPush { get; set; }
        bool IsBiometricAuthEnabled { get; set; }
        bool BiometricAuthSettingsDisplayed { get; set; }
        bool BiometricAuthComplete { get; set; }
    }
}
