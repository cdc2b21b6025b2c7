/*
 * Gathers the app's shared values in one class: timeouts and limits, list row heights, regex
 * patterns with the length bounds and messages that go with them, date formats, display texts,
 * service codes and lookup tables. Most members are const and are fixed at compile time. The
 * user-facing error and alert texts are instead static fields whose built-in English values act as
 * defaults until InitializeSitecoreContent copies replacements over them from a content model, so
 * code that reads them before that call sees the defaults. Two dictionaries translate numeric page
 * keys and string eligibility codes. Nested classes group interaction-record reason IDs with
 * matching note templates, contact topics and notification preference codes. One computed property
 * checks the main display size on every read.
 */
using System;
using System.Collections.Generic;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using Xamarin.Essentials;

namespace DALSALIN.Mobile.Utilities
{
    /// <summary>
    /// Constants Class.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The time out for services.
        /// </summary>
        public const long TimeOuForServices = 10000;
        /// <summary>
        /// Authentication Token Expire Days.
        /// </summary>
        public const double AuthTokenExpirationDays = 90;
        /// <summary>
        /// Session ids expired time in hours between 1 hour and certian seconds
        /// </summary>
        public const double SessionIDsExpiredTime = 2;
        /// <summary>
        /// Time needed between 1 hour and and this second to request for new session ID
        /// </summary>
        public const int TimeNeededForActivationOfSessionId = 1000; //around 16.6 minutes
        /// <summary>
        /// The second buffer is 1024 times the first: 8 * 1024 = 8,192 and 8 * 1024 * 1024 =
        /// 8,388,608, both folded into int constants at compile time.
        /// </summary>
        public const int BufferSize = 8 * 1024;
        public const int LargeBufferSize = 8 * 1024 * 1024;
        /// <summary>
        /// These three are plain int values with no unit conversion in this class, so code that
        /// needs milliseconds or a TimeSpan has to convert them itself; for example, 10 seconds is
        /// 10000 milliseconds.
        /// </summary>
        public const int SlowNetworkThresholdSeconds = 3;
        public const int HealthCheckTimeOutSeconds = 10;
        public const int MicroserviceHealthCheckRetriesCount = 3;
        #region ItemHeightsForListViews
        /// <summary>
        /// A zero-based position. The height constants that follow share this region but are
        /// separate values.
        /// </summary>
        public const int ExpectedLandingPagePositionInNavStack = 0;
        /// <summary>
        /// Several row heights share a number (40, 20 and 50 each appear twice), but each is its
        /// own constant, so changing one list's height leaves the others alone.
        /// </summary>
        public const int HeightOfListViewCell = 40;
        public const int AccountHistoryListViewCellHeight = 61;
        public const int BillSummaryChargesListViewCellHeight = 20;
        public const int PaymentArrangementViewListViewCellHeight = 20;
        public const int AddedContactsListViewHeight = 60;
        public const int ServicesListViewRowHeight = 70;
        public const int ListHeightPA = 40;
        public const int PaymentArrangementListRowHeight = 50;
        public const int ManageApplicationListViewCellHeight = 50;

        /// <summary>
        /// Computed on each read and not cached, so it reflects the display info reported at the
        /// moment of the call. It compares both dimensions strictly against the private thresholds
        /// declared further down: 829 by 1793 gives true, 828 by 1792 gives false because neither
        /// value exceeds its bound, and 1000 by 1700 gives false because the height alone falls
        /// short.
        /// </summary>
        public static bool IsiOSHighResDevice
        {
            get
            {
                // MainDisplayInfo reports Width and Height in pixels, which is the scale that
                // smallWightResolution and smallHeightResolution are measured in.
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                var width = mainDisplayInfo.Width;
                var height = mainDisplayInfo.Height;
                return width > smallWightResolution && height > smallHeightResolution;
            }
        }
        #endregion

        #region StatementTokenFolderNames
        public const string StatementsFolderName = "Statements";
        public const string StatmentTokenFolderViewBillSuffix = "ViewBill";
        public const string StatmentTokenFolderBillInsertSuffix = "BillInsert";
        #endregion
        #region SitecoreContent
        /// <summary>
        /// Overwrites 39 of the static text fields with values from
        /// content.MobileErrorMessagesItem, one plain assignment per field and no validation. A
        /// null content throws NullReferenceException on the first line, and a null
        /// MobileErrorMessagesItem throws on the first assignment. A null property is copied as
        /// null and replaces the built-in default. A few static texts are not in this list and keep
        /// their declared values. Calling the method again overwrites the fields with the newer
        /// content.
        /// </summary>
        public static void InitializeSitecoreContent(SiteCoreRepositoryModel content)
        {
            // The assignments run in order, so if reading one property threw partway through, the
            // fields above it would already hold new values and those below would keep their old
            // ones.
            var messages = content.MobileErrorMessagesItem;
            AlertTitle = messages.AlertTitle;
            UserAlert = messages.UserAlert;
            DefaultTextForAlertButton = messages.DefaultTextForAlertButton;
            MoreThanFiveContractAccountsMessage = messages.MoreThanFiveContractAccountsMessage;
            VisitDALSALINWebSiteButtonText = messages.VisitDALSALINWebSiteButtonText;
            CancelButtonText = messages.CancelButtonText;
            NameAsPerBillRequiredMessage = messages.NameAsPerBillRequiredMessage;
            AccountNumberRequiredMessage = messages.AccountNumberRequiredMessage;
            UserNameRequiredMessage = messages.UserNameRequiredMessage;
            PasswordRequiredMessage = messages.PasswordRequiredMessage;
            ConfirmPasswordRequiredMessage = messages.ConfirmPasswordRequiredMessage;
            EmailRequiredMessage = messages.EmailRequiredMessage;
            ConfirmEmailRequiredMessage = messages.ConfirmEmailRequiredMessage;
            PhoneNumberRequiredMessage = messages.PhoneNumberRequiredMessage;
            PhoneTypeRequiredMessage = messages.PhoneTypeRequiredMessage;
            AddressRequiredMessage = messages.AddressRequiredMessage;
            CityRequiredMessage = messages.CityRequiredMessage;
            ZipCodeRequiredMessage = messages.ZipCodeRequiredMessage;
            ZipCodeInvalidMessage = messages.ZipCodeInvalidMessage;
            ZipCodeLengthErrorMessage = messages.ZipCodeLengthErrorMessage;
            PhoneNumberExtensionRequiredMessage = messages.PhoneNumberExtensionRequiredMessage;
            UserNameMinimumLengthValidationErrorMessage = messages.UserNameMinimumLengthValidationErrorMessage;
            PasswordRangeValidationErrorMessage = messages.PasswordRangeValidationErrorMessage;
            ConfirmPasswordValidationErrorMessage = messages.ConfirmPasswordValidationErrorMessage;
            ConfirmEmailValidationErrorMessage = messages.ConfirmEmailValidationErrorMessage;
            NameAsPerBillValidationErrorMessage = messages.NameAsPerBillValidationErrorMessage;
            AccountNumberValidationErrorMessage = messages.AccountNumberValidationErrorMessage;
            UserNameValidationErrorMessage = messages.UserNameValidationErrorMessage;
            PasswordValidationErrorMessage = messages.PasswordValidationErrorMessage;
            EmailValidationErrorMessage = messages.EmailValidationErrorMessage;
            PhoneNumberValidationErrorMessage = messages.PhoneNumberValidationErrorMessage;
            PhoneNumberRangeValidationErrorMessage = messages.PhoneNumberRangeValidationErrorMessage;
            SecurityQuestionValidationMessage = messages.SecurityQuestionValidationMessage;
            SecurityQuestionAnswerRequiredValidationMessage = messages.SecurityQuestionAnswerRequiredValidationMessage;
            AccountAlreadyExistsContent = messages.AccountAlreadyExistsContent;
            UserNameAlreadyExistsContent = messages.UserNameAlreadyExistsContent;
            UserNameRangeValidationErrorMessage = messages.UserNameRangeValidationErrorMessage;
            SelectedAnsweValidationErrorMessage = messages.SelectedAnsweValidationErrorMessage;
            ConfirmSecurityQuestionOneValidationErrorMessage = messages.ConfirmSecurityQuestionOneValidationErrorMessage;
        }

