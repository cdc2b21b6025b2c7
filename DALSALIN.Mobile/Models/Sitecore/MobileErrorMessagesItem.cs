/*
 * Holds a set of message strings as plain get-and-set properties on a subclass of
 * SiteCoreBaseItem, with no validation, formatting or other logic of its own. Every property is a
 * string auto-property, so each one is null until a caller assigns it, and readers should expect
 * null for any field that was never set. The properties do not depend on one another and can be
 * set in any order.
 */
using DALSALIN.Mobile.Models.Sitecore;

namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Adds only data to SiteCoreBaseItem; nothing here overrides a base member.
    /// </summary>
    public class MobileErrorMessagesItem : SiteCoreBaseItem
    {
        /// <summary>
        /// The first three properties are named for an alert's title, body and button text, but the
        /// class does not link them or supply any defaults.
        /// </summary>
        public string AlertTitle { get; set; }
        public string UserAlert { get; set; }
        public string DefaultTextForAlertButton { get; set; }
        /// <summary>
        /// The number in this name is not checked or enforced anywhere in this class; it only
        /// labels the text.
        /// </summary>
        public string MoreThanFiveContractAccountsMessage { get; set; }
        public string VisitDALSALINWebSiteButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NameAsPerBillRequiredMessage { get; set; }
        public string AccountNumberRequiredMessage { get; set; }
        public string UserNameRequiredMessage { get; set; }
        public string PasswordRequiredMessage { get; set; }
        public string ConfirmPasswordRequiredMessage { get; set; }
        public string EmailRequiredMessage { get; set; }
        public string ConfirmEmailRequiredMessage { get; set; }
        public string PhoneNumberRequiredMessage { get; set; }
        public string PhoneTypeRequiredMessage { get; set; }
        public string AddressRequiredMessage { get; set; }
        public string CityRequiredMessage { get; set; }
        public string ZipCodeRequiredMessage { get; set; }
        /// <summary>
        /// There are three separate zip code strings (required, invalid and length), so a caller
        /// picks the one that matches the check that failed.
        /// </summary>
        public string ZipCodeInvalidMessage { get; set; }
        public string ZipCodeLengthErrorMessage { get; set; }
        public string PhoneNumberExtensionRequiredMessage { get; set; }
        public string UserNameMinimumLengthValidationErrorMessage { get; set; }
        public string PasswordRangeValidationErrorMessage { get; set; }
        public string ConfirmPasswordValidationErrorMessage { get; set; }
        public string ConfirmEmailValidationErrorMessage { get; set; }
        public string NameAsPerBillValidationErrorMessage { get; set; }
        public string AccountNumberValidationErrorMessage { get; set; }
        public string UserNameValidationErrorMessage { get; set; }
        public string PasswordValidationErrorMessage { get; set; }
        public string EmailValidationErrorMessage { get; set; }
        public string PhoneNumberValidationErrorMessage { get; set; }
        public string PhoneNumberRangeValidationErrorMessage { get; set; }
        public string SecurityQuestionValidationMessage { get; set; }
        public string SecurityQuestionAnswerRequiredValidationMessage { get; set; }
        public string AccountAlreadyExistsContent { get; set; }
        public string UserNameAlreadyExistsContent { get; set; }
        public string UserNameRangeValidationErrorMessage { get; set; }
        /// <summary>
        /// The name is kept exactly as spelled, and any code that refers to it must use that same
        /// spelling.
        /// </summary>
        public string SelectedAnsweValidationErrorMessage { get; set; }
        public string ConfirmSecurityQuestionOneValidationErrorMessage { get; set; }
    }
}
