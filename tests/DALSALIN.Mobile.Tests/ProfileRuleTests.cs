/*
 * Checks the profile pages' field validation without showing any page. Each test takes a new view
 * model from Fresh and drives one or more fields. It then hands each field to Check with the
 * expected text. That text is looked up by name on Constants through reflection, or is null when
 * no error is expected. Fresh and Check come from AppFixture through the static using. Being in
 * the App collection, these tests do not run in parallel with the other app tests in that
 * collection.
 */
using System.Linq;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using Xunit;
using static DALSALIN.Mobile.Tests.AppFixture;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>
    /// The field rules of creating an account, forgotten username and password, account information and account security
    /// (those ValidationTests leaves out), checked as the pages drive them: the bound Value is set, then the page's command runs.
    /// </summary>
    [Collection("App")]
    public class ProfileRuleTests
    {
        /// <summary>
        /// Each row names one field and the required message it must show. Both email and confirm
        /// email use EmailRequiredMessage.
        /// </summary>
        [Theory]
        [InlineData("name", nameof(Constants.NameAsPerBillRequiredMessage))]
        [InlineData("account number", nameof(Constants.AccountNumberRequiredMessage))]
        [InlineData("username", nameof(Constants.UserNameRequiredMessage))]
        [InlineData("password", nameof(Constants.PasswordRequiredMessage))]
        [InlineData("confirm password", nameof(Constants.ConfirmPasswordRequiredMessage))]
        [InlineData("email", nameof(Constants.EmailRequiredMessage))]
        [InlineData("confirm email", nameof(Constants.EmailRequiredMessage))]
        [InlineData("phone", nameof(Constants.PhoneNumberRequiredMessage))]
        [InlineData("phone type", nameof(Constants.PhoneTypeRequiredMessage))]
        public void CreateAccountNextOrSubmitWithAFieldLeftEmptyShowsItsRequiredMessage(string field, string message)
        {
            // Both pages are run with every field blank. NextCommand covers the first page's
            // fields and SubmitCommand the credentials page's fields, so one run produces every
            // required error and each row only picks which one to check.
            var account = Fresh<CreateAccountViewModel>();
            account.ResetPage();
            account.NextCommand.Execute(null);
            var credentials = Fresh<CreateAccountCredentialsViewModel>();
            credentials.ResetContents();
            credentials.SubmitCommand.Execute(null);

            // The default arm is the phone type picker's field.
            var checkedField = field switch
            {
                "name" => account.NameAsPerBill,
                "account number" => account.AccountNumber,
                "username" => credentials.UserName,
                "password" => credentials.Password,
                "confirm password" => credentials.ConfirmPassword,
                "email" => credentials.Email,
                "confirm email" => credentials.ConfirmEmail,
                "phone" => credentials.PhoneNumber,
                _ => credentials.SelectedPhoneType,
            };
            Check(checkedField, (string)typeof(Constants).GetField(message).GetValue(null));
            // Whichever field a row checks, the blank form must keep the submit button disabled.
            Assert.False(credentials.CanEnableSubmitButton);
        }

        [Fact]
        public void CreateAccountTermsMustBeAccepted()
        {
            // Switching the terms on clears the error. Switching them off sets a literal message,
            // which this test compares as written rather than through Constants.
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            vm.IsTermsAndConditionsAccepted.Value = true;
            vm.TermsAcceptedToggledCommand.Execute(null);
            Check(vm.IsTermsAndConditionsAccepted, null);

            vm.IsTermsAndConditionsAccepted.Value = false;
            vm.TermsAcceptedToggledCommand.Execute(null);
            Check(vm.IsTermsAndConditionsAccepted, "You must accept the Terms and Conditions to proceed.");
        }

        /// <summary>
        /// The email rows go to the forgotten username page and the username rows to the forgotten
        /// password page. "jane@mail" fails for lacking a domain ending, and "jane doe" fails for
        /// its space.
        /// </summary>
        [Theory]
        [InlineData("email", "", nameof(Constants.EmailRequiredMessage))]
        [InlineData("email", "jane@mail", nameof(Constants.EmailValidationErrorMessage))]
        [InlineData("username", "", nameof(Constants.UserNameRequiredMessage))]
        [InlineData("username", "jane doe", nameof(Constants.UserNameValidationErrorMessage))]
        [InlineData("username", "jane.doe1", null)]
        public void ForgotUsernameNeedsAWellFormedEmailAndForgotPasswordAValidUsername(string field, string value, string message)
        {
            // Set in both branches, so the one Check below serves either page.
            ValidatableObject<string> checkedField;
            if (field == "email")
            {
                var vm = Fresh<ForgotUsernameViewModel>();
                vm.ResetPage();
                vm.Email.Value = value;
                vm.ValidateEmailEditingCommand.Execute(null);
                checkedField = vm.Email;
            }
            else
            {
                var vm = Fresh<ForgotPasswordViewModel>();
                vm.ResetPage();
                vm.UserName.Value = value;
                vm.ValidateUserNameCommand.Execute(null);
                checkedField = vm.UserName;
            }
            Check(checkedField, message == null ? null : (string)typeof(Constants).GetField(message).GetValue(null));
        }

        /// <summary>
        /// Row one is a malformed email, with no confirm step. Row two is a good email whose
        /// confirm differs. Row three is an email with surrounding spaces and a confirm without
        /// them, which passes both checks, so leading and trailing spaces do not count.
        /// </summary>
        [Theory]
        [InlineData("pat@mail", null, nameof(Constants.EmailValidationErrorMessage), null)]
        [InlineData("pat@new.test", "pat@old.test", null, nameof(Constants.EmailValidationMatchingErrorMessage))]
        [InlineData(" pat@new.test ", "pat@new.test", null, null)]
        public void AccountInformationEmailIsWellFormedAndAChangedOneIsConfirmed(string email, string confirm, string emailError, string confirmError)
        {
            var vm = Fresh<AccountInformationViewModel>();
            // The edit command puts the email section in edit mode before its field is validated.
            vm.EditEmailCommand.Execute(null);
            vm.Email.Value = email;
            vm.ValidateEmailEditingCommand.Execute(null);
            Check(vm.Email, emailError == null ? null : (string)typeof(Constants).GetField(emailError).GetValue(null));
            // The update email button is enabled exactly when the email has no error.
            Assert.Equal(emailError == null, vm.CanEnableUpdateEmailButton);
            // Rows without a confirm value stop after the email check.
            if (confirm == null) return;

            // A valid changed email opens the confirm field; the row-two mismatch is then caught
            // there.
            Assert.True(vm.IsEnableConfirmEmail);
            vm.VerifyEmail.Value = confirm;
            vm.ValidateVerifyEmailCommand.Execute(null);
            Check(vm.VerifyEmail, confirmError == null ? null : (string)typeof(Constants).GetField(confirmError).GetValue(null));
        }

        /// <summary>
        /// "(425) 555-0199" has 10 digits once its punctuation is ignored and passes; "555-0199"
        /// has 7 and fails.
        /// </summary>
        [Theory]
        [InlineData("(425) 555-0199", true)]
        [InlineData("555-0199", false)]
        public void AccountInformationPhoneNumbersHave10Digits(string number, bool valid)
        {
            var vm = Fresh<AccountInformationViewModel>();
            vm.EditPhoneNumbersCommand.Execute(null);
            vm.WorkPhoneNumber.Value = number;
            vm.ValidateWorkPhoneNumberCommand.Execute(null);
            // Read directly from Constants here, so no reflection lookup is needed.
            Check(vm.WorkPhoneNumber, valid ? null : Constants.PhoneNumberValidationErrorMessage);
            Assert.Equal(valid, vm.CanEnableUpdatePhoneButton);
        }

        /// <summary>
        /// Region 0 uses a state, and region 3 a country, as the last row shows. Each row leaves
        /// one field blank or wrong, and the last two columns name that field and its message;
        /// "98O11" holds a letter O and "9801" has 4 digits.
        /// </summary>
        [Theory]
        [InlineData(0, "", "Bothell", "WA", null, "98011", "street", nameof(Constants.AddressRequiredMessage))]
        [InlineData(0, "77 Spruce St", "", "WA", null, "98011", "city", nameof(Constants.CityRequiredMessage))]
        [InlineData(0, "77 Spruce St", "Bothell", null, null, "98011", "state", nameof(Constants.StateRequiredMessage))]
        [InlineData(0, "77 Spruce St", "Bothell", "WA", null, "", "zip", nameof(Constants.ZipCodeRequiredMessage))]
        [InlineData(0, "77 Spruce St", "Bothell", "WA", null, "98O11", "zip", nameof(Constants.ZipCodeInvalidMessage))]
        [InlineData(0, "77 Spruce St", "Bothell", "WA", null, "9801", "zip", nameof(Constants.ServiceAddZipCodeLengthErrorMessage))]
        [InlineData(3, "Av. Reforma 222", "Mexico City", null, null, "06600", "country", nameof(Constants.CountryRequiredMessage))]
        public void AccountInformationMailingAddressFieldsAreCheckedBeforeItIsValidated(
            int region, string street, string city, string state, string country, string zip, string field, string message)
        {
            var vm = Fresh<AccountInformationViewModel>();
            // The region is set before the fields and the validate command, so the check runs
            // against that region.
            vm.DeliverySelectedItem = vm.DeliveryRegions[region];
            vm.Line1.Value = street;
            vm.City.Value = city;
            // The state and country pickers are validatable objects too, so their Value is set
            // like the text fields.
            vm.StateSelectedItem.Value = state;
            vm.CountrySelectedItem.Value = country;
            vm.ZipCode.Value = zip;

            // One command validates every address field together; no single-field commands are
            // run.
            vm.ValidateCommand.Execute(null);

            var checkedField = field switch
            {
                "street" => vm.Line1,
                "city" => vm.City,
                "state" => vm.StateSelectedItem,
                "country" => vm.CountrySelectedItem,
                _ => vm.ZipCode,
            };
            Check(checkedField, (string)typeof(Constants).GetField(message).GetValue(null));
            // With any field failing, the validated address list stays hidden.
            Assert.False(vm.IsValidatedMailingAddressVisible);
        }

        /// <summary>
        /// "jane" is 4 characters, below the 6 in the test's name; "jane doe" has a space;
        /// "jane.doe1" passes.
        /// </summary>
        [Theory]
        [InlineData("jane", nameof(Constants.UserNameRangeValidationErrorMessage))]
        [InlineData("jane doe", nameof(Constants.UserNameValidationErrorMessage))]
        [InlineData("jane.doe1", null)]
        public void SecurityNewUsernameIs6To50AllowedCharacters(string username, string message)
        {
            var vm = Fresh<AccountSecurityViewModel>();
            // Username edit mode is opened before the field is changed and checked.
            vm.UserNameEditCommand.Execute(null);
            vm.CurrentUserName.Value = username;
            vm.ValidateCurrentUserNameEditingCommand.Execute(null);
            Check(vm.CurrentUserName, message == null ? null : (string)typeof(Constants).GetField(message).GetValue(null));
        }

        /// <summary>
        /// The rows are: an empty current password, a new one of 5 characters (under 8), a confirm
        /// differing in its last character, and an empty confirm. AppTest.Password is the shared
        /// password the test customers sign in with.
        /// </summary>
        [Theory]
        [InlineData("", "Harbor#Lights7", "Harbor#Lights7", "current", nameof(Constants.PasswordRequiredMessage))]
        [InlineData(AppTest.Password, "short", "short", "new", nameof(Constants.PasswordRangeValidationErrorMessage))]
        [InlineData(AppTest.Password, "Harbor#Lights7", "Harbor#Lights8", "confirm", nameof(Constants.ConfirmPasswordValidationErrorMessage))]
        [InlineData(AppTest.Password, "Harbor#Lights7", "", "confirm", nameof(Constants.ConfirmPasswordRequiredMessage))]
        public void SecurityPasswordChangeNeedsTheCurrentOneAndAConfirmedNewOneOf8To64(
            string current, string newPassword, string confirm, string field, string message)
        {
            var vm = Fresh<AccountSecurityViewModel>();
            // Each field is validated in the order a user fills it, and the update command then
            // runs over the whole form, so errors raised by either step are seen.
            vm.PasswordEditCommand.Execute(null);
            vm.CurrentPassword.Value = current;
            vm.ValidateCurrentPasswordEditingCommand.Execute(null);
            vm.NewPassword.Value = newPassword;
            vm.ValidateNewPasswordEditingCommand.Execute(null);
            vm.ValidateNewPasswordEditingCompletedCommand.Execute(null);
            vm.ConfirmPassword.Value = confirm;
            vm.ValidateConfirmPasswordCommand.Execute(null);
            vm.UpdatePasswordButtonCommand.Execute(null);

            // The cast on the first arm gives the switch expression its common type.
            var checkedField = field switch
            {
                "current" => (ValidatableObject<string>)vm.CurrentPassword,
                "new" => vm.NewPassword,
                _ => vm.ConfirmPassword,
            };
            Check(checkedField, (string)typeof(Constants).GetField(message).GetValue(null));
            // Whichever field failed, the update password button must stay disabled.
            Assert.False(vm.CanEnableUpdatePasswordButton);
        }
    }
}