        #region Alerts
        /// <summary>
        /// These are static fields, not const, because InitializeSitecoreContent reassigns most of
        /// them at run time; a const cannot be assigned and its value is copied into each caller
        /// when compiled. AlertTitleRCD is the one field in this group that the method leaves at
        /// its default.
        /// </summary>
        public static string AlertTitleRCD = "Please Note";
        public static string AlertTitle = "We're sorry";
        public static string UserAlert = "Your Account Already Exists";
        public static string DefaultTextForAlertButton = "Ok";
        /// <summary>
        /// The limit of 5 appears only inside this sentence; no constant in this class holds it, so
        /// the text has to be edited, or replaced by content, if the limit changes.
        /// </summary>
        public static string MoreThanFiveContractAccountsMessage =
            "We’re sorry, our app is unable to accommodate customers with more than 5 service accounts. Please visit utility.example to access your accounts.";
        public static string VisitDALSALINWebSiteButtonText = "Go";
        public static string CancelButtonText = "Cancel";
        #endregion Alerts

        /// <summary>
        /// Unlike the alert fields above, these are const and are not updated from content, so they
        /// show exactly the text written here.
        /// </summary>
        public const string TermsAndConditionsValidationMessage = "You must accept the Terms and Conditions to proceed.";
        /// <summary>
        /// PhoneNumberTypeNotSelectedMessage is const, while the similar PhoneTypeRequiredMessage
        /// is static and replaceable by content; the two exist side by side with different wording.
        /// </summary>
        public const string PhoneNumberTypeNotSelectedMessage = "You must select a phone number type";
        public const string ScreenRefreshingFailureMesssage = "We had a problem fetching the data. Please try again.";
        public const string CancellingCurrentFlowMessage = "By navigating away from this page, any changes you have made may be lost. Would you like to continue?";
        public const string CancellingCurrentFlowPositveButton = "Let's go!";
        public const string CancellingCurrentFlowNegativeButton = "No thanks";
        public const string CancellingCurrentFlowTitle = "Return to Account Settings";
        /// <summary>
        /// Maps numeric page keys to page names. Several keys share a name: 1007 and 2108 both give
        /// SignInPage, 1014 and 2310 both give StartServiceMailingAddressPage, and 2303/2304 and
        /// 2308/2309 are pairs as well, so the map cannot be inverted without losing keys. The
        /// collection initializer calls Add, so a repeated key would throw ArgumentException during
        /// type initialization, which surfaces as TypeInitializationException on first use of
        /// Constants. The indexer throws KeyNotFoundException for an unknown key, while TryGetValue
        /// returns false. The dictionary is one shared mutable instance, so any change to it is
        /// seen by every caller.
        /// </summary>
        public static Dictionary<int, string> PageKeyIDs = new Dictionary<int, string> {
            { 1000, "StartMoveStopLandingPage" },
            { 1001, "ManageMyPremisesPage" },
            { 1003, "StartServiceLandingPage" },
            { 1007, "SignInPage" },
            { 1014, "StartServiceMailingAddressPage" },
            { 2101, "TenantOwnerPage" },
            { 2108, "SignInPage" },
            { 2114, "ResidentialOrBusinessWebOnlyPage" },
            { 2201, "StartServiceServiceAddressPage" },
            { 2202, "LeasedServicesInstallationPage" },
            { 2210, "StartDateChangePage" },
            { 2211, "ChangeStartDateConfirmationPage" },
            { 2212, "CancelStartServicePage" },
            { 2213, "CanelStartServiceConfirmationPage" },
            { 2302, "StartServiceLeasedServicesCustomerInformationPage" },
            { 2303, "StartServiceCreatePersonalIdentifierPage" },
            { 2304, "StartServiceCreatePersonalIdentifierPage" },
            { 2308, "StartServiceStartDateRenewablePage" },
            { 2309, "StartServiceStartDateRenewablePage" },
            { 2310, "StartServiceMailingAddressPage" },
            { 2311, "StartServiceMailingServiceNavigationPage" },
            { 2402, "StartServiceAccountAdditionsPage" },
            { 2403, "StartServiceSummaryPage" },
            { 2404, "StartServiceConfirmationPage" }
        };

        /// <summary>
        /// Keys are strings, so "106" finds an entry, and a numeric code must be converted to text
        /// first. Codes "121" and "901" map to the same resource text. Each value is read from
        /// AppResources once, when the static fields of Constants are initialized, so a later
        /// change of resource culture leaves these stored strings as they were. A code that is not
        /// listed throws KeyNotFoundException through the indexer.
        /// </summary>
        public static Dictionary<string, string> PaymentArrangementEligiblityCodes = new Dictionary<string, string> {
            { "106", AppResources.PaymentArrangementEligiblityStatusNotValid },
            { "108", AppResources.PaymentArrangementEligiblityActiveArrangement },
            { "110", AppResources.PaymentArrangementEligiblityClosedMoreThan3 },
            { "115", AppResources.PaymentArrangementEligiblityActiveDunning },
            { "116", AppResources.PaymentArrangementEligiblityAutopayActive },
            { "117", AppResources.PaymentArrangementEligiblityActiveFraud },
            { "118", AppResources.PaymentArrangementEligiblityBalanceLessThan1 },
            { "119", AppResources.PaymentArrangementEligiblityReturnedMessage },
            { "121", AppResources.PaymentArrangementEligiblityNoMatchingAccounts },
            { "122", AppResources.PaymentArrangementEligiblityCancelFailed },
            { "123", AppResources.PaymentArrangementEligiblityCreateFailed },
            { "900", AppResources.PaymentArrangementEligiblitySyncNotPerformed },
            { "901", AppResources.PaymentArrangementEligiblityNoMatchingAccounts },
            { "902", AppResources.PaymentArrangementEligiblitySyncError }
        };

