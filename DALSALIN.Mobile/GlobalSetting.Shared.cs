/*
 * Holds the mobile app's configuration in a single GlobalSetting object reached through Instance.
 * It combines compile-time constants for header names, status codes and user-facing text with
 * instance properties that hold complete endpoint URLs. The private constructor first assigns the
 * API version numbers, then runs UpdateLegacyAPIEndpoints and UpdateMicroAPIEndpoints against the
 * settings held by EnvironmentService.Instance. Each of those methods joins an environment base
 * URL with a path and one of the versions. ChangeTo reruns the same two methods for another
 * IEnvironmentSettings, so the environment-derived URLs switch together while the version numbers,
 * AuthToken and DeviceTokenForPush keep their values. Many URLs keep composite-format placeholders
 * such as {0}, which are left unfilled here.
 */
namespace DALSALIN.Mobile
{
    using DALSALIN.Mobile.Services.ApiEnvironment;

    /// <summary>
    /// To configure application settings per device or user, use ISettings. This works on all platforms.
    /// </summary>
    public sealed class GlobalSetting
    {
        /// <summary>
        /// AzureTag and MockTag are public const strings, so any assembly that references them has
        /// the values copied in at compile time; changing one means rebuilding those assemblies.
        /// </summary>
        public const string AzureTag = "Azure";

        public const string MockTag = "Mock";

        /// <summary>
        /// End point for SelfService (Legacy) QA API
        /// </summary>
        public const string LegacyAPIsBaseUrl = "https://service-m.uat.selfservice.example/SelfService";

        /// <summary>
        /// End point for SelfService (Micro) API
        /// </summary>
        public const string MicroAPIsBaseUrl = "https://selfservice-api.example/prod";

        /// <summary>
        /// End point for Amazon S3 Service
        /// </summary>
        public const string BaseS3Endpoint = "https://s3-us-west-2.amazonaws.com";

        /// <summary>
        /// Base url for DALSALIN Website
        /// </summary>
        public const string WebsiteBaseUrl = "https://www.utility.example/";

        /// <summary>
        /// Auth Header for SelfService Microservice: Assosciated with X-DALSALIN-AUTHTOKEN:token.
        /// </summary>
        public const string LegacyAuthorizationHeaderKey = "DalsalinAuthToken";

        /// <summary>s
        /// Auth Header for SelfService Microservice: Assosciated with POST requests like SignIn
        /// Only use this if you are sure data being sent is encrypted.
        /// </summary>
        public const string AuthorizationHeaderKey = "Authorization";

        /// <summary>
        /// Only the header name is fixed here. The matching value, APIKeyHeaderValue, is read from
        /// the environment in UpdateMicroAPIEndpoints and is replaced whenever ChangeTo runs.
        /// </summary>
        public const string APIKeyHeaderKey = "x-api-key";

        public const string S3ApiKey = "YOUR_S3_API_KEY";

        /// <summary>
        /// RequestChannelHeaderKey is a header name and RequestChannelHeaderValue the value sent
        /// with it; both are constants and do not vary by environment.
        /// </summary>
        public const string RequestChannelHeaderKey = "request-channel";

        public const string RequestChannelHeaderValue = "Mob";

        // date time format which does not cause compatibility issue between android and ios native dates.
        // https://stackoverflow.com/questions/758126/datetime-tostring-formatting-issues
        // This link help how to post sessionDate and check sesssionDate validation in mobile and web apis.
        public const string CommonDateFormatForRequests = "s";

        // Claim Key in jwt Token for BP is - "custom:bp"
        public const string BPClaimKeyInJWTToken = "custom:bp";

        /// <summary>
        /// ActiveStatus and ClosedStatus are plain string constants, so any comparison against them
        /// is exact and case-sensitive unless a caller chooses otherwise.
        /// </summary>
        public const string ActiveStatus = "Active";

        public const string ClosedStatus = "Closed";

        /// <summary>
        /// Being a const bool, PublishErrorLog is baked in at compile time and cannot be switched
        /// per environment or at run time.
        /// </summary>
        public const bool PublishErrorLog = true;

        public const string PremiseStormModeAct = "X";

        public const string InstallationFraud = "X";

        public const string InstallationDisconnectedStatus = "X";

        public const string InstallationDisconnectedSource = "X";

        public const string ElectricTypeInstallationDivisionId = "10";
        public const int DisconnBusinessDays = 5;

        public const string DunningProcessVariant = "DUNN";

        public const string GasTypeInstallationDivisionId = "20";
        public const string DunningDisconnectLevel = "35";

        public const string FullyDisconnectedStatus = "21";

        public const string InstallmentPlanType_EnergyStandrad_PA1_Value = "05";

        /// <summary>
        /// The two OS type strings differ in letter case ("Android" and "IOS"), so code that
        /// compares them must match that casing exactly.
        /// </summary>
        public const string AndroidOSType = "Android";//Used in NM4B for register device PN
        public const string iPhoneOSType = "IOS";//Used in NM4B for register device PN

        public const string ReportOutageString = "Enter power outage address";

        /// <summary>
        /// User-facing text; it is kept here as a constant rather than being loaded per
        /// environment.
        /// </summary>
        public const string GreaterThanFiveAccountsNotice = "Please note: this app is optimized for five accounts or fewer. Only your oldest five accounts will be displayed.";

        public const int MaxRecordsForBillingAndPaymentHistory = 500;

