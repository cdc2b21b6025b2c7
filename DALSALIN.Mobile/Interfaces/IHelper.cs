/*
 * Declares shared helpers for adding validation rules to ValidatableObject fields, JSON
 * serialization, generating transaction IDs, storing statement PDFs locally, signing out and GPS.
 * It also formats names, addresses, phone numbers, amounts and dates.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IHelper
    {
        void AddTextMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string text2Match);
        void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage);
        void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched);
        /// <summary>
        /// Length rules are generic over the field's value type, unlike the string-only text-match,
        /// null-or-empty and regex rules above.
        /// </summary>
        void AddRangeValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage);

        void AddRangeValidationWithTrimRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength,
            int maximumLength, string validationMessage);

        void AddFormattedPhoneNumberValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int length, string validationMessage);
        string SearilizeData(object tobeSearilizedObject);
        T Desearilize<T>(string tobeDesearilizedJson);

        /// <summary>
        /// Generates a transaction ID from a session ID plus the app's OS and version strings.
        /// </summary>
        string GenerateTransactionID(string sessionId, string appOs, string appVersion);

        string GetOSType();

        Task OpenUrlAsync(string url);

        /// <summary>
        /// Statement PDFs are located by a directory name derived from the bill view type and
        /// statement token. IsStatmementExistsInLocal and GetPDFFullPath both take that name.
        /// </summary>
        string GenerateStatementTokenDirectoryName(BillViewType billViewType, string statementToken);

        bool IsStatmementExistsInLocal(string statmentTokenDirectoryName);

        string GetPDFFullPath(string statmentTokenDirectoryName);

        void DeleteAllStatements();

        Task<bool> UpdateCreateAccountPhoneNumber(string phoneNumber, string phonetype, string authToken);

        string GetFormattedFullName(string unformattedFullName);

        string ToFirstLetterToUpperCase(string stringToBeFormatted);

        string GetTodayDate();

        Task SetGpsPosition();

        string GetBPId(string jwtToken);

        string GetFormattedAddrress(AddressInfo addressInfo);

        Task PerformSignoutAsync(string currentPageKey);

        /// <summary>
        /// This overload also takes the key of the page to land on after sign-out.
        /// </summary>
        Task PerformSignoutAsync(string currentPageKey, string destinationPageKey);

        string GetFormattedWarmFundAmount(double warmFundAmount);

        string FormatURlWithHttps(string unformattedUrl);

        string GetFormattedPhoneNumber(string phoneNumber);

        /// <summary>
        /// Builds the due status text from a due date, the amount to pay and whether the account is
        /// closed.
        /// </summary>
        string GetDueStatusString(System.DateTime dateTime,double payAmount, bool isAccountClosed);

        string GetBalanceTitleString(double payAmount);
    }
}