        #region ApplicationContent
        public const string CreateOnlineAccountString = "Create an Online Account";
        public const string CreateAccountDescriptionStringOne = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor.";
        public const string CreateAccountDescriptionStringTwo = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor.";
        public const string CreateAccountDescriptionStringThree = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor.";
        public const string CreateAccountCrendentialDescriptionString = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean euismod bibendum laoreet. Proin gravida dolor sit amet lacus accumsan et viverra justo commodo.";
        public const string CreateAccountIdentityDescriptionString = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor.";
        public const string CreateAccountAnchorString = "Learn more";
        public const string CreateAccountConfirmationDescrpString = "You are almost set! Please check your email to finish setting up your account. Verification email may take a few minutes to send.";
        public const string CreateAccountIdentitySecurityQuestionError = "We had a problem loading the security questions. Please try again.";
        /// <summary>
        /// These display labels differ from the lowercase codes PHONE_CELL_TYPE, PHONE_HOME_TYPE
        /// and PHONE_WORK_TYPE further down. For example, the mobile label is "Mobile/Cell" while
        /// the code is "cell", so a label cannot be compared to a code directly.
        /// </summary>
        public const string PhoneNumberTypeHome = "Home";
        public const string PhoneNumberTypeMobile = "Mobile/Cell";
        public const string PhoneNumberTypeWork = "Work";
        public const string EnergyMoreHelpLink = "https://www.utility.example/savingsandenergycenter/Pages/default.aspx";
        public const string OutageMoreHelpLink = "https://www.utility.example/accountsandservices/ServiceAlert/Pages/Get-outage-notifications.aspx";
        public const string PaymentMoreHelpLink = "https://www.utility.example/accountsandservices/YourAccount/Pages/Payment-Options.aspx";
        public const string WeAreHereToHelpDalsalinLink = "https://www.utility.example/myaccount";
        public const string LeasedServiceDalsalinLink = "https://www.utility.example/leasedservices";
        public const string AccountHistoryBillPaymentLabelString = "Billing & Payments";
        public const string AccountHistoryBillPaymentDescriptionString = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean euismod bibendum laoreet. Proin gravida dolor sit amet lacus accumsan et viverra";
        /// <summary>
        /// A key-style value, not display text. Default string equality in C# is ordinal and
        /// case-sensitive, so any match on it needs the exact spelling.
        /// </summary>
        public const string AccountsSelectionChangeText = "AccountsSelectionChange";
        public const string AccountHistoryBillListViewClassID = "AccountHistoryBillListView";
        public const string Sort_Ascending_Icon = "Sort_Ascending.png";
        public const string Sort_Descending_Icon = "Sort_Descending.png";
        public const string FilterIcon = "Filter.png";
        public const string BillingIcon = "Bill.png";
        public const string PaymentIcon = "Payment.png";
        public const string EnrolledIcon = "InstallationActivated.png";
        public const string UnenrolledIcon = "Unenrolled.png";
        public const string AccountHistoryBillingFilterText = "Bills";
        public const string AccountHistoryPaymentFilterText = "Payments";
        public const string AccountHistoryBudgetBillFilterText = "Budget Payment Plan";
        public const string AccountHistoryPaymentArrangementFilterText = "Payment Arrangements";
        public const string AccountHistoryAllActivityFilterText = "All Activity";
        /// <summary>
        /// In .NET custom formats, T is not a specifier and is copied as is, HH is a 24-hour hour
        /// with a leading zero, and zzz writes the UTC offset as signed hours and minutes, such as
        /// -08:00 or +05:30. With a DateTime, zzz writes the local system's offset whatever the
        /// value's Kind is; with a DateTimeOffset, it writes that value's own offset.
        /// </summary>
        public const string DateTimeFormatInteractionRecord = "yyyy-MM-ddTHH:mm:sszzz";

        //Event Logging constants
        public const string Enrolled = "Enrolled: Budget Billing";
        public const string UnEnrolled = "Unenrolled: Budget Billing";
        public const string ActivePA = "Payment Arrangement Enrollment";
        public const string InactivePA = "Payment Arrangement Unenrollment";
        #endregion ApplicationContent
        #region ValidatorsName
        //Minimum and Maximum Length
        public const int AccountNumberLength = 12;
        public const int MonthsBack = 24;
        /// <summary>
        /// PhoneNumberLength is an exact length of 10. It pairs with PhoneNumberRegexPattern, which
        /// checks only that every character is a digit, and with the text "Enter 10 digits" in
        /// PhoneNumberRangeValidationErrorMessage; changing 10 here changes neither.
        /// </summary>
        public const int PhoneNumberLength = 10;
        /// <summary>
        /// The extension may be empty, since PhoneExtenionMinLength is 0 and
        /// PhoneNumberExtensionRegexPattern uses *, which matches an empty value. The upper bound
        /// of 10 is also written out in PhoneNumberExtensionRangeValidationErrorMessage, which is
        /// not tied to this constant.
        /// </summary>
        public const int PhoneExtensionMaxLength = 10;
        public const int PhoneExtenionMinLength = 0;
        /// <summary>
        /// The bounds 6 and 50 are also written as {6,50} inside UserNameRegexPattern and spelled
        /// out in several help and error texts. These are independent copies, so changing a bound
        /// here alters none of them.
        /// </summary>
        public const int UserNameMinimumLength = 6;
        public const int UserNameMaxLength = 50;
        /// <summary>
        /// PasswordMinimumLength and PasswordMaxLength are separate from PasswordRegexPattern.
        /// Changing 8 or 64 here leaves the pattern's own length limits unchanged, and the reverse
        /// is also true; the help texts and PasswordRangeValidationErrorMessage repeat the same
        /// numbers as fixed text.
        /// </summary>
        public const int PasswordMinimumLength = 8;
        public const int PasswordMaxLength = 64;
        /// <summary>
        /// Answers may be 5 to 50 characters long, the range that
        /// SelectedAnsweValidationErrorMessage states in words. That message is a separate copy and
        /// can also be replaced by content at run time.
        /// </summary>
        public const int AnswerMinimumLength = 5;
        public const int AnswerMaxLength = 50;
        /// <summary>
        /// Two separate ZIP ranges are kept: 1 to 5, and 5 to 10 for the ServiceAdd constants. Each
        /// check has to use the pair that belongs to its field; ServiceAddZipCodeLengthErrorMessage
        /// repeats 5 and 10 as text.
        /// </summary>
        public const int ZipCodeMinimumLength = 1;
        public const int ZipCodeMaxLength = 5;
        public const int ServiceAddZipCodeMinimumLength = 5;
        public const int ServiceAddZipCodeMaxLength = 10;

        //List View Constants
        public const int SequenceOne = 1;
        public const int SequenceTwo = 2;
        public const int SequenceThree = 3;
        public const int SequenceFour = 4;

        //HelpMessages
        public const string UsernameLengthHelpString = "Username cannot be longer than 50 Characters";
        /// <summary>
        /// The characters listed are the same set as the punctuation inside UserNameRegexPattern
        /// (#%$^&amp;@!_.-), so the help text and the pattern need to change together.
        /// </summary>
        public const string UsernameSpecialCharacterHelpString = "Special characters allowed are #%$^&@!_.- ";
        public const string AtleastSixCharactersHelpString = "At least 6 characters are required";
        public const string AtleastEightCharactersHelpString = "Password must be at least 8 characters long.";
        public const string AtMost64CharactersHelpString = "Password must be at most 64 characters long.";
        public const string AtleastOneLetterHelpString = "At least one letter is required";
        public const string AtleastOneNumberHelpString = "At least one number is required";
        public const string BeginAndEndSpaceHelpString = "Cannot begin or end with whitespace";
        /// <summary>
        /// Describes the same set as OnlyAlphabetAndNumberRegexPattern: letters, digits, underscore
        /// and hyphen.
        /// </summary>
        public const string OnlyAlphabetAndNumberHelpString = "Only Alphabet,Number and SpecialCharacter(_-) is allowed";

        //Required fields
        public const int RequiredFieldMinimumLength = 1;
        /// <summary>
        /// These required-field texts are const and are not replaced by content, unlike the static
        /// error messages that follow. RequiredFieldMinimumLength of 1 means a single character is
        /// enough to count as filled.
        /// </summary>
        public const string FirstNameRequiredMessage = "First Name is required";
        public const string LastNameRequiredMessage = "Last Name is required";
        public const string RelationshipRequiredMessage = "Relationship is required";
        public const string PhoneNumberExtensionValidationErrorMessage = "Extension must be a number";
        public const string PIResponseRequiredMessage = "A response is required for verification.";
        public const string MessageRequiredWhileContactUsForSubmit = "Please enter a message in the box.";