        /// <summary>
        /// iOSAppUri and AndroidAppUri use store-specific URI schemes instead of https, so they
        /// resolve only on a device that handles those schemes.
        /// </summary>
        public const string iOSAppUri = "itms-apps://itunes.apple.com/us/app/selfservice/idYOUR_APP_ID?mt=8";
        public const string AndroidAppUri = "market://details?id=YOUR_ANDROID_PACKAGE_ID";

        /// <summary>
        /// NotificationFeedbackDistributionEmail is a fixed value that does not change with the
        /// environment selected through ChangeTo.
        /// </summary>
        public const string NotificationFeedbackDistributionEmail = "customercare@utility.example";

        /// <summary>
        /// Sitecore merge configuration ID to load all
        /// </summary>
        public string SitecoreAPIQuery = "api/ssc/item/CFFEB12C-5476-4650-9766-2ED909FA9482/query?pagesize=100";

        /// <summary>
        /// Sitecore merge configuration ID for Emerging Outage map web url.
        /// </summary>
        public string SitecoreOutageMapAPIQuery = "api/ssc/item/AFE62DA9-E7C3-4DAD-8BAF-840D54EC4FC0/query?pagesize=100";

        /// <summary>
        /// Sitecore merge configuration ID for Emerging Outage api.
        /// </summary>
        public string SitecoreOmsOutageAPIQuery = "api/ssc/item/6CB78FB9-0A86-4F96-9DD7-2921E4C9544F/query?pagesize=100";

        /// <summary>
        /// Sitecore merge configuration ID for Payment Arrangement.
        /// </summary>
        public string SitecorePaymentArrangementAPIQuery = "api/ssc/item/1587EEF9-46EF-4FB2-83E4-7642C240FF5D/query?pagesize=100";

        /// <summary>
        /// Unlike the const members above, SitecoreLocalCacheKey and the query strings before it
        /// are public mutable instance fields. They are assigned once by field initializers before
        /// the constructor body runs, any caller can reassign them, and ChangeTo never resets them.
        /// Each query string has no leading slash, so appending one to SitecoreBaseEndpoint, which
        /// ends in a slash, yields a single separator.
        /// </summary>
        public string SitecoreLocalCacheKey = "SitecoreModel";

        /// <summary>
        /// NotificationAPIVersion is get-only and is set once in the constructor. It must be
        /// assigned before UpdateMicroAPIEndpoints runs, because the notification URLs interpolate
        /// it; otherwise they would contain "/v/" with an empty version.
        /// </summary>
        public string NotificationAPIVersion { get; }

        /// <summary>
        /// NotificationPreferenceEndPoint and the URL properties below it have private setters and
        /// are written only by UpdateMicroAPIEndpoints, so ChangeTo is the only way to change them
        /// after construction.
        /// </summary>
        public string NotificationPreferenceEndPoint { get; private set; }

        public string NotificationDeviceEndPoint { get; private set; }

        public string NotificationPreferenceUpdateAllEndPoint { get; private set; }

        public string EnrollEBillEndpoint { get; private set; }

        public string NotificationFeedbackEndPoint { get; private set; }

        public string DALSALINWebSiteUrl { get; private set; }

        /// <summary>
        /// For Start Service Deep Linking.
        /// </summary>
        public string StartServiceWebSiteUrl { get; private set; }

        /// <summary>
        /// For Stop Service Deep Linking.
        /// </summary>
        public string StopServiceWebSiteUrl { get; private set; }

        /// <summary>
        /// For Move Service Deep Linking.
        /// </summary>
        public string MoveServiceWebSiteUrl { get; private set; }

        /// <summary>
        /// URL to redirect the user to how power gets restored page
        /// </summary>
        public string RestorePowerWebSiteUrl { get; private set; }

        /// <summary>
        /// TwitterUrl is assigned a fixed string inside UpdateMicroAPIEndpoints, so rerunning that
        /// method through ChangeTo leaves its value the same.
        /// </summary>
        public string TwitterUrl { get; private set; }

        /// <summary>
        /// GuestFlowStopServiceForgotAccountNumberWebsiteUrl and
        /// GuestFlowMoveServiceForgotAccountNumberWebsiteUrl are built from the bare BaseUrl with
        /// no scheme added, unlike DALSALINWebSiteUrl.
        /// </summary>
        public string GuestFlowStopServiceForgotAccountNumberWebsiteUrl { get; private set; }

        public string GuestFlowMoveServiceForgotAccountNumberWebsiteUrl { get; private set; }
            
        public string SitecoreBaseEndpoint { get; private set; }

        /// <summary>
        /// OPowerAuthenticationUrl is assigned the same text as DalsalinAuthOpowerUri, but it has a
        /// private setter, so it keeps that value even if a caller later reassigns
        /// DalsalinAuthOpowerUri.
        /// </summary>
        public string OPowerAuthenticationUrl { get; private set; }
        
