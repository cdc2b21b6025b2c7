/*
 * Supplies the constant Dev endpoints and key header values. Each property is expression-bodied,
 * so every read returns the same literal and the instance holds no state.
 */
namespace DALSALIN.Mobile.Services.ApiEnvironment
{
    internal class DevEnvironmentSettings : IEnvironmentSettings
    {
        public EnvironmentType Type => EnvironmentType.Dev;
        /// <summary>
        /// Unlike the other addresses, this one is a bare host name with no scheme.
        /// </summary>
        public string BaseUrl => "dev.utilityportal.example";
        public string MicroAPIsBaseUrl => "https://dev-api.utilityportal.example/test-ft";
        public string LegacyAPIsBaseUrl => "https://legacy.utilityportal.example/SelfService";
        /// <summary>
        /// Shares the qa-suffixed support document with the Qa settings.
        /// </summary>
        public string AppSupportEndPoint => "https://static.utilityportal.example/general-information-qa.json";
        public string APIKeyHeaderValue => "<API_KEY_DEV>";
        public string AndroidAppCenterKey => "<ANDROID_APPCENTER_KEY_DEV>";
        public string IOSAppCenterKey => "<IOS_APPCENTER_KEY_DEV>";
    }
}