        //Error Messages
        public static string NameAsPerBillRequiredMessage = "The name on the account is required";
        /// <summary>
        /// These are static so that InitializeSitecoreContent can overwrite them.
        /// StateRequiredMessage, CountryRequiredMessage, ServiceAddZipCodeLengthErrorMessage,
        /// EmailValidationMatchingErrorMessage, SubscribeNotificationEmailErrorMsg,
        /// SubscribeNotificationPhoneNumErrorMsg, PhoneNumberExtensionRangeValidationErrorMessage
        /// and CannotFindAccountContent are not in that method's list and keep the text written
        /// here.
        /// </summary>
        public static string AccountNumberRequiredMessage = "The 12-digit account number is required";
        public static string UserNameRequiredMessage = "You must enter a username";
        public static string PasswordRequiredMessage = "You must enter a password";
        public static string ConfirmPasswordRequiredMessage = "Please confirm your password";
        /// <summary>
        /// Starts with the same text as EmailValidationErrorMessage. Content loaded later can give
        /// the two fields different values, because each is copied from its own property.
        /// </summary>
        public static string EmailRequiredMessage = "Email is formatted incorrectly";
        public static string ConfirmEmailRequiredMessage = "Please confirm your email";
        public static string PhoneNumberRequiredMessage = "You must include a phone number";
        public static string PhoneTypeRequiredMessage = "Please select a phone number type";
        public static string AddressRequiredMessage = "Address is required";
        public static string CityRequiredMessage = "City is required";
        public static string StateRequiredMessage = "State is required";
        public static string CountryRequiredMessage = "Country is required";
        public static string ZipCodeRequiredMessage = "ZIP code is required";
        public static string ZipCodeInvalidMessage = "ZIP code contains invalid characters";
        public static string ZipCodeLengthErrorMessage = "Please enter a 5 digit ZIP code";
        public static string ServiceAddZipCodeLengthErrorMessage = "ZIP code should be between 5 to 10 digits";
        public static string PhoneNumberExtensionRequiredMessage = "Work extension is required";
        public static string UserNameMinimumLengthValidationErrorMessage = "Your username must include at least 6 characters";
        public static string UserNameRangeValidationErrorMessage = "Username should between 6 to 50 characters";
        public static string PasswordRangeValidationErrorMessage = "Password should between 8 and 64 characters long.";
        public static string SelectedAnsweValidationErrorMessage = "Answers must be at least 5 characters long, and no more than 50 characters";
        public static string ConfirmPasswordValidationErrorMessage = "Must match new password";
        public static string ConfirmEmailValidationErrorMessage = "The emails you entered don't match. Please try again.";
        public static string ConfirmSecurityQuestionOneValidationErrorMessage = "The same security question may not be used more than once.";
        public static string NameAsPerBillValidationErrorMessage = "Numbers are not allowed in the name field";
        public static string AccountNumberValidationErrorMessage = "Account number must be 12 digits";
        public static string UserNameValidationErrorMessage = "Username is invalid";
        public static string PasswordValidationErrorMessage = "Password is invalid";
        public static string EmailValidationErrorMessage = "Email is formatted incorrectly";
        public static string EmailValidationMatchingErrorMessage = "Confirm email is not matching";
        public static string SubscribeNotificationEmailErrorMsg = "Please specify a valid email address";
        public static string PhoneNumberValidationErrorMessage = "Phone number is invalid";
        public static string SubscribeNotificationPhoneNumErrorMsg = "Please specify a valid phone number";
        public static string PhoneNumberRangeValidationErrorMessage = "Enter 10 digits";
        public static string PhoneNumberExtensionRangeValidationErrorMessage = "A maximum 10 digits are allowed";
        public static string SecurityQuestionValidationMessage = "Please select a security question";
        public static string SecurityQuestionAnswerRequiredValidationMessage = "Please enter your answer";
        public static string AccountAlreadyExistsContent = "Please return to the home page to sign in or recover your username/password.";
        public static string UserNameAlreadyExistsContent = "We're sorry. That username isn't available. Please try another one.";
        public static string CannotFindAccountContent = "We don’t recognize the name and/or account number you entered.  Please try again.";
        #endregion ValidatorsName
        #endregion
        #region ServiceReponseCodes
        /// <summary>
        /// Declared const, so a switch on a response code can use them as case labels. The three
        /// values are distinct, so no two labels collide.
        /// </summary>
        public const int AccountAlreadyExistsCode = 7501;
        public const int UserNameAlreadyExistsCode = 409;
        public const int ForgotUserPasswordCode = 204;
        #endregion ServiceResponseCodes

        #region ValidatorRegex
        // Used in online account
        public const string OnlyAlphabetAndNumberRegexPattern = @"^[a-zA-Z0-9_-]+$";
        /// <summary>
        /// A zero-width lookahead with no anchors: Regex.IsMatch returns true when any letter a–z
        /// or A–Z appears anywhere, so "123a" passes and "1234" fails, and it tests neither length
        /// nor the other characters. The pattern just above is anchored at both ends and needs at
        /// least one character, every one a letter, digit, underscore or hyphen; "user 01" fails it
        /// because of the space.
        /// </summary>
        public const string AtleastOneLetterRegexPattern = @"(?=.*[a-zA-Z])";
        /// <summary>
        /// Anchored only at the start, the lookahead scans the whole input for a digit, so "abc1"
        /// matches and "abcd" does not. In .NET, \d matches any Unicode decimal digit, not only
        /// 0–9, unless RegexOptions.ECMAScript is used.
        /// </summary>
        public const string AtleastOneNumberRegexPattern = @"^(?=.*\d)";
        // Used across multiple application flows
        public const string NameAsPerBillRegexPattern = @"^\D+$";
        /// <summary>
        /// Accepts one or more ASCII digits with no length limit, so "123" matches; the 12-digit
        /// rule comes only from AccountNumberLength, checked separately. The name pattern just
        /// above works the other way: ^\D+$ accepts any value containing no digit, spaces and
        /// punctuation included, and rejects an empty value.
        /// </summary>
        public const string AccountNumberRegexPattern = @"^[0-9]+$";
        /// <summary>
        /// The lookahead (?=.{6,50}$) checks the total length before the character class is tried.
        /// "abc12" fails at 5 characters, "abc123" matches, and "abc 123" fails because a space is
        /// not in the class. Inside the brackets, $, ^ and . are literal characters, and the final
        /// - is literal because it ends the class.
        /// </summary>
        public const string UserNameRegexPattern = @"^(?=.{6,50}$)([A-Za-z0-9#%$^&@!_.-]+)$";
        /// <summary>
        /// The two negative lookaheads reject a value made only of digits or only of letters:
        /// "12345678" and "abcdefgh" fail, while "abcd1234" matches. The length is bounded by the
        /// {8,64} written inside the pattern itself.
        /// </summary>
        public const string PasswordRegexPattern = @"(?!^[0-9]*$)(?!^[a-zA-Z]*$)^([a-zA-Z0-9!@#\\$%\\^&\\*\\(\\)_\\+\\=\\?:-]{8,64})$";
        public const string EmailRegexPattern = @"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$";
        /// <summary>
        /// Requires at least one character, all of them digits, with no length limit, so the
        /// 10-digit rule rests on PhoneNumberLength. A value containing a hyphen, space or
        /// parenthesis fails.
        /// </summary>
        public const string PhoneNumberRegexPattern = @"^[0-9]+$";
        /// <summary>
        /// Digits and whitespace in any order, zero or more, so an empty value matches, as
        /// PhoneExtenionMinLength of 0 allows. "12 34" matches and "x12" fails; \s also matches
        /// tabs and line breaks.
        /// </summary>
        public const string PhoneNumberExtensionRegexPattern = @"^[\d\s]*$";
        /// <summary>
        /// Matches when every character is 0–9. Because of *, it also matches an empty value, so
        /// emptiness has to be caught by the required check. "12345" matches and "1234A" does not.
        /// </summary>
        public const string ZipCodeInvalidRegexPattern = @"^[0-9]*$";
        /// <summary>
        /// The same form with letters added, and an empty value still matches. The next pattern
        /// also allows '/'; neither allows spaces or hyphens.
        /// </summary>
        public const string ZipCodeAlphanumericInvalidRegexPattern = @"^[A-Za-z0-9]*$";
        public const string AlphaNumbricWithSlashCharRegexPattern = @"^[A-Za-z0-9/]*$";
        /// <summary>
        /// Anchored only at the start, so it succeeds when the first character is not whitespace
        /// and ignores the rest: "abc " matches and " abc" fails.
        /// </summary>
        public const string BeginWhiteSpacePattern = @"^[\S]+";
        /// <summary>
        /// Anchored at both ends, so it succeeds only when no character is whitespace: "abc"
        /// matches, while "abc ", " abc" and "a b" all fail. Both this pattern and the one above
        /// fail on an empty value, because + needs at least one character.
        /// </summary>
        public const string EndWhitespacePattern = @"^[\S]+$";
        #endregion ValidatorRegex

