/*
 * A typed wrapper over the cross-platform key-value settings store. Each property reads or writes
 * CrossSettings.Current under its own key on every access, with no caching in the class. When a
 * key has never been written, the paired default is returned. The push-registration flag is the
 * only property whose getter also writes: it compares the stored business-partner ID with the
 * signed-in one.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace DALSALIN.Mobile.Utilities
{
    /// <summary>
    /// Holds no state of its own, so any number of instances see the same stored values.
    /// </summary>
    public class Settings : IAppSettings
    {

        #region Setting Constants

        /// <summary>
        /// These key strings name values already persisted on devices. Renaming a key makes earlier
        /// values unreachable, and its getter falls back to the default.
        /// </summary>
        private static readonly string AuthTokenDefault = string.Empty;
        private const string AuthTokenKey = "authtoken_key";

        private static readonly string UserNameKeyDefault = string.Empty;
        private const string UserNameKey = "userName_key";

        /// <summary>
        /// Booleans default to false, so an unset flag reads the same as one that was explicitly
        /// cleared.
        /// </summary>
        private static readonly bool RememberMeDefaultValue = false;
        private const string RememberMeKey = "rememberme_key";

        private static readonly string PendingEmailVerificationDefaultValue = string.Empty;
        private const string PendingEmailVerificationKey = "pendingemailverification_key";

        /// <summary>
        /// DateTime.MinValue stands for a time that was never stored, so callers comparing times
        /// must treat it as unset.
        /// </summary>
        private static readonly DateTime AuthTokenStoringTimeDefaultValue = DateTime.MinValue;
        private const string AuthTokenStoringTimeKey = "authtokenstoringtime_key";

        /// <summary>
        /// Like the token time, this stays at MinValue until the app first stores a
        /// background-entry time.
        /// </summary>
        private static readonly DateTime EnteredBackgroundTimeDefaultValue = DateTime.MinValue;
        private const string EnteredBackgroundTimeKey = "enteredbackgroundtime_key";

        /// <summary>
        /// An empty string means no contract account has been stored as last viewed yet.
        /// </summary>
        private static readonly string LastViewedContractAccountDefaultValue = string.Empty;
        private const string LastViewedContractAccountKey = "lastviewedcontractaccount_key";

        private static readonly string UserFullNameKeyDefault = string.Empty;
        private const string UserFullNameKey = "userfullname_key";

        private static readonly string AppVersionInFullFormatDefaultValue = string.Empty;
        private const string AppVersionInFullFormatKey = "appversioninfullformat_key";

        /// <summary>
        /// The create-account values follow the same pattern, with an empty string or false until
        /// the first write.
        /// </summary>
        private static readonly string CreateAccountUserNameDefaultValue = string.Empty;
        private const string CreateAccountUserNameKey = "createaccountusername_key";

        private static readonly string CreateAccountPhoneNumberDefaultValue = string.Empty;
        private const string CreateAccountPhoneNumberKey = "createaccountphonenumber_key";

        private static readonly string CreateAccountPhoneTypeDefaultValue = string.Empty;
        private const string CreateAccountPhoneTypeKey = "createaccountphonetype_key";

        private static readonly bool IsPhoneNumberUpdatedInCreateAccountDefaultValue = false;
        private const string IsPhoneNumberUpdatedInCreateAccountKey = "phonenumberupdatedincreateaccount_key";
        
        private static readonly bool IsUserNameUpdatedDefaultValue = false;
        private const string IsUserNameUpdatedKey = "updateusername_key";

        private static readonly bool IsDeviceRegisteredForPushDefaultValue = false;
        private const string IsDeviceRegisteredForPushKey = "deviceregisteredforpush_key";

        /// <summary>
        /// This key has no default field; its only reader supplies string.Empty inline, and only
        /// the push-registration getter uses it.
        /// </summary>
        private const string LastLoggedInBpIdKey = "lastloggedinbpid_key";

        /// <summary>
        /// These biometric keys use a different naming style from the others. They must stay
        /// exactly as written to keep reading stored values.
        /// </summary>
        private static readonly bool IsBiometricAuthEnabledValue = false;
        private const string IsBiometricAuthEnabledKey = "BiometricAuthEnabled";

        private static readonly bool BiometricAuthSettingsDisplayedValue = false;
        private const string BiometricAuthSettingsDisplayedKey = "BiometricAuthSettingsDisplayed";

        private static readonly bool BiometricAuthCompleteValue = false;
        private const string BiometricAuthCompleteKey = "BiometricAuthComplete";
        
        #endregion

        #region Settings

        /// <summary>
        /// The store is looked up again on each access rather than held in a field, so every
        /// property goes to the current platform implementation.
        /// </summary>
        private ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Reading returns an empty string until the first assignment; assigning stores the value
        /// under its key at once.
        /// </summary>
        public string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserNameKey, UserNameKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserNameKey, value);
            }
        }

        /// <summary>
        /// The getter reports false until the app has saved a choice.
        /// </summary>
        public bool IsOptedForRememberMe
        {
            get
            {
                return AppSettings.GetValueOrDefault(RememberMeKey, RememberMeDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RememberMeKey, value);
            }
        }

        public string PendingEmailVerification
        {
            get
            {
                return AppSettings.GetValueOrDefault(PendingEmailVerificationKey, PendingEmailVerificationDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PendingEmailVerificationKey, value);
            }
        }

        /// <summary>
        /// Paired with the stored token; it returns MinValue when no storing time was ever saved.
        /// </summary>
        public DateTime AuthTokenStoringTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(AuthTokenStoringTimeKey, AuthTokenStoringTimeDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AuthTokenStoringTimeKey, value);
            }
        }

        public DateTime EnteredBackgroundTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(EnteredBackgroundTimeKey, EnteredBackgroundTimeDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EnteredBackgroundTimeKey, value);
            }
        }

        /// <summary>
        /// Reads and writes go straight to the store, so a value set here survives an app restart.
        /// </summary>
        public string LastViewedContractAccount
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastViewedContractAccountKey, LastViewedContractAccountDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LastViewedContractAccountKey, value);
            }
        }

        public string UserFullName
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserFullNameKey, UserFullNameKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserFullNameKey, value);
            }
        }

        public string AppVersionInFullFormat
        {
            get
            {
                return AppSettings.GetValueOrDefault(AppVersionInFullFormatKey, AppVersionInFullFormatDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AppVersionInFullFormatKey, value);
            }
        }

        public string CreateAccountUserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(CreateAccountUserNameKey, CreateAccountUserNameDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CreateAccountUserNameKey, value);
            }
        }

        public string CreateAccountPhoneNumber
        {
            get
            {
                return AppSettings.GetValueOrDefault(CreateAccountPhoneNumberKey, CreateAccountPhoneNumberDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CreateAccountPhoneNumberKey, value);
            }
        }

        public string CreateAccountPhoneType
        {
            get
            {
                return AppSettings.GetValueOrDefault(CreateAccountPhoneTypeKey, CreateAccountPhoneTypeDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CreateAccountPhoneTypeKey, value);
            }
        }

        public bool IsPhoneNumberUpdatedInCreateAccount
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsPhoneNumberUpdatedInCreateAccountKey, IsPhoneNumberUpdatedInCreateAccountDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsPhoneNumberUpdatedInCreateAccountKey, value);
            }
        }

        /// <summary>
        /// Defaults to false, the same as an explicit false.
        /// </summary>
        public bool IsUserNameUpdated
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsUserNameUpdatedKey, IsUserNameUpdatedDefaultValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsUserNameUpdatedKey, value);
            }
        }

        /// <summary>
        /// All three biometric flags start false until written.
        /// </summary>
        public bool IsBiometricAuthEnabled
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsBiometricAuthEnabledKey, IsBiometricAuthEnabledValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsBiometricAuthEnabledKey, value);
            }
        }
        public bool BiometricAuthSettingsDisplayed
        {
            get
            {
                return AppSettings.GetValueOrDefault(BiometricAuthSettingsDisplayedKey, BiometricAuthSettingsDisplayedValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(BiometricAuthSettingsDisplayedKey, value);
            }
        }

        public bool BiometricAuthComplete
        {
            get
            {
                return AppSettings.GetValueOrDefault(BiometricAuthCompleteKey, BiometricAuthCompleteValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(BiometricAuthCompleteKey, value);
            }
        }

        /// <summary>
        /// Reports true only when the stored flag is true and the stored business-partner ID
        /// matches the current credentials. On a mismatch the current ID is saved and false is
        /// returned, so the next read returns true with the flag unchanged. For example, with the
        /// flag true, stored ID "A" and current ID "B", the first read saves "B" and returns false,
        /// and a second read returns true.
        /// </summary>
        public bool IsDeviceRegisteredForPush
        {
            get
            {
                var isRegisteredForPush = AppSettings.GetValueOrDefault(IsDeviceRegisteredForPushKey, IsDeviceRegisteredForPushDefaultValue);

                if (isRegisteredForPush)
                {
                    if (!AppSettings.GetValueOrDefault(LastLoggedInBpIdKey, string.Empty)
                            .Equals(App.Locator.CredentialsService.BPID))
                    {
                        AppSettings.AddOrUpdateValue(LastLoggedInBpIdKey, App.Locator.CredentialsService.BPID);
                        return false;
                    }

                    return true;
                }
                else
                {
                    // When the stored flag is false the ID is not compared or updated, so the
                    // value can only be false here.
                    return isRegisteredForPush;
                }
            }
            // Setting the flag does not touch the stored business-partner ID; only the getter
            // updates it.
            set
            {
                AppSettings.AddOrUpdateValue(IsDeviceRegisteredForPushKey, value);
            }
        }


        #endregion
    }

}
