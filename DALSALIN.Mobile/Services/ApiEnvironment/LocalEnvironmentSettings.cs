using System;

namespace DALSALIN.Mobile.Services.ApiEnvironment
{
    /// <summary>
    /// The servers on this machine: every base is built on the host named by DALSALIN_API_HOST (e.g. localhost:5443).
    /// </summary>
    internal class LocalEnvironmentSettings : IEnvironmentSettings
    {
        public static string Host => Environment.GetEnvironmentVariable("DALSALIN_API_HOST");

        public EnvironmentType Type => EnvironmentType.Local;
        public string BaseUrl => Host;
        public string MicroAPIsBaseUrl => $"https://{Host}/micro";
        public string LegacyAPIsBaseUrl => $"https://{Host}/SelfService";
        public string AppSupportEndPoint => $"https://{Host}/general-information.json";
        public string APIKeyHeaderValue => "<API_KEY_LOCAL>";
        public string AndroidAppCenterKey => "<ANDROID_APPCENTER_KEY_LOCAL>";
        public string IOSAppCenterKey => "<IOS_APPCENTER_KEY_LOCAL>";
    }
}