        #region ServiceResponseMessages
        // Register Account Service messages
        public const string APIHealthCheckMessage = "Please check your network connection!";
        public const string GenricServiceFailureMessage = "We’re experiencing system issues. Please try again later.";
        public const string GenricServiceFailureMessage1 = "We’re experiencing system issues. Please try again.";
        /// <summary>
        /// A const defined from another const, so both compile to the same text, and editing
        /// GenricServiceFailureMessage changes ErrorMessage too.
        /// </summary>
        public const string ErrorMessage = GenricServiceFailureMessage;
        public const string CreateAccountSuccessfulMessage = "Account created successfully";
        public const string CreateAccountFailureMessage = "Account creation failed. Please verify your data and try again";
        public const string SignInFailureMessage = "Sorry, the username and/or password you entered does not match our records. Please try again.";
        public const string SignInUserNameFailureMessage = "Unable to fetch username";
        public const string UpdateMailingAddressFailureMessage = "Unable to update mailing address.";
        #endregion End of Register Account Service messages
        #region ForgotUsername/Password Service Messages
        public const string ForgotUsernameDescriptionStringOne = "Please enter the email address associated with your account. Lorem ipsum dolor sit amet, consectetur adipiscing.";
        public const string ForgotPasswordDescriptionStringOne = "Please provide the following information and we will email you a temporary password. Lorem ipsum dolor sit amet, consectetur.";
        public const string ForgotUsernameFailureMessage = "We were not able to recover your username. Please call Customer Service for assistance.";
        public const string ForgotPasswordFailureMessage = "We were not able to recover your password. Please call Customer Service for assistance.";
        public const string GetProfileFailureMessage = "Error while getting profile, please try later";
        #endregion End of ForgotUsername/Password Service Messages
        #region Manage Account Service Messages
        public const string UsernameUpdateFailureMessage = "Sorry, the password you entered does not match our records. Please try again.";
        public const string UpdateUsernameSuccessfulMessage = "Your username has been updated";
        public const string UpdatePasswordSuccessfulMessage = "Your password has been updated";
        public const string UpdateSecurityQuestionSuccessfulMessage = "Your selected Security Question has been updated";
        public const string UpdateSecurityQuestionFailureMessage = "Your Security Question update has failed";
        public const string UpdateUsernameFailureMessage = "Your username update failed. Please try again.";
        public const string UpdatePasswordFailureMessage = "Your password update failed. Please try again.";
        public const string UpdateEmailSuccessfulMessage = "Your email has been updated and must be validated before your next login. We have sent a link to your new email address.";
        public const string UpdateEmailFailureMessage = "Your email update failed. Please try again.";
        public const string UpdatePhoneNumbersSuccessfulMessage = "Your phone number has been updated";
        public const string UpdatePhoneNumbersFailureMessage = "Your phone number update failed. Please try again.";
        public const string OutageReportFailureMessage = "Verify Outage unsuccessful";
        public const string NotAbleToFetchAccountNumberFailureMessage = "We're having trouble retrieving your account number. Please try again later or call Customer Service for assistance.";
        /// <summary>
        /// AlertSuccessTitle and AlertFailureTitle are const and separate from the static
        /// AlertTitle, which content can replace. AlertFailureTitle ends with a period, while
        /// AlertTitle's default does not.
        /// </summary>
        public const string AlertSuccessTitle = "Success!";
        public const string AlertFailureTitle = "We're sorry.";
        public const string UpdateMailingAddressFailedMessage = "Your mailing address update failed. Please try again.";
        public const string UpdateMailingAddressSuccessMessage = "Your mailing address has been updated";
        public const string InvalidMailingAddressMessage = "Your mailing address is invalid. Please try again.";
        public const string MailingAddressNotValidatedAlertMessage = "The address entered cannot be verified by USPS. Mail from DALSALIN may not be delivered as expected.";
        /// <summary>
        /// Has the same text as AlertTitleRCD but is const. Neither is changed by
        /// InitializeSitecoreContent.
        /// </summary>
        public const string AlertPositiveTitle = "Please Note";
        #endregion End of Manage Account Service Messages

        #region StartService Process Messages
        public const string AddingContactCustomersFailureMessageWhileStartService = "Adding your authorized contact. Please contact Customer Service for assistance.";
        public const string UpdatingNotificationPreferencesFailureMessageWhileStartService = "Updating your notifications preferences. You can update these later through your account settings.";
        public const string UpdatingEbillEnrollementFailureMessageWhileStartService = "Enrolling you in Paperless Billing. You can try enrolling again through your account settings.";
        public const string MailingAddressUpdateFailureMesageWhileStartService = "Updating your mailing address. You can update your mailing address later through your account settings.";
        /// <summary>
        /// Ends with a colon and a trailing space, so text concatenated after it needs no leading
        /// separator.
        /// </summary>
        public const string StartServiceUpdatesFailureMessagePrefix = "We had trouble making the following changes to your new service: ";
        public const string StartServiceUpdateFailureRetryMessage = "Default settings for these items will be used for now.";
        public const string StartServiceUpdateEmailAddress = "Updating your email address. You can update your email address later through your account settings.";
        public const string StartServiceUpdatePhoneNumber = "Updating your phone number. You can update your phone number later through your account settings.";
        public const string InvalidDateErrorMessage = "Invalid date";
        #endregion End of Service Request Messages
        #region Address Outage Status Service Messages
        public const string OutageNotificationSuccess = "You will receive your outage message shortly.";
        public const string OutageNotificationSuccessTitle = "Thank You!";
        public const string OutageNotificationSubscriptionThroughEmailsFailureMessage = "Subscription for email updates failed. Please try again later.";
        public const string OutageNotificationSubscriptionThroughPhoneNumberFailureMessage = "Subscription through phonenumber failed. Please try again later.";
        #endregion End of Address Outage Status Service Messages
        #region ProfileSettingsDescriptions
        public const string AccountInfoDescriptionStringOne = "Change your password or update your email and/or phone number";
        public const string AccountMailerDescriptionStringOne = "If you are responsible for multiple accounts, you may have all correspondence sent to one alternative mailing address. Please enter the information for each account and the alternative mailing address.";
        #endregion End of ProfileSettingsDescriptions
        #region outageHelper
        /// <summary>
        /// An IANA time zone ID, not a Windows ID such as "Pacific Standard Time". The zone it
        /// names switches between standard and daylight time, so conversions through it apply
        /// daylight saving whenever that is in effect.
        /// </summary>
        public const string PacificStandardTime = "America/Los_Angeles";
        public const string ToBeDeterminedText = "To Be Determined";
        public const string OutageReportDescription = "Please provide a phone number in case we need to reach you about this outage.";
        public const string OutageVerifyNearByAddressContent = "You've entered an address that is near a location in our records.";
        public const string OutagePhoneDescription = "You're reporting an outage at:";
        public const string OutageVerifyNearByAddressHeader = "Please select the closest address below:";
        public const string OutageNotification = "I would like to receive text notifications about this outage.";
        public const string ConfirmationOutageScreenTopContent = "We’ll send notifications for your outage at:";
        public const string ConfirmationOutageScreenBottomContent = "Thank you. The outage has been reported. Please check back for updates.";
        public const string TextNotificationValidationMessage = "Notification need to be accepted";
        public const string AddressSelectionChangeText = "AddressSelectionChange";
        #endregion End of outageHelper
        #region DateTimeFormats
        /// <summary>
        /// In .NET custom formats, h is a 12-hour hour without a leading zero, tt is the AM/PM
        /// designator, MMM is the abbreviated month name and dd is a two-digit day. tt and MMM come
        /// from the culture used, so an evening time of 9:05 appears as "9:05 PM" under en-US,
        /// followed by month, day and year.
        /// </summary>
        public const string FullDayFormat = "h:mm tt MMM dd, yyyy";
        public const string TodayTimeFormat = "h:mm tt";
        /// <summary>
        /// M and d drop leading zeros, and yy keeps the last two digits of the year. The / is the
        /// culture's date separator, not a literal slash, so the output depends on the culture:
        /// en-US gives slashes, and a culture whose separator is "." gives dots.
        /// </summary>
        public const string AccountHistoryDateFormat = "M/d/yy";
        /// <summary>
        /// A culture name for CultureInfo. Passing it when formatting keeps month names, AM/PM
        /// designators and separators in US English whatever the device's settings are.
        /// </summary>
        public const string CurrentCultureName = "en-US";
        /// <summary>
        /// Hyphens are literal characters, unlike /, so this output does not vary with the
        /// culture's date separator. MM and dd keep their leading zeros.
        /// </summary>
        public const string StatmentHistoryDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// StartDateFormat and HomePageDueDateFormat are the same pattern: a month without a
        /// leading zero, a day with one, and a four-digit year.
        /// </summary>
        public const string StartDateFormat = "M/dd/yyyy";
        /// <summary>
        /// The same order as StartDateFormat but with literal hyphens, so text written with one of
        /// these formats does not parse with ParseExact using the other.
        /// </summary>
        public const string ChangeDateListFormat = "M-dd-yyyy";
        /// <summary>
        /// dddd writes the full day name, followed by MM/dd/yyyy with leading zeros; the space
        /// between them is literal.
        /// </summary>
        public const string PA_DueDateFormat = "dddd MM/dd/yyyy";
        /// <summary>
        /// No year is written, so the formatted text alone does not say which year the date falls
        /// in.
        /// </summary>
        public const string InstallmentDateFormat = "dddd, MMM dd";
        public const string HomePageDueDateFormat = "M/dd/yyyy";
        public const string HomePageDueDateNormalFormat = "MMM dd, yyyy";
        #endregion DateTimeFormats
        #region Outage_MAP
        public const string MAP_CUSTOMER_HOUSE_OK = "";
        /// <summary>
        /// The MAP_CUSTOMER_HOUSE_* and MAP_OUTAGE_* constants hold identical texts for reported,
        /// waiting, repair and crew. String comparison cannot tell which set a value came from, and
        /// using two equal ones as case labels in the same switch is a compile-time duplicate-label
        /// error.
        /// </summary>
        public const string MAP_CUSTOMER_HOUSE_REPORTED = "Outage reported";
        public const string MAP_CUSTOMER_HOUSE_WAITING = "Waiting for repairs";
        public const string MAP_CUSTOMER_HOUSE_REPAIR = "Repair crew onsite";
        public const string MAP_CUSTOMER_HOUSE_CREW = "Crew assigned";
        public const string MAP_OUTAGE_WAITING = "Waiting for repairs";
        public const string MAP_OUTAGE_REPORTED = "Outage reported";
        public const string MAP_OUTAGE_REPAIR = "Repair crew onsite";
        public const string MAP_OUTAGE_CREW = "Crew assigned";
        #endregion Outage_MAP
        #region StartService&MoveService
        /// <summary>
        /// Private, and read only by IsiOSHighResDevice. Both are strict lower bounds, so a display
        /// must be wider than 828 and taller than 1792 for that property to return true.
        /// </summary>
        private const int smallWightResolution = 828;
        private const int smallHeightResolution = 1792;
        #endregion StartService&MoveService


