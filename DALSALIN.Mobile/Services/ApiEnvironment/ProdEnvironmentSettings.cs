/*
 * Supplies the constant production endpoints and key header values. The environment service always
 * registers this entry, so it becomes the default when no local host is set.
 */
namespace DALSALIN.Mobile.Services.ApiEnvironment
{
    internal class ProdEnvironmentSettings : IEnvironmentSettings
    {
        public EnvironmentType Type => EnvironmentType.Prod;
        public string BaseUrl => "www.utilityportal.example";
        public string MicroAPIsBaseUrl => "https://api.utilityportal.example/prod";
        /// <summary>
        /// This legacy address is the same one the Dev and Qa settings use.
        /// </summary>
        public string LegacyAPIsBaseUrl => "https://legacy.utilityportal.example/SelfService";
        public string AppSupportEndPoint => "https://static.utilityportal.example/general-information.json";
        public string APIKeyHeaderValue => "<API_KEY_PROD>";
        public string AndroidAppCenterKey => "<ANDROID_APPCENTER_KEY_PROD>";
        public string IOSAppCenterKey => "<IOS_APPCENTER_KEY_PROD>";
    }
}
