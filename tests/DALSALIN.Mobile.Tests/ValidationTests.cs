/*
 * Checks the sign-up, credentials, security and mailing-address rules on view models directly,
 * without pages. Each test takes a Fresh view model, resets it, sets a field's Value and runs the
 * validate command the page would run. It then passes the field and the expected error, or null
 * for valid, to Check. Collection("App") places these tests in an xUnit collection, so they never
 * run in parallel with other tests in it. Order matters in the confirm tests: the first field is
 * validated before its confirmation, so there is a value to match.
 */
using System.Linq;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xunit;
using static DALSALIN.Mobile.Tests.AppFixture;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>The form rules, checked as the pages drive them: the bound Value is set, then the page's validate command runs.</summary>
    [Collection("App")]
    public class ValidationTests
    {
        [Theory]
        [InlineData("Jane Doe", true)]
        [InlineData("Jane Doe 2", false)]
        public void CreateAccountNameAsPerBillHasNoDigits(string value, bool valid)
        {
            var vm = Fresh<CreateAccountViewModel>();
            vm.ResetPage();
            vm.NameAsPerBill.Value = value;
            vm.ValidateNameCommand.Execute(null);
            // The value with a trailing digit fails, while a plain name with a space passes, so
            // spaces are allowed and digits are not.
            Check(vm.NameAsPerBill, valid ? null : Constants.NameAsPerBillValidationErrorMessage);
        }

        [Theory]
        [InlineData("123456789012", true)]
        [InlineData("12345678901", false)]
        [InlineData("1234567890123", false)]
        [InlineData("12345678901a", false)]
        public void CreateAccountAccountNumberIs12Digits(string value, bool valid)
        {
            var vm = Fresh<CreateAccountViewModel>();
            vm.ResetPage();
            vm.AccountNumber.Value = value;
            vm.ValidateAccountNumberCommand.Execute(null);
            // Exactly twelve digits pass; one fewer, one more, or a letter in place of a digit
            // each fail with the same message.
            Check(vm.AccountNumber, valid ? null : Constants.AccountNumberValidationErrorMessage);
        }

        [Theory]
        [InlineData("jane.doe1", true)]
        [InlineData("jane doe", false)]
        [InlineData("jane", false)]
        [InlineData("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa", false)]
        public void CredentialsUsernameIs6To50AllowedCharacters(string value, bool valid)
        {
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            // The four-character value is under the six minimum, the value with a space fails on
            // its characters, and 51 repeated letters is one past the limit of 50.
            vm.UserName.Value = value;
            vm.ValidateUserNameEditingCompletedCommand.Execute(null);
            Check(vm.UserName, valid ? null : Constants.UserNameValidationErrorMessage);
        }

        [Theory]
        [InlineData(7, false)]
        [InlineData(8, true)]
        [InlineData(64, true)]
        [InlineData(65, false)]
        public void CredentialsPasswordIs8To64Characters(int length, bool valid)
        {
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            // Lengths 8 and 64 are the edges that pass, and 7 and 65 fall just outside them.
            vm.Password.Value = new string('p', length);
            vm.ValidatePasswordEditingCompletedCommand.Execute(null);
            Check(vm.Password, valid ? null : Constants.PasswordRangeValidationErrorMessage);
            // The length message is the field's hint, shown apart from the other errors.
            Assert.False(vm.Password.CanShowHiddenErrorMessage);
        }

        [Theory]
        [InlineData("Passw0rd!", true)]
        [InlineData("passw0rd!", false)]
        public void CredentialsConfirmPasswordMatchesExactly(string confirm, bool valid)
        {
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            vm.Password.Value = "Passw0rd!";
            // The password is validated first, so the confirm rule has a value to compare against.
            // The match is case-sensitive, so the lower-case confirmation fails.
            vm.ValidatePasswordEditingCompletedCommand.Execute(null);
            vm.ConfirmPassword.Value = confirm;
            vm.ValidateConfirmPasswordCommand.Execute(null);
            Check(vm.ConfirmPassword, valid ? null : Constants.ConfirmPasswordValidationErrorMessage);
        }

        [Theory]
        [InlineData(" jane.doe@mail.example.com ", true)]
        [InlineData("jane@mail", false)]
        [InlineData("jane doe@mail.com", false)]
        public void CredentialsEmailIsWellFormedAfterTrim(string value, bool valid)
        {
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            vm.Email.Value = value;
            vm.ValidateEmailEditingCommand.Execute(null);
            // Surrounding spaces are trimmed before the check, so the padded address passes. An
            // address with no dot in its domain, or with a space inside, fails.
            Check(vm.Email, valid ? null : Constants.EmailValidationErrorMessage);
        }

        [Theory]
        [InlineData("JANE@Mail.com ", true)]
        [InlineData("jane@mail.co", false)]
        public void CredentialsConfirmEmailMatchesIgnoringCase(string confirm, bool valid)
        {
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            vm.Email.Value = "jane@mail.com";
            vm.ValidateEmailEditingCommand.Execute(null);
            // Both email commands run on the first field before the confirmation is checked. The
            // match ignores case and the trailing space, so the upper-case confirmation passes and
            // a shortened domain does not.
            vm.ValidateEmailEditingCompletedCommand.Execute(null);
            vm.ConfirmEmail.Value = confirm;
            vm.ValidateConfirmEmailCommand.Execute(null);
            Check(vm.ConfirmEmail, valid ? null : Constants.ConfirmEmailValidationErrorMessage);
        }

        [Theory]
        [InlineData("(555) 123-4567", null)]
        [InlineData("555-1234", "invalid")]
        public void CredentialsPhoneNumberHas10Digits(string value, string error)
        {
            var vm = Fresh<CreateAccountCredentialsViewModel>();
            vm.ResetContents();
            vm.PhoneNumber.Value = value;
            vm.ValidatePhoneNumberCommand.Execute(null);
            // The inline error text only signals that an error is expected. The formatted number
            // has ten digits and the short one has seven.
            Check(vm.PhoneNumber, error == null ? null : Constants.PhoneNumberValidationErrorMessage);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void SecurityAnswerIs5To50AfterTrimAndItsRuleIsAddedOnce(int question)
        {
            var vm = Fresh<AccountSecurityViewModel>();
            // Any number other than 1 to 3 falls to the fourth question's commands.
            var (edit, answer, validate) = question switch
            {
                1 => (vm.QuestionOneEditCommand, vm.AnswerQuestionOne, vm.ValidateAnswerOneCommand),
                2 => (vm.QuestionTwoEditCommand, vm.AnswerQuestionTwo, vm.ValidateAnswerTwoCommand),
                3 => (vm.QuestionThreeEditCommand, vm.AnswerQuestionThree, vm.ValidateAnswerThreeCommand),
                _ => (vm.QuestionFourEditCommand, vm.AnswerQuestionFour, vm.ValidateAnswerFourCommand),
            };
            // The edit command runs once, and validation then runs on every typed value. The final
            // assertion shows that the repeated validations left a single trimmed range rule on
            // the answer.
            edit.Execute(null);
            foreach (var typed in new[] { "  ab", "  abcd ", "  abcde", "  abcdef " })
            {
                answer.Value = typed;
                validate.Execute(null);
                // After trimming, "ab" and "abcd" are under 5 and fail, while "abcde" (5) and
                // "abcdef" (6) pass.
                Check(answer, typed.Trim().Length < 5 ? Constants.SelectedAnsweValidationErrorMessage : null);
            }

            Assert.Single(answer.Validations.OfType<RangeValidationRuleWithTrim<string>>());
        }

        [Fact]
        public void StartServiceMailingZipFollowsTheLastRegionPicked()
        {
            var vm = Fresh<StartServiceMailingAddressViewModel>();
            vm.DeliveryRegions = DeliveryRegionLoad.LoadDeliveryRegionTypes();
            // Region 0 is picked and then region 3, and the non-numeric code is expected to pass
            // under the rule of the region picked last.
            vm.DeliverySelectedItem = vm.DeliveryRegions[0];
            vm.DeliverySelectedItem = vm.DeliveryRegions[3];
            vm.ZipCode.Value = "SW1A1AA";
            vm.ValidateZipCodeEditingCommand.Execute(null);
            Check(vm.ZipCode, null);
        }

        [Fact]
        public void SecurityUsernameFormIsNotValidatedWhileItsFieldsAreCleared()
        {
            // The test runs on the main thread because it creates and binds a Xamarin.Forms Entry.
            AppFixture.OnMain(() =>
            {
                var vm = Fresh<AccountSecurityViewModel>();
                // The username form's password entry, wired as the page wires it.
                var entry = new Entry { BindingContext = vm };
                entry.SetBinding(Entry.TextProperty, "CurrentPassword.Value");
                // TextChanged drives the validate command, so setting Text validates the field as
                // typing would.
                entry.Behaviors.Add(new Behaviors.EventToCommand.EventToCommandBehavior { EventName = nameof(Entry.TextChanged), Command = vm.ValidateCurrentPasswordUserNameEditingCommand });

                vm.UserNameEditCommand.Execute(null);
                entry.Text = "Passw0rd";
                Assert.True(vm.CurrentPassword.IsValid);

                vm.UserNameCancelButtonCommand.Execute(null);
                // Cancel clears the bound password, and the binding carries the change to the
                // entry, which fires TextChanged again. The field must stay unvalidated (null)
                // rather than become invalid.
                Assert.Equal(string.Empty, entry.Text);
                Assert.Null(vm.CurrentPassword.IsValid);
                // The flag is expected to be false once cancel has returned.
                Assert.False(vm.CanStopValidatingUsernamefields);
            });
        }
    }
}