        #region StopServiceteamCode
        #region StopServiceScreens
        public const string CancelStartServiceHeader = "Cancel Service Request";
        public const string CancelAddressString = "You are choosing to cancel your service address the following location:";
        public const string CancelMessage = "Are you sure you would like to continue?";
        public const string RequestCancelHeader = "Request Cancelled";
        #endregion StopServiceScreens

        public const string ChangedDateHeader = "Date Changed!";
        public const string ServiceAddressCancelString = "You are choosing to cancel your request to start service at:";
        public const string CancelMoveInSuccessMessage = "Your start service date has been successfully cancelled.";
        /// <summary>
        /// The {reconnectFee} token follows a literal dollar sign and is a named placeholder, not a
        /// numbered composite-format item, so string.Format throws FormatException on this text.
        /// The token has to be substituted by a text replace, which leaves the "$" in front of the
        /// inserted amount.
        /// </summary>
        public const string ReconnectionFee = "Electric service at this location has been disconnected. A ${reconnectFee} fee for reconnection will be added to your first invoice.";
        public const string StartDateChangeHeader = "Service Start Date";
        public const string StartDateMessage = "You are requesting to change your service start date.Please select your new service start date below.";
        public const string CurrentStartDateString = "Current Start Service Date:";
        public const string ChangeMoveInDateSuccessMessage = "Your start service date has successfully changed to";
        /// <summary>
        /// Uses a numbered {0} item for string.Format. Filled with
        /// StartServicePriorMoveinDaysToCheck (7), it reads "within 7 days". Any brace meant
        /// literally would have to be doubled as {{ or }}.
        /// </summary>
        public const string StartServicePriorMoveinMessage = "A request to start service within {0} days of the date you selected has been requested for this address. If you feel this is an error, please email customercare@utility.example. You will now be redirected to the homepage.";
        /// <summary>
        /// IfFraudMessage and UnableToProcessRequestMessage carry the same text but are separate
        /// constants, so editing one leaves the other as it is.
        /// </summary>
        public const string IfFraudMessage = "We're unable to complete your request. Please call Customer Service at 1-800-555-0100.";
        public const string IfFraudTitle = "We're Sorry";
        public const string UnableToProcessRequestMessage = "We're unable to complete your request. Please call Customer Service at 1-800-555-0100.";
        public const string AddressNotFoundMsg = "Not finding the address you're looking for? Please check your entry and try again or call Customer Service at 1-800-555-0100";
        /// <summary>
        /// Built with + from two const strings, which the compiler folds into a single constant.
        /// The first part ends with a space so the two sentences do not run together.
        /// </summary>
        public const string AlreadyEnrolledWithAnotherEBill = "You are already enrolled in another paperless billing program through your bank. " +
            "To sign up for DALSALIN’s paperless billing, you’ll need to un-enroll from your current program.";
        #region StartServiceTeamCodeServices

        /// <summary>
        /// static readonly rather than const, so its value is read at run time and cannot be used
        /// where a constant is required, such as a case label or an attribute argument.
        /// </summary>
        public static readonly int StartServicePriorMoveinDaysToCheck = 7;
        #endregion StartServiceTeamCodeServices
        #endregion StopServiceteamCode

        #region phone number types
        /// <summary>
        /// Lowercase codes, distinct from the display labels PhoneNumberTypeHome,
        /// PhoneNumberTypeMobile and PhoneNumberTypeWork. An ordinal comparison with "Cell" or
        /// "CELL" fails.
        /// </summary>
        public const string PHONE_CELL_TYPE = "cell";
        public const string PHONE_HOME_TYPE = "home";
        public const string PHONE_WORK_TYPE = "work";
        #endregion
        #region Recover Password/Username Screen
        /// <summary>
        /// The list order gives each identifier type its index, so inserting an entry shifts the
        /// index of every later one. static readonly fixes the reference but not the contents: Add
        /// or Remove on this shared list changes it for all callers.
        /// </summary>
        public static readonly List<string> PersonalIdentifierType = new List<string> { "Last four of Social Security number", "Date of birth (MM/DD/YYYY)", "Passport number", "Driver's license number", "Military ID number" };
        public const string VerifyEmailRequiredMessage = "Registered email is required.";
        public const string VerifyEmailFormattingMessage = "Registered email format is incorrect.";
        public const string PersonalIdentifierValidationMsg = "Please check the format required for your answer.";
        public const string PersonalIdentifierRequiredMsg = "You must enter a Personal Identifier";
        #endregion Recover Password/Username Screen