        /// <summary>
        /// The private constructor is reached only through the static Instance initializer, so
        /// there is one GlobalSetting per process. The version assignments must come before the two
        /// Update calls, because those calls read the versions while building URLs. For example, if
        /// Auth_LegacyAPIVersion were still 0 at that point, SecurityQuestionsEndPoint_LegacyAPI
        /// would end in "/SecurityQuestions/0".
        /// </summary>
        private GlobalSetting()
        {
            AuthToken = "INSERT AUTHENTICATION TOKEN";
            Auth_LegacyAPIVersion = 1;  //Note: This should always be targeting prod by default and that value being the basis for point releasing
            // AccountInformationAPIVersion is 3, which makes ProfileEndPoint end in
            // "/Customer/3/Profile" and EmailEndPoint end in "/Customer/3/Email".
            AccountInformationAPIVersion = 3;
            OutageAPIVersion = 3;   //Note: This should always be targeting prod by default and that value being the basis for point releasing
            OutageStatusesAPIVersion = 1;   //Note: This should always be targeting prod by default and that value being the basis for point releasing
            Session_LegacyAPIVersion = 3;   //Note: This should always be targeting prod by default and that value being the basis for point releasing
            // The microservice versions are strings and are inserted directly after a "v", so
            // "1.0" becomes a "/v1.0/" path segment.
            Auth_MicroAPIVersion = "1.0";
            Session_MicroAPIVersion = "1.0";
            Account_MicroAPIVersion = "1.0";
            Customer_MicroAPIVersion = "1.0";
            Installment_MicroAPIVersion = "1.0";
            PaymentArrangementAPIVersion = "1.0";
            Outage_MicroAPIVersion = "1.0";
            InstallationAPIVersion = "1.0";
            NotificationAPIVersion = "1.0";
            // Legacy endpoints are built first and microservice endpoints second. This order
            // decides AppSupportEndPoint: the legacy method sets a fixed URL, and the micro method
            // then overwrites it with the environment's value.
            UpdateLegacyAPIEndpoints(EnvironmentService.Instance.Settings);
            UpdateMicroAPIEndpoints(EnvironmentService.Instance.Settings);
        }

        /// <summary>
        /// ChangeTo rebuilds every environment-derived URL from the given settings, in the same
        /// legacy-then-micro order the constructor uses. Version numbers, AuthToken,
        /// DeviceTokenForPush and the Sitecore query fields stay untouched. Properties with public
        /// setters, such as JwtAuthRedirectUri and DalsalinAuthOpowerUri, are overwritten even if a
        /// caller changed them. A null environment throws NullReferenceException on the first
        /// property read, before any field has been updated.
        /// </summary>
        public void ChangeTo(IEnvironmentSettings environment)
        {
            UpdateLegacyAPIEndpoints(environment);
            UpdateMicroAPIEndpoints(environment);
        }

        public string ClientId => "xamarin";

        public string ClientSecret => "secret";

        /// <summary>
        /// AuthToken gets its initial value in the constructor and can be set by any caller
        /// afterwards; ChangeTo does not reset it.
        /// </summary>
        public string AuthToken { get; set; }

        /// <summary>
        /// RegisterWebsite, CatalogEndpoint, OrdersEndpoint, BasketEndpoint, IdentityEndpoint and
        /// the other port-suffixed URLs are formed by appending ":port/path" text to
        /// LegacyAPIsBaseUrl in UpdateLegacyAPIEndpoints.
        /// </summary>
        public string RegisterWebsite { get; private set; }

        public string CatalogEndpoint { get; private set; }

        public string OrdersEndpoint { get; private set; }

        public string BasketEndpoint { get; private set; }

        public string IdentityEndpoint { get; private set; }

        public string MicroserviceHealthCheckEndPoint { get; private set; }

        public string LocationEndpoint { get; private set; }

        public string MarketingEndpoint { get; private set; }

        /// <summary>
        /// DeviceTokenForPush has no initializer, so it stays null until a caller sets it; neither
        /// the constructor nor ChangeTo assigns it.
        /// </summary>
        public string DeviceTokenForPush { get; set; }

        public string TokenEndpoint { get; private set; }

        public string LogoutEndpoint { get; private set; }

        public string IdentityCallback { get; private set; }

        public string LogoutCallback { get; private set; }

        public string StatesEndpoint { get; private set; }

        public string CountryEndpoint { get; private set; }

        /// <summary>
        /// APIKeyHeaderValue is copied straight from the environment and is meant to be sent under
        /// the APIKeyHeaderKey header name.
        /// </summary>
        public string APIKeyHeaderValue { get; private set; }

        /// <summary>
        /// The legacy versions are ints and appear as plain numbers in the path.
        /// Auth_LegacyAPIVersion = 1 gives paths such as "/Username/Forgot/1", and
        /// Session_LegacyAPIVersion = 3 gives "/Session/3".
        /// </summary>
        public int Auth_LegacyAPIVersion { get; private set; }

        public int Session_LegacyAPIVersion { get; private set; }

        public string SignInEndPoint_LegacyAPI { get; private set; }

        public string SessionEndPoint_LegacyAPI { get; private set; }

        public string oPowerSAMLEndPoint { get; private set; }

        public string SecurityQuestionsEndPoint_LegacyAPI { get; private set; }

        public string ForgotUsernameEndPoint_LegacyAPI { get; private set; }

        public string UpdatePasswordEndPoint_LegacyAPI { get; private set; }

        public int AccountInformationAPIVersion { get; private set; }

        public string CreateProfileEndPoint { get; private set; }

        public string AppSupportEndPoint { get; private set; }

        public string ProfileEndPoint { get; private set; }

        public string AccountsEndPoint { get; private set; }

        public string AccountDetailsEndPoint { get; private set; }

        public string BillInsertEndPoint_LegacyAPI { get; private set; }

        public string CustomerNameEndpoint { get; private set; }

