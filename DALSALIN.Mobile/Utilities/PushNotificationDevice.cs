/*
 * Registers and removes this device's push token with the notification service, tagging it as ios
 * or android from the runtime platform and sending the auth token held by the credentials service
 * at call time. Both calls return false without contacting the service when the token is null or
 * whitespace; otherwise they return the service's result.
 */
using System;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces.Utilities;
using DALSALIN.Mobile.Models.UserPreference;
using DALSALIN.Mobile.Services.UserPreference;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Utilities
{
    public class PushNotificationDevice : IPushNotificationDevice
    {
        private readonly INotificationService _notificationService;
        public PushNotificationDevice(INotificationService notificationService)
        {
            // A missing service fails at construction instead of on the first enroll call.
            _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        }
        public async Task<bool> Enroll(string deviceToken)
        {
            bool response = false;
            if (!string.IsNullOrWhiteSpace(deviceToken))
            {
                // Any platform other than iOS is reported as android.
                response = await _notificationService.EnrollMobileDeviceAsync(new MobileDeviceStatus
                {
                    MobileDeviceToken = deviceToken,
                    DeviceType = Device.RuntimePlatform == "iOS" ? "ios" : "android"
                }, App.Locator.CredentialsService.AuthToken);
            }
            return response;
        }

        public async Task<bool> Unenroll(string deviceToken)
        {
            bool response = false;
            if (!string.IsNullOrWhiteSpace(deviceToken))
            {
                response = await _notificationService.UnenrollMobileDeviceAsync(new MobileDeviceStatus
                {
                    MobileDeviceToken = deviceToken,
                    DeviceType = Device.RuntimePlatform == "iOS" ? "ios" : "android"
                }, App.Locator.CredentialsService.AuthToken);
            }

            return response;
        }
    }
}