        #region Create Account Screens
        public const string CreateAccountDescriptionString = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean euismod bibendum laoreet. Proin gravida dolor sit amet lacus accumsan et viverra justo commodo.";
        #endregion Create Account Screens

        #region HTML Payment Request
        public const string HTMLUrlScheme = "file://";
        #endregion HTML Payment Request
        #region Customer Usage forms
        public const string SMSSubtitle = "Please select one of the options below.";
        public const string StartServiceSubPara = "I'm new to the area or adding another property to my existing DALSALIN account";
        public const string MoveServiceSubPara = "I'm a DALSALIN customer moving to a new location within the service area";
        public const string StopServiceSubPara = "I want to discontinue service at my address";
        public const string StartServiceTitle = "Start Service";
        public const string StopServiceTitle = "Stop Service";
        public const string MoveServiceTitle = "Move Service";
        public const string ManagePremisesTitle = "Manage My Services";
        public const string ManagePresmisesParaTitle = "If you've already submitted a start service request, you can change or cancel it here without signing into your DALSALIN online account";
        public const string ResumeSavedApplicationTitle = "Resume Saved Application";
        #endregion Customer Usage forms
        #region Move Service Screens
        // Content
        public const string MoveServiceSubtitle = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean euismod bibendum laoreet. Proin gravida dolor sit amet lacus accumsan et viverra justo commodo.";
        public const string MoveServiceSubtitlePara = "To start, please select one of the options below:";
        /// <summary>
        /// These three titles and the three subtitles below each begin with a space, which is part
        /// of the text that is shown.
        /// </summary>
        public const string MoveServiceNavigationTitle1 = " I have a DALSALIN online account";
        public const string MoveServiceNavigationTitle2 = " I have my account number";
        public const string MoveServiceNavigationTitle3 = " I don't have either";
        public const string MoveServiceSubNavigationTitle1 = " I have a DALSALIN username and password.";
        public const string MoveServiceSubNavigationTitle2 = " Your 12-digit account number can be found on the top of your DALSALIN bill.";
        public const string MoveServiceSubNavigationTitle3 = " I don't have a DALSALIN online account or my account information at this time.";
        #endregion Move Service Screens
        #region Stop Service
        public const string StopServiceSubtitle = "To complete this request, you'll be asked to:";
        public const string StopServicePara = "To stop service, please select one of the options below: ";
        public const string StopServiceSubtitle2 = "Sign in";
        public const string StopServiceSubtitle3 = "Or provide your account number or your service address and phone number, along with the identifying information you provided when you started service.";
        #endregion Stop Service

        #region cf_forms
        public const string Mailingaddressnavigationcontent = "The primary mailing address for your past account(s) is reflected below. If it needs to be updated or if you would like to use a different mailing address specifically for this account, please let us know.";
        #region CF_Forms_TextLabels
        /// <summary>
        /// cuFormSubject ends with "ID:" and no trailing space, so an ID appended directly sits
        /// right after the colon. The field labels below also end in a colon with no trailing
        /// space.
        /// </summary>
        public const string cuFormSubject = "Notification From DALSALIN Mobile, ID:";
        public const string cuFormAccNumberTitle = "Account Number:";
        public const string cuFormFirstNameTitle = "First Name:";
        public const string cuFormInitalTitle = "Initials:";
        public const string cuFormLastNameTitle = "Last Name:";
        public const string cuFormPhoneNumberTitle = "Phone Number:";
        public const string cuFormPhoneNumberTypeTitle = "Phone Type:";
        public const string cuFormEmailTitle = "Email:";
        public const string cuFormAddress1Title = "Address Line 1:";
        public const string cuFormAddress2Title = "Address Line 2:";
        public const string cuFormZipTitle = "Zip:";
        public const string cuFormPersonNameTitle = "Name of person completing this form:";
        public const string cuFormPersonPhoneTitle = "Contact Phone:";
        public const string cuFormPersonPhoneType = "Contact Phone Type:";
        #endregion CF_Forms_TextLabels
        #region enums
        /// <summary>
        /// Amounts and units are part of each display string. The lists hold four, ten and two
        /// entries, and the first Green Power entry carries no price, unlike the other nine.
        /// </summary>
        public static readonly List<string> PurchaseAmountCarbonBalance = new List<string> { "$3.00(minimum)", "$6.00", "$9.00", "$12.00" };
        public static readonly List<string> PurchaseAmountGreenPower = new List<string> { "100% Green Power", "$4/mo (400 kWH)", "$6/mo (600 kWH)", "$8/mo (800kWH)", "$10/mo (1000kWH)", "$12/mo (1200 kWH)", "$14/mo (1400 kWH)", "$16/mo (1600 kWH)", "$18/mo (1800 kWH)", "$20/mo (2000 kWH)" };
        public static readonly List<string> PurchaseAmountSolarPower = new List<string> { "$5/mo (150 kWH)", "$10/mo (300 kWH)" };
        /// <summary>
        /// A readonly array: the field cannot be pointed at another array, but any of its five
        /// elements can still be overwritten through the indexer.
        /// </summary>
        public static readonly string[] CondFieldPaymentTypes = new string[] { "MoneyPak/Green Dot", "Electronic Check", "Debit Card", "Credit Card", "Other" };
        #endregion enums
        #region cf_forms_messages
        public const string cuFormMessageTextTitle = "Message Text:";
        public const string cuFormPaymentTitle = "Payment:";
        public const string cuFormPaymentTypeTitle = "Payment Type:";
        public const string cuFormPaymentDateTitle = "Payment Date:";
        #endregion cf_forms_messages

        #region cu_forms_serivceendpoints
        public const string cuFormNotificationEmailAddress = "customercare@utility.example";
        /// <summary>
        /// A lowercase channel name, distinct from PreferenceChannel.Email, which is "EMAIL"; an
        /// ordinal comparison between the two fails.
        /// </summary>
        public const string cuFormMessageChannel = "email";
        #endregion cu_forms_serivceendpoints

        #region content_source_selectors
        /// <summary>
        /// Both names are compile-time constants written in the dotted form used for embedded
        /// resource names, so pointing at a different file means rebuilding.
        /// </summary>
        public const string LOCAL_SITECORE_CONTENT = "DALSALIN.Mobile.SitecoreContent.SitecoreBackupContent.json";
        public const string SVC_CONFIG_FILE = "DALSALIN.Mobile.Config.SvcConfig.dev.json";
        #endregion content_source_selectors

        #region Exceptions
        public const string BillNotAvailableException = "Bill not available yet.";
        public const string CreateAccountPhoneNumbersUpdatedMessagingCenterMessage = "CreateAccountPhoneNumbersUpdated";
        #endregion Exceptions
        #endregion

        /// <summary>
        /// A non-static class that holds only constants. Its topic texts reappear literally inside
        /// the InteractionRecord.Notes templates, for example "Topic = Billing and Payments", so
        /// renaming a topic here does not change those notes.
        /// </summary>
        public class ContactUsFormTopics
        {
            public const string BillingAndPaymentTopic = "Billing and Payments";
            public const string MyAccount = "My Account";
            public const string Outages = "Outages";
            public const string ProfileAndAlerts = "Profile and Alerts";
            public const string StartOrStopService = "Start or Stop Service";
        }

        #region InteractionRecords
        /// <summary>
        /// Groups the parts of one interaction record: a channel code, a reason ID per action, a
        /// note template per action, and the enum of action kinds. ReasonIds and Notes use the same
        /// member name for each action, except that the general entry is Other in ReasonIds and
        /// OtherTopic in Notes.
        /// </summary>
        public class InteractionRecord
        {
            public class Channels{
                public const string Mobile = "Z14";
            }