        public string UpdateMailingAddressEndpoint { get; private set; }

        public string ForgotPasswordEndPoint { get; private set; }

        public string EmailEndPoint { get; private set; }

        public string PhoneNumberEndpoint { get; private set; }

        public string AccountUsagePointsEndPoint { get; private set; }

        public string AuthenticatedOutageAccountNumberEndpoint { get; private set; }

        public string ValidateMailingAddressEndPoint { get; private set; }

        public string ServiceAddressSearchAutocompleteEndpoint { get; private set; }

        public string ServiceAddressQASearchAutocompleteEndpoint { get; private set; }

        /// <summary>
        /// DalsalinAuthOpowerUri, JwtAuthRedirectUri and the two Sitecore relative paths have
        /// public setters, yet UpdateMicroAPIEndpoints reassigns all four, so a caller's value
        /// lasts only until the next ChangeTo.
        /// </summary>
        public string DalsalinAuthOpowerUri { get; set; }

        public string JwtAuthRedirectUri { get; set; }

        public string SitecoreResumeApplicationRelativePath { get; set; }

        public string SitecoreStartApplicationBusinessCustomerRelativePath { get; set; }

        /// <summary>
        /// Instance is created by a static initializer the first time the type is used. Its
        /// constructor reads EnvironmentService.Instance.Settings at that moment. If that read
        /// throws, the exception surfaces as a TypeInitializationException, and the GlobalSetting
        /// type stays unusable for the rest of the process.
        /// </summary>
        public static GlobalSetting Instance { get; } = new GlobalSetting();

        /*
        *** API Endpoints for all Micro Services 
        */
        public string Auth_MicroAPIVersion { get; private set; }

        /// <summary>
        /// Session_MicroAPIVersion is used only by SessionEndPoint_MicroAPI; every other
        /// authentication URL uses Auth_MicroAPIVersion.
        /// </summary>
        public string Session_MicroAPIVersion { get; private set; }

        public string SignInEndPoint_MicroAPI { get; private set; }

        public string RefreshTokenEndPoint_MicroAPI { get; private set; }

        public string VerifyEmailEndPoint_MicroAPI { get; private set; }

        /// <summary>
        /// Outage_MicroAPIVersion feeds the outage report, device-location and subscribe URLs.
        /// OutageEventsEndpoint_MicroAPI does not use it and keeps a "{0}" placeholder for the
        /// version instead.
        /// </summary>
        public string Outage_MicroAPIVersion { get; private set; }

        public string SessionEndPoint_MicroAPI { get; private set; }

        public string SecurityQuestionsEndPoint_MicroAPI { get; private set; }

        public string ForgotUsernameEndPoint_MicroAPI { get; private set; }

        public string ForgotPasswordEndPoint_MicroAPI { get; private set; }

        public string UpdateUsernameEndPoint_MicroAPI { get; private set; }

        public string UpdatePasswordEndPoint_MicroAPI { get; private set; }

        public string UserSelectedSecurityQuestionEndPoint_MicroAPI { get; private set; }

        public string UpdateSelectedSecurityQuestionEndPoint_MicroAPI { get; private set; }

        public string Account_MicroAPIVersion { get; private set; }

        /// <summary>
        /// DeviceLocationsEndpoint_MicroAPI is a template with two placeholders, the version as {0}
        /// and the account as {1}. Both stay unfilled here.
        /// </summary>
        public string DeviceLocationsEndpoint_MicroAPI { get; private set; }

        public string AccountsEndPoint_MicroAPI { get; private set; }

        public string AccountContractsEndpoint { get; private set; }

        public string AccountDetailsEndPoint_MicroAPI { get; private set; }

        /// <summary>
        /// BillMatrixAnonymousUser_MicroAPI keeps four placeholders: {0} in the path, and {1} to
        /// {3} for the sessionId, zipCode and transactionId query values. It needs four arguments
        /// when formatted, while the authenticated variant needs one.
        /// </summary>
        public string BillMatrixAnonymousUser_MicroAPI { get; private set; }

        public string BillMatrixAuthenticatedUser_MicroAPI { get; private set; }

        public string DocumentPDFEndpoint_MicroAPI { get; private set; }

        public string DocumentInsertEndpoint_MicroAPI { get; private set; }

        public string StatementHistoryEndpoint_MicroAPI { get; private set; }

        public string BalanceDueEndpoint_MicroAPI { get; private set; }

        public string EmailEndPoint_MicroAPI { get; private set; }

        public string Customer_MicroAPIVersion { get; private set; }

        public string CreateProfileEndPoint_MicroAPI { get; private set; }

        public string ProfileLookUpEndPoint_MicroAPI { get; private set; }

        public string PaymentHistoryEndpoint_MicroAPI { get; private set; }

        public string GetProfileEndPoint_MicroAPI { get; private set; }

        public string PhoneNumberEndpoint_MicroAPI { get; private set; }

        public string InteractionEndpoint_MicroAPI { get; private set; }

        public string CancelMoveInEndpoint_MicroAPI { get; private set; }

        public string ChangeMoveInEndpoint_MicroAPI { get; private set; }

        /// <summary>
        /// InvalidMoveinDatesEndpoint keeps {0} and {1} as the DateFrom and DateTo query values.
        /// </summary>
        public string InvalidMoveinDatesEndpoint { get; private set; }

        public string CustomerManagePremises_MicroAPI { get; private set; }

