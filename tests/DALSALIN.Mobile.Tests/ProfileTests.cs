/*
 * Runs the profile flows end to end through the app's pages: creating an online account and
 * signing in with it, the forgotten username and password mails, and the account information and
 * account security pages, along with the refusals of each. Tests tap and type by automation id and
 * wait for pages and alerts. Afterwards they check the backend store directly: customers, sent
 * mail, security answers, interaction records and account mailing addresses. Some tests change the
 * store first to set up their case. OpenFromMyAccountAsync is the shared way into My Account
 * pages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Creating an online account, forgotten username and password, account information and account security.</summary>
    public class ProfileTests : AppTest
    {
        /// <summary>Puts the finger in the field and takes it out again (its Focused and Unfocused events).</summary>
        private static void Leave(string view) => OnMain(() =>
        {
            // Setting IsFocused true and then false through the renderer key raises Focused and
            // then Unfocused, so handlers bound to leaving the field run.
            var element = (IVisualElementController)Find<VisualElement>(view);
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });

        /// <summary>Waits for an alert with this text (pages of other jobs may alert too).</summary>
        private Task Alerted(string text) => Until(() => Alerts.Any(a => a.Contains(text)), $"the alert \"{text}\"");

        /// <summary>
        /// Selects by item value on the UI thread; callers pass the exact text the picker lists.
        /// </summary>
        private static void Pick(string picker, string item) => OnMain(() => Find<Picker>(picker).SelectedItem = item);

        /// <summary>
        /// Fills every credentials field with values that pass. Leave follows the fields whose
        /// checks run when focus is lost, and the terms switch is turned on last. The password
        /// typed here is the one the new profile later signs in with.
        /// </summary>
        private static async Task FillCredentialsAsync(string username)
        {
            await WaitFor<CreateAccountCredentialsPage>();
            Type("userNameEntry", username);
            Leave("userNameEntry");
            Type("passwordEntry", "Maple#Leaf9");
            Leave("passwordEntry");
            Type("confirmPasswordEntry", "Maple#Leaf9");
            Type("emailEntry", "casey.morgan@mail.test");
            Leave("emailEntry");
            Type("confirmEmailEntry", "casey.morgan@mail.test");
            Type("phoneNumberEntry", "4255550105");
            Pick("phoneTypePicker", Text("CellText"));
            Leave("phoneTypePicker");
            Toggle("CAThirdTerms", true);
        }

        /// <summary>
        /// Submits the first create-account page and returns without waiting. Callers then wait for
        /// the credentials page or for an alert refusing the account.
        /// </summary>
        private static async Task StartCreateAccountAsync(string name, string accountNumber)
        {
            await StartAsync();
            Tap("LandingCreateAccount_AutoId");
            await WaitFor<CreateAccountPage>();
            Type("nameEntry", name);
            Type("accountNumberEntry", accountNumber);
            Tap("CreateAccountNext_AutoId");
        }

        [Fact]
        public async Task ACustomerCreatesAnOnlineAccountAndSignsInWithIt()
        {
            // The name is typed in lower case; the confirmation greeting later shows it
            // capitalized.
            await StartCreateAccountAsync("casey morgan", "200000000041");
            // The username is typed with capitals, yet the profile is looked up in the store and
            // signed in with in lower case.
            await FillCredentialsAsync("Casey.Morgan");
            Tap("CreateAccountSubmit_AutoId");

            await WaitFor<CreateAccountConfirmationPage>();
            Assert.Equal($"{Text("CongratulationsText")}, Casey Morgan!", ViewModel<CreateAccountConfirmationVM>().ConfirmationMessageWithFirstName);
            var casey = Store.CustomerByUsername("casey.morgan");
            Assert.Equal("casey.morgan@mail.test", casey.Email);
            // Picking the cell text in the phone type picker stores the number under type "cell".
            Assert.Equal("4255550105", casey.Phones.Single(p => p.Type == "cell").Number);

            Tap("CAConfirmationReturnBtnAID");
            await WaitFor<LandingPage>();
            Tap("LandingSignIn_AutoId");
            await WaitFor<SignInPage>();
            Type("eUserName", "casey.morgan");
            Type("ePassword", "Maple#Leaf9");
            Tap("SignIn_AutoId");
            await WaitFor<HomePage>();
            // The new profile signs in to exactly one account, the one entered on the first page.
            Assert.Equal("200000000041", AppSession.Accounts.Single().AccountNumber);
        }

        [Fact]
        public async Task AForgottenUsernameIsMailedToTheProfilesEmail()
        {
            await StartAsync();
            Tap("LandingSignIn_AutoId");
            await WaitFor<SignInPage>();
            Tap("ForgotUsername_AutoId");
            await WaitFor<ForgotUsernamePage>();
            // The email is typed with capitals; the mail must go to the lower-case address on the
            // profile.
            Type("emaildata", "Sam.Okafor@mail.test");
            Tap("ForgotUsernameSubmitAID");

            await WaitFor<ForgotUsernameSuccessPopup>();
            var mail = Store.SentMail.Single();
            Assert.Equal(("sam.okafor@mail.test", "username", "sam.okafor"), (mail.To, mail.Kind, mail.Username));
            Tap("ForgotUsernamePopUpAID");
            await WaitFor<LandingPage>();
        }

        [Fact]
        public async Task AForgottenPasswordSendsAResetLinkToTheProfilesEmail()
        {
            await StartAsync();
            Tap("LandingSignIn_AutoId");
            await WaitFor<SignInPage>();
            Tap("ForgotPassword_AutoId");
            await WaitFor<ForgotPasswordPage>();
            Type("eUserName", "pat.rivera");
            Tap("ForgotPasswordNextAID");

            await WaitFor<ForgotPasswordSuccessPopup>();
            var mail = Store.SentMail.Single();
            Assert.Equal(("pat.rivera@mail.test", "password-reset", "pat.rivera"), (mail.To, mail.Kind, mail.Username));
            Tap("ForgotPasswordPopUpAID");
            await WaitFor<LandingPage>();
        }

        /// <summary>Signs in, lets Home finish loading its account (it then tells the other pages), and opens an item of My Account.</summary>
        private async Task OpenFromMyAccountAsync<TPage>(string username, string item) where TPage : Page
        {
            // Set by the message handler. It is subscribed before signing in, so a message sent
            // during sign-in is not missed.
            var homeLoaded = false;
            MessagingCenter.Subscribe<Models.AccountInfo>(this, "SelectedAccountChanged", _ => homeLoaded = true);
            try
            {
                await SignInAsync(username);
                await Until(() => homeLoaded, "Home to load its account");
            }
            finally
            {
                // Unsubscribed in finally, so a failed sign-in or wait leaves no handler behind
                // for later tests.
                MessagingCenter.Unsubscribe<Models.AccountInfo>(this, "SelectedAccountChanged");
            }
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap(item);
            await WaitFor<TPage>();
        }

        [Fact]
        public async Task AccountInformationSavesEmailPhonesAndMailingAddressAndShowsThemAgain()
        {
            // The cell extension is set before the page opens, to check that the phone update
            // later keeps it.
            Store.CustomerByUsername("pat.rivera").Phones.Single(p => p.Type == "cell").Extension = "12";
            await OpenFromMyAccountAsync<AccountInformationPage>("pat.rivera", "MyAccountInfo_AutoId");
            var model = ViewModel<AccountInformationViewModel>();
            // Waits until the states list and the profile's email and cell phone have loaded; the
            // phone shows formatted from the stored digits.
            await Until(() => !model.IsActivityInProgress && model.States.Count > 1 && model.Email.Value == "pat.rivera@mail.test" && model.CellPhoneNumber.Value == "(425) 555-0101", "the profile's email and phone");
            Assert.False(model.IsBiometricAuthAvailable);
            // The biometric switch's row must not be visible, matching IsBiometricAuthAvailable
            // being false.
            Assert.False(Find<Controls.CustomSwitch>("BiometricSwitch_AutoId").Parent is View row && row.IsVisible);

            Tap("EmailEdit_AutoId");
            Type("emailEntry", "pat.r@mail.test");
            Type("VerifyEmail_AutoId", "pat.r@mail.test");
            Tap("EmailUpdate_AutoId");
            await Alerted("Your email has been updated");

            Tap("PhoneNumbersEdit_AutoId");
            Type("landLinePhoneNumberEntry", "4255550199");
            Type("mobilePhoneNumberEntry", "4255550177");
            Tap("PhoneNumbersUpdate_AutoId");
            await Alerted("Your phone number has been updated");

            Toggle("OtherMailingAddress_AutoId", true);
            Type("Line1_AutoId", "77  spruce st");
            Type("Line2_AutoId", "Unit 5");
            Type("City_AutoId", "Bothell");
            Pick("StateSelectedItem.Value_AutoId", "WA");
            Type("entZipCodeMailingAddress", "98011");
            Tap("ValidateMailingAddress_AutoId");
            await Until(() => model.IsValidatedMailingAddressVisible, "the validated address");
            OnMain(() =>
            {
                // The first suggestion row is tapped through its only TapGestureRecognizer, which
                // selects it before Update is tapped.
                var cell = (ViewCell)Find<ListView>("validatedAddressListView").TemplatedItems[0];
                Assert.Equal("77 SPRUCE ST UNIT 5, BOTHELL, WA 98011", ((Label)((StackLayout)cell.View).Children[0]).Text);
                cell.View.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(cell.View);
            });
            Tap("MailingAddressUpdate_AutoId");
            await Alerted("Your mailing address has been updated");

            var pat = Store.CustomerByUsername("pat.rivera");
            // Changing the email also marks the profile as needing email verification.
            Assert.Equal(("pat.r@mail.test", true), (pat.Email, pat.RequiresEmailVerification));
            Assert.Equal("4255550199", pat.Phones.Single(p => p.Type == "home").Number);
            Assert.Equal(("4255550177", "12"), (pat.Phones.Single(p => p.Type == "cell").Number, pat.Phones.Single(p => p.Type == "cell").Extension));
            // The profile's interaction records must include at least these two reason ids; other
            // records may be there too.
            Assert.Subset(Store.Interactions[pat.BpId].Select(r => (string)r["InteractionRecordReasonID"]).ToHashSet(), new HashSet<string> { "A1-ZMNT-EMIL", "A1-ZMNT-LAND" });
            var mailing = Store.Account("200000000001").MailingAddress;
            Assert.Equal(("77 SPRUCE ST", "UNIT 5", "BOTHELL", "WA", "98011"), (mailing.Line1, mailing.Line2, mailing.City, mailing.State, mailing.PostalCode));

            // Shown again when the page is opened anew.
            OnMain(() => DesktopHost.App.MainPage.Navigation.PopAsync());
            await WaitFor<MyAccountPage>();
            Tap("MyAccountInfo_AutoId");
            await WaitFor<AccountInformationPage>();
            // model is the instance read before the page was left; the wait relies on the reopened
            // page using that same instance again.
            await Until(() => model.LandLinePhoneNumber.Value == "(425) 555-0199" && model.Email.Value == "pat.r@mail.test", "the saved email and phone");
            Assert.Equal("77 SPRUCE ST, UNIT 5", model.StandardAddressLine1);
            Assert.Equal("BOTHELL, WA, 98011, US", model.StandardAddressLine2);
        }

        [Fact]
        public async Task AccountSecurityChangesUsernameAndPasswordAndTheOldPasswordNoLongerSignsIn()
        {
            // A profile with no name on it: no name is kept, so the page asks for it again.
            var sam = Store.CustomerByUsername("sam.okafor");
            (sam.FirstName, sam.MiddleName, sam.LastName) = (null, null, null);
            // The name fields were blanked in the store just before this, so the page opens on a
            // profile with no name.
            await OpenFromMyAccountAsync<AccountSecurityPage>("sam.okafor", "AccountSecurity_AutoId");
            var model = ViewModel<AccountSecurityViewModel>();
            await Until(() => !model.IsActivityInProgress && model.AccountNumber == "200000000011", "the page loaded");
            // Before the change, the username field and the stored setting both hold the sign-in
            // username.
            Assert.Equal(("sam.okafor", "sam.okafor"), (model.CurrentUserName.Value, App.Locator.Settings.UserName));

            Tap("UserNameEdit_AutoId");
            Type("newUserNameEntry", "sam.okafor.home");
            // The username change is confirmed with the current password, AppTest's shared
            // Password.
            Type("currentPasswordcurrentUserNameEntry", Password);
            Tap("UserNameUpdate_AutoId");
            await Alerted("Your username has been updated");

            Tap("PasswordEdit_AutoId");
            Type("currentPasswordEntry", Password);
            Type("newpasswordEntry", "Harbor#Lights7");
            Leave("newpasswordEntry");
            Type("confirmPasswordEntry", "Harbor#Lights7");
            Tap("PasswordUpdate_AutoId");
            await Alerted("Your password has been updated");
            // Waits for editing to be closed, which the wait's label takes as the new sign-in
            // having finished; the page must still be Account Security.
            await Until(() => !model.CanOpenEditableCredentialsView, "the new sign-in");
            Assert.IsType<AccountSecurityPage>(Current);
            Assert.Equal("sam.okafor.home", App.Locator.Settings.UserName);
            // Looked up by BpId because the username has changed.
            Assert.Equal(("sam.okafor.home", "Harbor#Lights7"), (Store.Customers.Single(c => c.BpId == "1000000002").Username, Store.CustomerByUsername("sam.okafor.home").Password));

            // A fresh start: the old password must be refused for the new username, and then the
            // new one accepted.
            await StartAsync();
            Tap("LandingSignIn_AutoId");
            await WaitFor<SignInPage>();
            Type("eUserName", "sam.okafor.home");
            Type("ePassword", Password);
            Tap("SignIn_AutoId");
            await Alerted("does not match our records");
            Type("ePassword", "Harbor#Lights7");
            Tap("SignIn_AutoId");
            await WaitFor<HomePage>();
        }

        [Fact]
        public async Task SecurityQuestionsLoadTheUsersChoicesAndSaveAChangedAnswer()
        {
            await OpenFromMyAccountAsync<AccountSecurityPage>("pat.rivera", "AccountSecurity_AutoId");
            var model = ViewModel<AccountSecurityViewModel>();
            // QuestionFour stays empty until the user's selected questions have loaded.
            await Until(() => model.QuestionFour != string.Empty, "the selected questions");
            Assert.Equal(new[] { "What was the name of your first pet?", "In what city were you born?", "What was the make of your first car?", "What is your mother's maiden name?" },
                new[] { model.QuestionOne, model.QuestionTwo, model.QuestionThree, model.QuestionFour });

            Tap("QuestionTwoEdit_AutoId");
            // A question already chosen in another slot is not offered in question two's list.
            Assert.DoesNotContain("What was the name of your first pet?", model.TemplistQuestionForTwo);
            Pick("picSecurityQuestionTwoSelection", "What is your favorite book?");
            // The answer is typed with spaces around it and must be saved trimmed.
            Type("editedAnswerTwoEntry", "  Moby Dick ");
            Tap("QuestionTwoUpdate_AutoId");
            await Alerted("Your selected Security Question has been updated");

            Assert.Equal("What is your favorite book?", model.QuestionTwo);
            // Answers are kept by BpId; sequence 2 is the second question.
            var saved = Store.SecurityAnswers["1000000001"].Single(a => a.Sequence == 2);
            Assert.Equal(("What is your favorite book?", "Moby Dick"), (saved.Question, saved.Answer));
        }

        [Theory]
        [InlineData("casey morgan", "200000000099")]
        [InlineData("Pat Rivera", "200000000001")]
        public async Task CreateAccountRefusesAnUnknownAccountAndSendsAnAccountAlreadyOnlineToForgotUsername(string name, string accountNumber)
        {
            // One row is an account number the store does not know; the other is an account that
            // already has an online profile.
            await StartCreateAccountAsync(name, accountNumber);

            if (accountNumber == "200000000099")
            {
                await Alerted(Constants.CannotFindAccountContent);
                Assert.IsType<CreateAccountPage>(Current);
            }
            else
            {
                await Alerted("An online account already exists for that name and / or account number.");
                await WaitFor<ForgotUsernamePage>(); // the alert's "Forgot Username" button
            }
        }

        [Theory]
        [InlineData("pat.rivera")]
        [InlineData("casey.morgan")]
        public async Task CreatingTheProfileRefusesATakenUsernameAndAnAccountThatWentOnlineMeanwhile(string username)
        {
            // The account belongs to a customer with no username yet.
            await StartCreateAccountAsync("Casey Morgan", "200000000041");
            await FillCredentialsAsync(username);
            var casey = Store.Customers.Single(c => c.BpId == "1000000005");
            // In the second row the customer gets a username and password after the form is
            // filled, as if the account went online elsewhere in the meantime.
            var meanwhile = username == "casey.morgan";
            if (meanwhile)
            {
                casey.Username = "c.morgan";
                casey.Password = "Other#Device1";
            }

            Tap("CreateAccountSubmit_AutoId");

            if (meanwhile)
            {
                await Alerted(Constants.AccountAlreadyExistsContent);
                await WaitFor<SignInPage>(); // the alert's "Sign in" button
                // The username set meanwhile is kept, not replaced by the one on the form.
                Assert.Equal("c.morgan", casey.Username);
            }
            else
            {
                await Alerted(Constants.UserNameAlreadyExistsContent);
                Assert.IsType<CreateAccountCredentialsPage>(Current);
                // A taken username leaves the customer without one, and the form stays open.
                Assert.Null(casey.Username);
            }
        }

        /// <summary>
        /// One row is an unknown email on the forgotten username page; the other is an unknown
        /// username on the forgotten password page. what is the word the refusal alert uses.
        /// </summary>
        [Theory]
        [InlineData("ForgotUsername_AutoId", "emaildata", "nobody@mail.test", "ForgotUsernameSubmitAID", "email address")]
        [InlineData("ForgotPassword_AutoId", "eUserName", "nobody.here", "ForgotPasswordNextAID", "username")]
        public async Task AnUnknownEmailOrUsernameIsToldSoAndSentBackToSignIn(string link, string entry, string value, string submit, string what)
        {
            await StartAsync();
            Tap("LandingSignIn_AutoId");
            await WaitFor<SignInPage>();
            Tap(link);
            // Either forgot page will do; the row's link decides which one opens.
            await Until(() => Current is ForgotUsernamePage || Current is ForgotPasswordPage, "the forgot page");
            Type(entry, value);
            Tap(submit);

            await Alerted($"We couldn't find an online account with that {what}.");
            await WaitFor<LandingPage>();
            // An unknown email or username sends no mail.
            Assert.Empty(Store.SentMail);
        }

        [Theory]
        [InlineData("spruce st", "WA", "invalid")]
        [InlineData("Av. Reforma 222", "MX", "foreign")]
        public async Task AMailingAddressTheCheckRefusesIsNotOfferedAndAForeignOneIsSavedAsEntered(string street, string country, string path)
        {
            // Both rows use the other-mailing-address form; "invalid" has a street with no number
            // and "foreign" is a region 3 address.
            await OpenFromMyAccountAsync<AccountInformationPage>("pat.rivera", "MyAccountInfo_AutoId");
            var model = ViewModel<AccountInformationViewModel>();
            await Until(() => !model.IsActivityInProgress && model.States.Count > 1 && model.Email.Value != null, "the page loaded");
            Toggle("OtherMailingAddress_AutoId", true);
            if (path == "foreign")
            {
                // Region 3 replaces the state picker with a country one, so the country is picked
                // before the address is typed.
                Pick("DeliveryRegion_AutoId", model.DeliveryRegions[3]);
                Pick("CountrySelectedItem.Value_AutoId", country);
            }
            else
            {
                Pick("StateSelectedItem.Value_AutoId", "WA");
            }
            Type("Line1_AutoId", street);
            Type("City_AutoId", path == "foreign" ? "Mexico City" : "Bothell");
            Type("entZipCodeMailingAddress", path == "foreign" ? "06600" : "98011");
            Tap("ValidateMailingAddress_AutoId");

            if (path == "invalid")
            {
                await Alerted("Your mailing address is invalid. Please try again.");
                Assert.False(model.IsValidatedMailingAddressVisible);
                // A refused address shows no suggestions and no list.
                Assert.Empty(model.Mailingaddressitems);
                return;
            }
            await Until(() => model.IsValidatedMailingAddressVisible, "the entered address");
            // A foreign address gets no suggestions; only the entered address is listed, in its
            // own list.
            Assert.Empty(model.Mailingaddressitems);
            OnMain(() =>
            {
                var cell = (ViewCell)Find<ListView>("nonValidatedAddressListView").TemplatedItems[0];
                Assert.Equal("Av. Reforma 222, Mexico City, 06600", ((Label)((StackLayout)cell.View).Children[0]).Text);
                cell.View.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(cell.View);
            });
            // Tapping the entered address alerts that it cannot be verified, and Update then saves
            // it as typed.
            await Alerted("The address entered cannot be verified by USPS.");
            Tap("MailingAddressUpdate_AutoId");
            await Alerted("Your mailing address has been updated");
            var mailing = Store.Account("200000000001").MailingAddress;
            Assert.Equal(("Av. Reforma 222", "Mexico City", "MX", "06600"), (mailing.Line1, mailing.City, mailing.Country, mailing.PostalCode));
        }

        [Theory]
        [InlineData("username", "Not#MyPassword1", "Sorry, the password you entered does not match our records. Please try again.")]
        [InlineData("username", null, "That username is already taken.")]
        [InlineData("password", "Not#MyPassword1", "Sorry, the password you entered does not match our records.")]
        public async Task AccountSecurityRefusesAWrongCurrentPasswordAndATakenUsername(string form, string currentPassword, string message)
        {
            // The rows are: a wrong current password on a username change, a new username already
            // held by another customer with the right password, and a wrong current password on a
            // password change.
            await OpenFromMyAccountAsync<AccountSecurityPage>("sam.okafor", "AccountSecurity_AutoId");
            var model = ViewModel<AccountSecurityViewModel>();
            await Until(() => !model.IsActivityInProgress && model.AccountNumber == "200000000011", "the page loaded");

            if (form == "username")
            {
                Tap("UserNameEdit_AutoId");
                Type("newUserNameEntry", currentPassword == null ? "pat.rivera" : "sam.okafor.home");
                Type("currentPasswordcurrentUserNameEntry", currentPassword ?? Password);
                Tap("UserNameUpdate_AutoId");
            }
            else
            {
                Tap("PasswordEdit_AutoId");
                Type("currentPasswordEntry", currentPassword);
                Type("newpasswordEntry", "Harbor#Lights7");
                Leave("newpasswordEntry");
                Type("confirmPasswordEntry", "Harbor#Lights7");
                Tap("PasswordUpdate_AutoId");
            }

            await Alerted(message);
            // Every refusal must leave the customer's stored username and password, and the app's
            // saved username, unchanged.
            var sam = Store.Customers.Single(c => c.BpId == "1000000002");
            Assert.Equal(("sam.okafor", Password), (sam.Username, sam.Password));
            Assert.Equal("sam.okafor", App.Locator.Settings.UserName);
        }

        [Fact]
        public async Task SecurityQuestionsThatFailToLoadAreReportedAndThePageIsLeft()
        {
            // With no questions in the store, loading the security questions fails.
            Store.SecurityQuestions.Clear();
            // The page may be left before it is seen: the alert tells that it was opened.
            await OpenFromMyAccountAsync<Page>("pat.rivera", "AccountSecurity_AutoId");

            await Alerted("We had a problem loading the security questions. Please try again.");
            // After the alert, the app goes back to My Account.
            await WaitFor<MyAccountPage>();
        }
    }
}