            /// <summary>
            /// Eighteen reason IDs. InteractionType has 21 members, and UpdateUsername,
            /// UpdatePassword and UpdateMailingAddress have no ReasonIds or Notes member of the
            /// same name.
            /// </summary>
            public class ReasonIds
            {
                public const string UpdateLandLinePhoneNumber = "A1-ZMNT-LAND";
                public const string UpdateWorkPhoneNumber = "A1-ZMNT-WORK";
                public const string UpdateMobilePhoneNumber = "A1-ZMNT-MBLE";
                public const string UpdateEmailAddress = "A1-ZMNT-EMIL";
                public const string BillDueDateChange = "A1-ZBIL-CBDD";
                public const string EnrollPaperlessBilling = "A1-ZBIL-PBE";
                public const string UnEnrollPaperlessBilling = "A1-ZBIL-PBUE";
                public const string ContactUsFormWithBillingAndPaymentTopic = "A1-ZINQ-BLPY";
                public const string ContactUsFormWithMyAccountTopic = "A1-ZINQ-MACT";
                public const string ContactUsFormWithOutagesTopic = "A1-ZINQ-OTGS";
                public const string ContactUsFormWithProfileAndAlertsTopic = "A1-ZINQ-PRAL";
                public const string ContactUsFormWithStartOrStopServiceTopic = "A1-ZINQ-STST";
                public const string UpdateOutageNotificationPreferences = "A1-ZPRF-OUTG";
                public const string UpdateAccontServiceNotificationPreferences = "A1-ZPRF-ACNT";
                public const string UpdatePromotionNotificaitonPreferences = "A1-ZPRF-PRMO";
                public const string UpdateUsageAlertNotificationPreferences = "A1-ZPRF-BALR";
                public const string UpdateBillDueReminderNotificationPreferences = "A1-ZPRF-BDRN";
                public const string Other = "A1-ZINQ-OTHR";
            }

            /// <summary>
            /// Templates for string.Format. The change notes take the previous value as {0} and the
            /// new one as {1}, each on its own line after a \n break. The contact-form notes take
            /// the email as {0} and the message as {1}. The enroll and unenroll notes have no
            /// placeholders.
            /// </summary>
            public class Notes
            {
                public const string UpdateLandLinePhoneNumber = "Customer updated their landline phone number\nPrevious Landline Phone Number = {0}\nNew Landline Phone Number = {1}";
                public const string UpdateWorkPhoneNumber = "Customer updated their work phone number\nPrevious Work Phone Number = {0}\nNew Work Phone Number = {1}";
                public const string UpdateMobilePhoneNumber = "Customer updated their mobile phone number\nPrevious Mobile Phone Number = {0}\nNew Mobile Phone Number = {1}";
                public const string UpdateEmailAddress = "Customer updated their email address\nPrevious Email Address = {0}\nNew Email Address = {1}";
                public const string BillDueDateChange = "Customer changed bill due date period\nPrevious Bill Due Date Period = {0}\nNew Bill Due Date Period = {1}";
                public const string EnrollPaperlessBilling = "Customer enrolled in paperless billing";
                public const string UnEnrollPaperlessBilling = "Customer unenrolled from paperless billing";
                public const string ContactUsFormWithBillingAndPaymentTopic = "Customer Email = {0} \nCustomer Submitted Contact us form. \nTopic = Billing and Payments  \nCustomer Message = {1}";
                public const string ContactUsFormWithMyAccountTopic = "Customer Email = {0} \nCustomer Submitted Contact us form. \nTopic = My Account  \nCustomer Message = {1}";
                public const string ContactUsFormWithOutagesTopic = "Customer Email = {0} \nCustomer Submitted Contact us form. \nTopic = Outages \nCustomer Message = {1}";
                public const string ContactUsFormWithProfileAndAlertsTopic = "Customer Email = {0} \nCustomer Submitted Contact us form. \nTopic = Profile and Alerts  \nCustomer Message = {1}";
                public const string ContactUsFormWithStartOrStopServiceTopic = "Customer Email = {0} \nCustomer Submitted Contact us form. \nTopic = Start or Stop Service  \nCustomer Message = {1}";
                /// <summary>
                /// The {0} comes right after the word "preferences" with no space or line break, so
                /// any text passed in is appended directly to that word and has to bring its own
                /// separator.
                /// </summary>
                public const string UpdateOutageNotificationPreferences = "Customer updated their Outage notification preferences{0}";
                public const string UpdateAccontServiceNotificationPreferences = "Customer updated their Accounts & Services notification preferences{0}";
                public const string UpdatePromotionNotificaitonPreferences = "Customer updated their Promotions & Updates notification preferences{0}";
                public const string UpdateUsageAlertNotificationPreferences = "Customer updated their Billing Alert notification preferences{0}";
                public const string UpdateBillDueReminderNotificationPreferences = "Customer updated their Bill Due Reminder notification preferences{0}";
                public const string OtherTopic = "Customer Email = {0} \nCustomer Submitted Contact us form. \nTopic = Other \nCustomer Message = {1}";
            }

            /// <summary>
            /// Members have no explicit values, so they are numbered 0 to 20 in declaration order
            /// and default(InteractionType) is Other. Inserting a member before the end changes the
            /// number of every later one, which matters wherever the value is stored or sent as an
            /// int.
            /// </summary>
            public enum InteractionType
            {
                Other,
                UpdateUsername,
                UpdatePassword,
                UpdateEmailAddress,
                UpdateMailingAddress,
                UpdateLandLinePhoneNumber,
                UpdateWorkPhoneNumber,
                UpdateMobilePhoneNumber,
                BillDueDateChange,
                EnrollPaperlessBilling,
                UnEnrollPaperlessBilling,
                ContactUsFormWithBillingAndPaymentTopic,
                ContactUsFormWithMyAccountTopic,
                ContactUsFormWithOutagesTopic,
                ContactUsFormWithProfileAndAlertsTopic,
                ContactUsFormWithStartOrStopServiceTopic,
                UpdateOutageNotificationPreferences,
                UpdateAccontServiceNotificationPreferences,
                UpdatePromotionNotificaitonPreferences,
                UpdateUsageAlertNotificationPreferences,
                UpdateBillDueReminderNotificationPreferences
            }
        }


        #endregion InteractionRecords

        #region Billing-Alerts

        /// <summary>
        /// {min}, {max} and, on the next line, {recommendedVal} are named tokens after literal
        /// dollar signs, not numbered format items. string.Format throws FormatException on these
        /// texts, so the tokens have to be replaced by text substitution.
        /// </summary>
        public const string BillingAlertsAmountValidationMessage = "Please enter an amount between ${min} and ${max}";
        public const string BillingAlertsSuggestedThresholdMessage = "Based on an average of your past bills, we recommend a value of ${recommendedVal}.";

        #endregion Billing-Alerts


        /// <summary>
        /// Uppercase codes. String comparison in C# is ordinal and case-sensitive by default, so
        /// "email" does not equal Email here.
        /// </summary>
        public static class PreferenceChannel
        {
            public const string Email = "EMAIL";
            public const string Sms = "SMS";
            public const string CallMe = "CALLME";
            public const string Push = "PUSH";
        }

        /// <summary>
        /// Five preference types, matching by wording the five Update…NotificationPreferences
        /// entries in InteractionRecord. Two values do not echo their names: UsageAlert is "USGALT"
        /// and BillDueReminder is "BILLING".
        /// </summary>
        public static class PreferenceType
        {
            public const string Outage = "UOUTAGE";
            public const string AccountServices = "ACCTSERV";
            public const string Promotion = "PROMO";
            public const string UsageAlert = "USGALT";
            public const string BillDueReminder = "BILLING";
        }

        /// <summary>
        /// Both texts are const and are not replaced by content at run time.
        /// </summary>
        public const string NotificationUnsubscribedUsageAlerts = "You have been unenrolled from bill notifications";
        public const string NotificationDefaultUsageAlertIneligibilityMessage = "These notifications are not available for this account.";
    }
}