        public string CustomerStopServiceMoveOutEndpoint { get; private set; }
        public string GetPersonalIdentifierTypesEndpoint { get; private set; }
        public string ValidatePersonalIdentifierTypeResponseEndpoint { get; private set; }
        public string CreatePersonalIdentifierEndpoint { get; private set; }
        public string AddContactCustomerEndpoint { get; private set; }
        public string CleanMoveInEndpoint { get; private set; }

        public string OutageEventsEndpoint_MicroAPI { get; private set; }

        public string Installment_MicroAPIVersion { get; private set; }

        public string StatementDetailsEndpoint_MicroAPI { get; private set; }

        public string ChangeBillDueDateEndpoint_MicroAPI { get; private set; }

        public string ChangeBillDueDateEligiblityEndpoint_MicroAPI { get; private set; }

        public string VerifyAddressEndpoint_MicroAPI { get; private set; }

        public string ValidateAddressEndpoint_MicroAPI { get; private set; }

        /// <summary>
        /// OutageEventsEndpoint is the legacy version, with OutageAPIVersion baked in.
        /// OutageEventsEndpoint_MicroAPI, declared earlier, is the microservice template.
        /// </summary>
        public string OutageEventsEndpoint { get; private set; }

        public int OutageAPIVersion { get; private set; }

        public int OutageStatusesAPIVersion { get; private set; }

        public string OutageVerifyAddressEndpoint { get; private set; }

        public string OutageStatusForUsagePointEndpoint_MicroAPI { get; private set; }

        public string OutageStatusForUsagePointEndpoint { get; private set; }

        public string AuthenticatedOutageAccountNumberEndpoint_MicroAPI { get; private set; }

        public string OutageStatusesEndpoint { get; private set; }

        public string OutageNotificationSubscribeEndpoint { get; private set; }

        public string OutageNotificationSubscribeWithEventIDEndpoint { get; private set; }

        public string ReportUnAuthenticatedEndPoint { get; private set; }

        public string ReportUnAuthenticatedEndPoint_MicroAPI { get; private set; }

        /// <summary>
        /// The payment-arrangement URLs put a literal "/" between the version and the path, so
        /// "1.0" gives "/v1.0/account/{0}/installment/...".
        /// </summary>
        public string PaymentArrangementAPIVersion { get; private set; }

        public string PaymentArragement_CancelEndpoint { get; private set; }

        public string PaymentArrangement_EligibilityEndpoint { get; private set; }

        public string PaymentArragment_ArrangementsEndpoint { get; private set; }

        public string CreatePaymentArrangement_MicroAPI { get; private set; }

        /// <summary>
        /// InstallationAPIVersion is used by the premise installation URLs and also by
        /// EnrollEBillEndpoint.
        /// </summary>
        public string InstallationAPIVersion { get; private set; }

        public string GetPremiseInstallationsEndpoint { get; private set; }

        public string GetPremiseInstallationHistoryEndpoint { get; private set; }

        public string GetDraftApplicationsListEndpoint { get; private set; }

        public string GetDraftApplicationDetailsEndpoint { get; private set; }

        public string SaveDraftApplicationEndpoint { get; private set; }

        public string DeleteDraftApplicationEndpoint { get; private set; }

        public string PaymentArrangementAccountHistoryEndpoint_MicroAPI { get; private set; }

