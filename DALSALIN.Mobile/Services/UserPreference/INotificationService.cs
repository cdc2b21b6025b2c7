/*
 * Contract for notification preferences on contract accounts. It reads them per account, updates
 * one account or several at once, submits feedback, reads usage alert preferences, and checks,
 * enrolls and unenrolls a mobile device. Every useCache parameter here defaults to false, unlike
 * the customer and installation contracts.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.UserPreference;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services.UserPreference
{
    public interface INotificationService
    {
        Task<List<Models.UserPreference.NotificationPreference>> GetPreferencesAsync(long contractAccountId, string authToken, bool useCache = false);
        Task<bool> UpdatePreferenceAsync(Models.UserPreference.NotificationPreference preferences, long contractAccountId, string authToken, bool useCache = false);
        /// <summary>
        /// This overload omits both the auth token and the useCache flag.
        /// </summary>
        Task<bool> UpdatePreferenceAsync(Models.UserPreference.NotificationPreference preferences, long contractAccountId);
        Task<bool> UpdatePreferenceForAllAccountsAsync(List<UpdatePreferenceRequest> preferenceSet, string authToken, bool useCache = false);
        Task<PreferenceResponse> GetAllPreferencesForAllAccountpdateAsync(long contractAccountId, string authToken, bool useCache = false);

        Task<NotificationFeebackResponse> SubmitFeebackFormAsync(NotificationFeeback feeback, bool useCache = false);
        Task<UsageAlertPreferences> GetUsageAlertPreferenceAsync(long contractAccountId, string authToken, bool useCache = false);
        Task<MobileDeviceStatus> GetMobileDeviceStatusAsync(string mobileDeviceToken, string authToken, bool useCache = false);
        /// <summary>
        /// Enrollment and unenrollment take a MobileDeviceStatus, the same type
        /// GetMobileDeviceStatusAsync returns for a device token.
        /// </summary>
        Task<bool> EnrollMobileDeviceAsync(MobileDeviceStatus mobileDeviceStatus, string authToken);
        Task<bool> UnenrollMobileDeviceAsync(MobileDeviceStatus mobileDeviceStatus, string authTokene);
    }
}
