/*
 * Calls the notification preference, device and feedback endpoints through the request provider.
 * Preference URLs are built as endpoint, then contract account id, then a path segment, with no
 * separator added between the endpoint and the id. Device URLs put a slash between the endpoint
 * and the token or action. Reads go through GetAsync with the caller's cache flag; writes go
 * through PutAsync, NoContentReturningPutAsync or PostAsync. The last PreferenceResponse fetched
 * is kept in a field shared by the two preference readers.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.UserPreference;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services.UserPreference
{
    public class NotificationService : INotificationService
    {
        private readonly IRequestProvider requestProvider;

        /// <summary>
        /// Overwritten by GetPreferencesAsync and GetAllPreferencesForAllAccountpdateAsync; it may
        /// hold null after a fetch that returned nothing.
        /// </summary>
        private PreferenceResponse preferenceResponses = new PreferenceResponse();

        public NotificationService(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider;
        }

        public async Task<List<NotificationPreference>> GetPreferencesAsync(
            long contractAccountId, string authToken, bool useCache = false)
        {
            List<NotificationPreference> preferenceInfos = new List<NotificationPreference>();
            // For an endpoint ending in "/accounts/" and account 42, the path becomes
            // ".../accounts/42/preferences"; the id is appended directly, so the endpoint must
            // already end with a separator.
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}{1}/{2}",
                                GlobalSetting.Instance.NotificationPreferenceEndPoint,
                                contractAccountId, "preferences")
                                );

            preferenceResponses = await this.requestProvider
                        .GetAsync<PreferenceResponse>(uri.ToString(), useCache);
            // A null response, or one with no preference sets, yields an empty list rather than
            // null.
            if (preferenceResponses != null && preferenceResponses.preferenceSets != null && preferenceResponses.preferenceSets.Count > 0)
            {
                // Converts the micro-API preference sets into the NotificationPreference list this
                // method returns.
                preferenceInfos = MicroAPIToLegacyMapper.Map(preferenceResponses);
            }

            return preferenceInfos;
        }

        public async Task<UsageAlertPreferences> GetUsageAlertPreferenceAsync(
            long contractAccountId, string authToken, bool useCache = false)
        {
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}{1}/{2}",
                                GlobalSetting.Instance.NotificationPreferenceEndPoint,
                                contractAccountId, "preferences/usagealerts")
                                );

            var alertPreferences = await this.requestProvider
                .GetAsync<UsageAlertPreferences>(uri.ToString(), useCache);

            // When both thresholds are set and max is not above min, max is forced to min + 1000;
            // for example, min 500 and max 300 becomes max 1500. If either value is null the
            // lifted comparison is false, so nothing changes.
            if(alertPreferences.maxThreshold <= alertPreferences.minThreshold && 
                alertPreferences.maxThreshold != null && alertPreferences.minThreshold != null)
            {
                alertPreferences.maxThreshold = alertPreferences.minThreshold + 1000;
            }

            return alertPreferences;
        }

        public async Task<bool> UpdatePreferenceAsync(
            NotificationPreference preference, long contractAccountId)
        {
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}{1}/{2}",
                                GlobalSetting.Instance.NotificationPreferenceEndPoint,
                                contractAccountId, "preferences")
                                );

            string content = await this.requestProvider
                .PutAsync<string>(uri.ToString(), preference);

            // Success means the PUT returned a null or empty body; any response content counts as
            // failure.
            return string.IsNullOrEmpty(content);
        }

        public async Task<bool> UpdatePreferenceAsync(
            NotificationPreference preference, long contractAccountId, string authToken, bool useCache = false)
        {
            // This overload targets the singular "preference" path and returns the provider's
            // no-content PUT result instead of checking a body.
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}{1}/{2}",
                                GlobalSetting.Instance.NotificationPreferenceEndPoint,
                                contractAccountId, "preference")
                                );

            return await this.requestProvider
                            .NoContentReturningPutAsync(uri.ToString(), preference, useCache);
        }

        public async Task<bool> UpdatePreferenceForAllAccountsAsync(List<UpdatePreferenceRequest> preferenceSet, string authToken, bool useCache = false)
        {
            // The whole list goes in one PUT to a separate endpoint, with no account id in the
            // URL.
            UriBuilder uri = new UriBuilder(GlobalSetting.Instance.NotificationPreferenceUpdateAllEndPoint);

            return await this.requestProvider.NoContentReturningPutAsync(uri.ToString(), preferenceSet, useCache);
        }

        public async Task<PreferenceResponse> GetAllPreferencesForAllAccountpdateAsync(
            long contractAccountId, string authToken, bool useCache = false)
        {
            // Same URL as GetPreferencesAsync, but the raw response is returned unmapped and may
            // be null.
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}{1}/{2}",
                                GlobalSetting.Instance.NotificationPreferenceEndPoint,
                                contractAccountId, "preferences")
                                );

            preferenceResponses = await this.requestProvider
                        .GetAsync<PreferenceResponse>(uri.ToString(), useCache);

            return preferenceResponses;
        }

        public async Task<MobileDeviceStatus> GetMobileDeviceStatusAsync(
            string mobileDeviceToken, string authToken, bool useCache = false)
        {
            // The device token becomes the last path segment after the endpoint.
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}/{1}",
                                GlobalSetting.Instance.NotificationDeviceEndPoint,
                                mobileDeviceToken)
                                );

            return await this.requestProvider
                .GetAsync<MobileDeviceStatus>(uri.ToString(), useCache);
        }

        public async Task<bool> EnrollMobileDeviceAsync(
            MobileDeviceStatus mobileDeviceStatus, string authToken)
        {
            // Enroll and unenroll post the same MobileDeviceStatus body to sibling actions and
            // return the provider's deserialized bool.
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}/{1}",
                                GlobalSetting.Instance.NotificationDeviceEndPoint,
                                "enroll")
                                );

            return await this.requestProvider
                .PostAsync<bool>(uri.ToString(), mobileDeviceStatus);
        }

        public async Task<bool> UnenrollMobileDeviceAsync(
            MobileDeviceStatus mobileDeviceStatus, string authToken)
        {
            UriBuilder uri = new UriBuilder(string.Format(
                                "{0}/{1}",
                                GlobalSetting.Instance.NotificationDeviceEndPoint,
                                "unenroll")
                                );

            return await this.requestProvider
                .PostAsync<bool>(uri.ToString(), mobileDeviceStatus);
        }

        public async Task<NotificationFeebackResponse> SubmitFeebackFormAsync(
            NotificationFeeback feeback,  bool useCache = false)
        {
            // Feedback uses its own endpoint as is and returns the provider's deserialized
            // response.
            UriBuilder uri = new UriBuilder(GlobalSetting.Instance.NotificationFeedbackEndPoint);

            return await this.requestProvider
                            .PostAsync<NotificationFeebackResponse>(uri.ToString(), feeback);
        }
    }
}
