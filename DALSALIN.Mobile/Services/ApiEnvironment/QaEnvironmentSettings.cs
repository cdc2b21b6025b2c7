/*
 * Supplies the constant Qa endpoints and key header values through expression-bodied properties,
 * so each read returns the same literal.
 */
namespace DALSALIN.Mobile.Services.ApiEnvironment
{
    internal class QaEnvironmentSettings : IEnvironmentSettings
    {
        public EnvironmentType Type => EnvironmentType.Qa;
        public string BaseUrl => "qa.utilityportal.example";
        public string MicroAPIsBaseUrl => "https://qa-api.utilityportal.example/qa";
        public string LegacyAPIsBaseUrl => "https://legacy.utilityportal.example/SelfService";
        /// <summary>
        /// This is the same support document the Dev settings use, not Prod's.
        /// </summary>
        public string AppSupportEndPoint => "https://static.utilityportal.example/general-information-qa.json";
        public string APIKeyHeaderValue => "<API_KEY_QA>";
        public string AndroidAppCenterKey => "<ANDROID_APPCENTER_KEY_QA>";
        public string IOSAppCenterKey => "<IOS_APPCENTER_KEY_QA>";
    }
}