        #region Private Methods
        /// <summary>
        /// UpdateLegacyAPIEndpoints builds the legacy URLs by plain string concatenation onto
        /// LegacyAPIsBaseUrl, with the int versions already set by the constructor. It reads
        /// BaseUrl only for the bill insert template.
        /// </summary>
        private void UpdateLegacyAPIEndpoints(IEnvironmentSettings environment)
        {
            // The base is used exactly as given, with no trimming, so a base that ends in "/"
            // produces a double slash before every path.
            var selfServiceApi = environment.LegacyAPIsBaseUrl;

            RegisterWebsite = selfServiceApi + ":5105/Account/Register";
            CatalogEndpoint = selfServiceApi + ":5101";
            OrdersEndpoint = selfServiceApi + ":5102";
            BasketEndpoint = selfServiceApi + ":5103";

            IdentityEndpoint = selfServiceApi + ":5105/connect/authorize";
            TokenEndpoint = selfServiceApi + ":5105/connect/token";
            LogoutEndpoint = selfServiceApi + ":5105/connect/endsession";

            IdentityCallback = selfServiceApi + ":5105/xamarincallback";
            LogoutCallback = selfServiceApi + ":5105/Account/Redirecting";

            LocationEndpoint = selfServiceApi + ":5109";
            MarketingEndpoint = selfServiceApi + ":5110";
            
            SecurityQuestionsEndPoint_LegacyAPI = $"{selfServiceApi + "/SecurityQuestions/"}{Auth_LegacyAPIVersion}";
            CreateProfileEndPoint = $"{selfServiceApi + "/Profile/"}{Auth_LegacyAPIVersion}";
            // This fixed value does not last, because UpdateMicroAPIEndpoints always runs
            // afterwards and replaces AppSupportEndPoint with environment.AppSupportEndPoint.
            AppSupportEndPoint = "https://s3-us-west-2.amazonaws.com/qa/v1.0/general-information";
            ProfileEndPoint = $"{selfServiceApi + "/Customer/"}{AccountInformationAPIVersion}{"/Profile"}";
            SignInEndPoint_LegacyAPI = selfServiceApi + "/Authenticate/";
            AccountsEndPoint = selfServiceApi + "/Accounts/";
            AccountDetailsEndPoint = selfServiceApi + "/Account/";
            // BillInsertEndPoint_LegacyAPI starts from BaseUrl, not from the legacy API base, and
            // keeps "{0}" in the file name for later formatting.
            BillInsertEndPoint_LegacyAPI = environment.BaseUrl + "/accountsandservices/YourAccount/monthlyPromotions/Documents/Customer_Bill_{0}.pdf";
            CustomerNameEndpoint = selfServiceApi + "/Customer/";
            ForgotUsernameEndPoint_LegacyAPI = $"{selfServiceApi + "/Username/Forgot/"}{Auth_LegacyAPIVersion}";
            // ForgotPasswordEndPoint, SignInEndPoint_LegacyAPI, AccountsEndPoint and
            // AccountDetailsEndPoint end with a slash and carry no version number.
            ForgotPasswordEndPoint = selfServiceApi + "/Password/Forgot/";
            UpdatePasswordEndPoint_LegacyAPI = $"{selfServiceApi + "/Password/Update/"}{Auth_LegacyAPIVersion}";
            EmailEndPoint = $"{selfServiceApi + "/Customer/"}{AccountInformationAPIVersion}{"/Email"}";
            PhoneNumberEndpoint = $"{selfServiceApi + "/Customer/"}{AccountInformationAPIVersion}{"/PhoneNumber"}";
            AccountUsagePointsEndPoint = $"{selfServiceApi + "/UsagePoints/"}{AccountInformationAPIVersion}";
            
            // With OutageAPIVersion = 3, OutageEventsEndpoint is the base plus
            // "/Outage/Map/Events/3/true".
            OutageEventsEndpoint = $"{selfServiceApi + "/Outage/Map/Events/"}{OutageAPIVersion}{"/true"}";
            OutageVerifyAddressEndpoint = $"{selfServiceApi + "/Outage/verifyAddress/"}{OutageAPIVersion}";
            OutageStatusForUsagePointEndpoint = $"{selfServiceApi + "/Outage/"}{OutageAPIVersion}";
            // OutageStatusesEndpoint uses OutageStatusesAPIVersion (1) rather than
            // OutageAPIVersion, giving "/Outage/Statuses/1".
            OutageStatusesEndpoint = $"{selfServiceApi + "/Outage/Statuses/"}{OutageStatusesAPIVersion}";
            // AuthenticatedOutageAccountNumberEndpoint produces the same string as
            // OutageStatusForUsagePointEndpoint, the base plus "/Outage/3".
            AuthenticatedOutageAccountNumberEndpoint = $"{selfServiceApi + "/Outage/"}{OutageAPIVersion}";

            SessionEndPoint_LegacyAPI = $"{selfServiceApi + "/Session/"}{Session_LegacyAPIVersion}";
            // ReportUnAuthenticatedEndPoint uses Auth_LegacyAPIVersion, so with the value 1 it
            // ends in "/Outage/reportAddress/1".
            ReportUnAuthenticatedEndPoint = $"{selfServiceApi + "/Outage/reportAddress/"}{Auth_LegacyAPIVersion}";
        }

        /// <summary>
        /// UpdateMicroAPIEndpoints builds the microservice URLs from MicroAPIsBaseUrl, plus website
        /// and deep-link URLs from BaseUrl. Writing "microAPI ?? string.Empty" gives the same
        /// result as plain "+" concatenation, because C# treats a null string as empty in both
        /// forms. A null base therefore yields relative paths such as
        /// "/v1.0/authentication/signin".
        /// </summary>
        private void UpdateMicroAPIEndpoints(IEnvironmentSettings environment)
        {
            var microAPI = environment.MicroAPIsBaseUrl;
            // The API key value and AppSupportEndPoint are copied from the environment, so they
            // always follow the most recent ChangeTo.
            APIKeyHeaderValue = environment.APIKeyHeaderValue;
            AppSupportEndPoint = environment.AppSupportEndPoint;

            // The health-check path has "v1.0" written in rather than taken from a version
            // property.
            MicroserviceHealthCheckEndPoint = microAPI + "/v1.0/inbound/ping";
            
            VerifyEmailEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/start-email-verification"}";
            SignInEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/signin"}";
            SessionEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Session_MicroAPIVersion}{"/authentication/session"}";
            RefreshTokenEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/token"}";
            SecurityQuestionsEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/security-question"}";
            UserSelectedSecurityQuestionEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/security-question/user"}";
            UpdateUsernameEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/update-username"}";
            ForgotUsernameEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/forgot-username"}";
            // ForgotPasswordEndPoint_MicroAPI ends in "/user/", with a trailing slash for a value
            // appended after it.
            ForgotPasswordEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/reset-password/user/"}";
            UpdatePasswordEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/authentication/update-password"}";

            DeviceLocationsEndpoint_MicroAPI = microAPI + "/v{0}/account/{1}/device-locations";
            EmailEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/email-address"}";
            CreateProfileEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/customer/profile"}";
            ProfileLookUpEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/customer/lookup"}";
            // GetProfileEndPoint_MicroAPI is built from the same pieces as
            // CreateProfileEndPoint_MicroAPI, so the two strings are equal.
            GetProfileEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/customer/profile"}";



            AccountsEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Account_MicroAPIVersion}{"/account"}";
            // AccountContractsEndpoint keeps "{0}" for the account in
            // "/account/{0}/contractitems".
            AccountContractsEndpoint = $"{microAPI ?? string.Empty}/v{Account_MicroAPIVersion}{"/account/{0}/contractitems"}";
            AccountDetailsEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Account_MicroAPIVersion}{"/account"}";
            // StatementHistoryEndpoint_MicroAPI and PaymentHistoryEndpoint_MicroAPI use
            // Auth_MicroAPIVersion. Since it is "1.0" like Account_MicroAPIVersion, both produce
            // the same string as AccountsEndPoint_MicroAPI.
            StatementHistoryEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/account"}";
            PaymentHistoryEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/account"}";
            PhoneNumberEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/customer/phone"}";
            InteractionEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/customer/interaction"}";
            DeviceLocationsEndpoint_MicroAPI = microAPI + "/v{0}/account/{1}/device-locations";

            // BillMatrixAuthenticatedUser_MicroAPI keeps one placeholder, {0}, in the account
            // position of the path.
            BillMatrixAuthenticatedUser_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/account/{0}/payment/billmatrix-postdata"}";
            BillMatrixAnonymousUser_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/account/{0}/payment/billmatrix-postdata/anonymous?sessionId={1}&zipCode={2}&transactionId={3}"}";
            // DocumentPDFEndpoint_MicroAPI leaves the version as {0}, with {1} and {2} following
            // in the path. DocumentInsertEndpoint_MicroAPI uses {0} for the version and {1} for
            // the statementdate query value.
            DocumentPDFEndpoint_MicroAPI = microAPI + "/v{0}/document/{1}/documentdate/{2}/pdf";
            DocumentInsertEndpoint_MicroAPI = microAPI + "/v{0}/document/link?statementdate={1}";

            // With version "1.0", PaymentArragement_CancelEndpoint is the base plus
            // "/v1.0/account/{0}/installment/payment-arrangement/{1}/cancel".
            PaymentArragement_CancelEndpoint = $"{microAPI ?? string.Empty}/v{PaymentArrangementAPIVersion}/{"account/{0}/installment/payment-arrangement/{1}/cancel"}";
            PaymentArrangement_EligibilityEndpoint = $"{microAPI ?? string.Empty}/v{PaymentArrangementAPIVersion}/{"account/{0}/installment/eligibility"}";
            PaymentArragment_ArrangementsEndpoint = $"{microAPI ?? string.Empty}/v{PaymentArrangementAPIVersion}/{"account/{0}/installment/payment-arrangement"}";
            DocumentInsertEndpoint_MicroAPI = microAPI + "/v{0}/document/link?statementdate={1}";

            // AuthenticatedOutageAccountNumberEndpoint_MicroAPI uses Outage_MicroAPIVersion, while
            // ReportUnAuthenticatedEndPoint_MicroAPI uses Auth_MicroAPIVersion for the anonymous
            // report path.
            AuthenticatedOutageAccountNumberEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Outage_MicroAPIVersion}{"/outage/report"}";
            VerifyAddressEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/address/electriclist"}";
            ReportUnAuthenticatedEndPoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/outage/report/anonymous"}";

            ValidateAddressEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/address/service/list"}";
            ValidateMailingAddressEndPoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/address/mailing/validate"}";
            // ServiceAddressSearchAutocompleteEndpoint ends in "?q=", so the search text goes
            // directly after it.
            ServiceAddressSearchAutocompleteEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/address/service/search/?q="}";
            // This address does not depend on the environment, so ChangeTo leaves it the same.
            ServiceAddressQASearchAutocompleteEndpoint = "https://address-search-qa.example/test-ft/v1.0/address/service/search/?q=";

            // OutageEventsEndpoint_MicroAPI takes its version through {0}, unlike the other outage
            // URLs, which interpolate Outage_MicroAPIVersion.
            OutageEventsEndpoint_MicroAPI = microAPI + "/v{0}/outage/event?showDetail=true";
            OutageStatusForUsagePointEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Outage_MicroAPIVersion}{"/outage/device-location/"}";
            // Plain concatenation here produces the same form as the interpolated lines, for
            // example the base plus "/v1.0/outage/preference/subscribe".
            OutageNotificationSubscribeEndpoint = microAPI + "/v" + Outage_MicroAPIVersion + "/outage/preference/subscribe";
            OutageNotificationSubscribeWithEventIDEndpoint = microAPI + "/v" + Outage_MicroAPIVersion + "/outage/preference/subscribe/order";

            // CreatePaymentArrangement_MicroAPI shares its path with
            // PaymentArragment_ArrangementsEndpoint but takes its version from
            // Auth_MicroAPIVersion rather than PaymentArrangementAPIVersion.
            CreatePaymentArrangement_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}/{"account/{0}/installment/payment-arrangement"}";



            StatementDetailsEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Account_MicroAPIVersion}{"/account/"}";
            // CustomerManagePremises_MicroAPI ends in "?bpId=", so the identifier value goes
            // directly after it.
            CustomerManagePremises_MicroAPI = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/premises/?bpId="}";
            CancelMoveInEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/cancelmovein"}";
            ChangeMoveInEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/change-movein-date/"}";
            // InvalidMoveinDatesEndpoint keeps {0} and {1} in the query string for the date range.
            InvalidMoveinDatesEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/invalid-movein-dates"}{"?DateFrom={0}&DateTo={1}"}";
            // The installation URLs keep "{0}" in the premise position of the path and use
            // InstallationAPIVersion.
            GetPremiseInstallationsEndpoint = $"{microAPI ?? string.Empty}/v{InstallationAPIVersion}{"/installation/premise/{0}/installations"}";
            GetPremiseInstallationHistoryEndpoint = $"{microAPI ?? string.Empty}/v{InstallationAPIVersion}{"/installation/premiseId/{0}/installations-history"}";
            GetDraftApplicationsListEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/forms/startservice/list"}";
            GetDraftApplicationDetailsEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/forms/startservice/detail/mobile"}";
            SaveDraftApplicationEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/forms/startservice/draft-application/mobile"}";
            DeleteDraftApplicationEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/forms/startservice/application"}";
            StatesEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/address/state/list"}";
            CountryEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/address/country/list"}";


            // GetPersonalIdentifierTypesEndpoint keeps "{0}" as the tenantBpId query value.
            GetPersonalIdentifierTypesEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/bp-id-types"}{"?tenantBpId={0}"}";
            ValidatePersonalIdentifierTypeResponseEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/bp-id-type/validate"}";
            CreatePersonalIdentifierEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/bp-id-type"}";
            CustomerStopServiceMoveOutEndpoint = microAPI + "/v" + Customer_MicroAPIVersion + "/customer/moveout-stop-service";
            UpdateMailingAddressEndpoint = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/account/"}";
            AddContactCustomerEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/authorized-contact"}";
            CleanMoveInEndpoint = $"{microAPI ?? string.Empty}/v{Customer_MicroAPIVersion}{"/customer/movein"}";
            // The two notification URLs here use NotificationAPIVersion, while
            // NotificationFeedbackEndPoint and NotificationPreferenceUpdateAllEndPoint below use
            // Account_MicroAPIVersion.
            NotificationPreferenceEndPoint = $"{microAPI ?? string.Empty}/v{NotificationAPIVersion}{"/notification/account/"}";
            NotificationDeviceEndPoint = $"{microAPI ?? string.Empty}/v{NotificationAPIVersion}{"/notification/device/status"}";
            NotificationFeedbackEndPoint = $"{microAPI ?? string.Empty}/v{Account_MicroAPIVersion}{"/notification/"}";
             // EnrollEBillEndpoint takes its version from InstallationAPIVersion and ends in
             // "/account/".
             EnrollEBillEndpoint = $"{microAPI ?? string.Empty}/v{InstallationAPIVersion}{"/account/"}";
            NotificationPreferenceUpdateAllEndPoint = $"{microAPI ?? string.Empty}/v{Account_MicroAPIVersion}/{"notification/preferences"}";
            // The bill-due-date and balance-due URLs keep "{0}" in the account position, for
            // example "/v1.0/account/{0}/balancedue".
            ChangeBillDueDateEligiblityEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}/{"account/{0}/change-bill-due-date-eligibility"}";
            ChangeBillDueDateEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}/{"account/{0}/change-bill-due-date"}";
            BalanceDueEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}/{"account/{0}/balancedue"}";
            oPowerSAMLEndPoint = microAPI + "/v" + Auth_MicroAPIVersion + "/authentication/saml-token";
            PaymentArrangementAccountHistoryEndpoint_MicroAPI = $"{microAPI ?? string.Empty}/v{Auth_MicroAPIVersion}{"/account/"}";
            DALSALINWebSiteUrl = "https://" + environment.BaseUrl;
            // Holds the same URL as DalsalinAuthOpowerUri below.
            OPowerAuthenticationUrl = this.DALSALINWebSiteUrl + "/api/DalsalinAuthentication/MobileOpowerRedirect";
            this.StartServiceWebSiteUrl = environment.BaseUrl + "/service-type";
            this.StopServiceWebSiteUrl = environment.BaseUrl + "/service-info";
            this.MoveServiceWebSiteUrl = environment.BaseUrl + "/service-info";
            this.RestorePowerWebSiteUrl = environment.BaseUrl + "/outage/how-power-gets-restored";
            this.TwitterUrl = "https://twitter.com/UtilityTalk";
            this.GuestFlowStopServiceForgotAccountNumberWebsiteUrl = environment.BaseUrl + "/service-id";
            this.GuestFlowMoveServiceForgotAccountNumberWebsiteUrl = environment.BaseUrl + "/service-info";
            // JwtAuthRedirectUri and DalsalinAuthOpowerUri are recomputed on every ChangeTo, which
            // replaces any value a caller assigned through their public setters.
            JwtAuthRedirectUri = DALSALINWebSiteUrl + "/api/DalsalinAuthentication/jwtAuthRedirect";
            DalsalinAuthOpowerUri = DALSALINWebSiteUrl + "/api/DalsalinAuthentication/MobileOpowerRedirect";

            // SitecoreResumeApplicationRelativePath is a relative path with no host. It keeps
            // "{0}" as the premiseId query value.
            SitecoreResumeApplicationRelativePath = "/api/CustomerService/GetDraftApplicationDetails?premiseId={0}&doRedirect=true";
            SitecoreStartApplicationBusinessCustomerRelativePath = "/start-stop-move/startservice";

            SitecoreBaseEndpoint = "https://" + environment.BaseUrl + "/sitecore/";
        }
        #endregion
    }
}
