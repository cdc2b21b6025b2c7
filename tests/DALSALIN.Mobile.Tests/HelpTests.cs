/*
 * Exercises the help screens through the UI host: the usage page's auto-posting web form, FAQ
 * browsing and search, and Contact us for signed-in users and guests. The usage test pulls the
 * form's action and fields out of the WebView HTML and posts them with a shared HttpClient, as a
 * browser would. FAQ and contact tests wait for Sitecore content to load before opening those
 * pages. Contact form tests reach the form through OpenContactFormAsync, then type fields, check
 * validation and submit. They then check the feedback and interaction records in the backend
 * Store.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Energy usage (oPower), the FAQ and Contact us, against the backend stand-in.</summary>
    public class HelpTests : AppTest
    {
        /// <summary>
        /// Static, so every test reuses one client instead of creating one per post.
        /// </summary>
        private static readonly HttpClient Browser = new HttpClient();

        [Fact]
        public async Task UsagePostsTheSignInFormToTheOPowerRedirectThatShowsTheAccount()
        {
            await SignInAsync("pat.rivera");
            await HomeSettledAsync();
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            // My Account must be on the account before Usage is tapped, because the form is built
            // for that account.
            await Until(() => ViewModel<MyAccountViewModel>().AccountNumber == "200000000001", "the account");
            Tap("Usage_AutoId");
            var page = await WaitFor<PowerUsagePage>();

            // The usage page renders inline HTML, so the source is cast to HtmlWebViewSource; the
            // cast throws if the source is anything else.
            var html = DesktopHost.Run(() => ((HtmlWebViewSource)page.FindByName<WebView>("webView").Source).Html);
            // The first action attribute in the HTML is the post target; Groups[1] is empty when
            // there is none.
            var action = Regex.Match(html, "action=\"([^\"]+)\"").Groups[1].Value;
            // Each name/value attribute pair becomes a form field, HTML-decoded so entities post
            // as the characters they encode; a repeated field name would make ToDictionary throw.
            var fields = Regex.Matches(html, "name=\"([^\"]+)\" value=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => System.Net.WebUtility.HtmlDecode(m.Groups[2].Value));
            Assert.Equal("https://localhost:5443/api/DalsalinAuthentication/MobileOpowerRedirect", action);
            var response = await Browser.PostAsync(action, new FormUrlEncodedContent(fields));
            var usage = await response.Content.ReadAsStringAsync();

            // The account id posted must be the account shown on My Account.
            Assert.Equal("200000000001", fields["ContractAccountId"]);
            // The response body is passed as the failure message, so a failed redirect shows what
            // the server returned.
            Assert.True(response.IsSuccessStatusCode, usage);
        }

        [Fact]
        public async Task TheFaqShowsCategoriesItsQuestionsAndAnAnswerOnTheWebsite()
        {
            await StartAsync();
            await SitecoreLoadedAsync();
            Tap("LandingFAQ_AutoId");
            await WaitFor<FAQPage>();
            var model = ViewModel<FAQPageViewModel>();
            // Assert.Equal compares in order, so the categories must appear in exactly this order.
            Assert.Equal(new[] { "Billing and Payments", "Outages", "My Account" }, model.HelpCenterCategories.Select(c => c.Name));

            var outages = model.HelpCenterCategories.Single(c => c.Name == "Outages");
            // The category's command takes the category name as its parameter and opens the
            // results page.
            OnMain(() => outages.TapFAQResultsCommand.Execute(outages.Name));
            await WaitFor<FAQResultsPage>();
            // Single throws unless exactly one accordion section on the results page holds a
            // question with a link.
            var question = DesktopHost.Run(() => Descendants(Current).OfType<AccordionSectionView>()
                .Single(v => ((MobFAQuestion)v.BindingContext).Link != null));
            // Fires the header grid's only tap recognizer, as a finger on the header would, which
            // opens the linked answer.
            OnMain(() => question.FindByName<Grid>("HeaderView").GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(question.FindByName<Grid>("HeaderView")));
            var answer = await WaitFor<FAQWebViewPage>();

            // The answer page loads a URL source, not inline HTML.
            var url = DesktopHost.Run(() => ((UrlWebViewSource)answer.FindByName<WebView>("webView").Source).Url);
            Assert.Equal("https://localhost:5443/faq/outages/restoration", url);
        }

        [Theory]
        [InlineData("restor", "Outages", "When will my power be restored?|Why does restoring power take time?")]
        [InlineData("PAY", "Billing and Payments", "How can I pay my bill?|Can I pay my balance in installments?")]
        [InlineData("meter", null, null)]
        public async Task FaqSearchFindsQuestionsByTitleOrAnswerInTheirCategory(string text, string category, string questions)
        {
            await StartAsync();
            await SitecoreLoadedAsync();
            Tap("LandingFAQ_AutoId");
            await WaitFor<FAQPage>();
            var model = ViewModel<FAQPageViewModel>();

            OnMain(() => Find<SearchBar>("searchBar").Text = text);

            // The results are read only once the results label grid becomes visible.
            await Until(() => Find<Grid>("SearchResultsLabel").IsVisible, "the search results");
            // With no match the category list is empty.
            Assert.Equal(category == null ? new string[0] : new[] { category }, model.HelpCenterCategories.Select(c => c.Name));
            // Categories are flattened into topics and then questions, so the titles are compared
            // in display order.
            Assert.Equal(questions?.Split('|') ?? new string[0], model.HelpCenterCategories.SelectMany(c => c.MobFAQTopicCategory).SelectMany(t => t.MobFAQuestion).Select(q => q.QuestionTitle));
            // NoSearchResults is true exactly when no category is expected.
            Assert.Equal(category == null, model.NoSearchResults);
        }

        /// <summary>Taps the first view inside the named one that has a tap gesture (labels and arrows without a name of their own).</summary>
        private static void TapInside(string view) => OnMain(() =>
        {
            // First throws if no view inside the named one has a tap recognizer.
            var target = Descendants(Find<View>(view)).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            // Only the first tap recognizer of that view is fired.
            target.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(target);
        });

        /// <summary>From the contact-us landing page to the form, with a category chosen whose only topic is picked for the user.</summary>
        private static async Task<ContactUsFormViewModel> OpenContactFormAsync(string category)
        {
            await WaitFor<ContactUsLandingPage>();
            TapInside("CompleteFormButtonGrid");
            await WaitFor<ContactUsFormPage>();
            var model = ViewModel<ContactUsFormViewModel>();
            // The category is chosen through the picker itself; Single throws if the name matches
            // no category.
            OnMain(() => Find<Picker>("HelpCenterCategory_AutoId").SelectedItem = model.HelpCenterCategories.Single(c => c.Name == category));
            // The message area is visible right after the choice, without the test picking a
            // topic.
            Assert.True(model.IsFeedbackMessageGridVisible);
            return model;
        }

        [Fact]
        public async Task ContactUsCallsThroughThePhoneAndSendsTheFormToCustomerCare()
        {
            await SignInAsync("pat.rivera");
            await HomeSettledAsync();
            await SitecoreLoadedAsync();
            Tap("HomeContactUs_AutoId");
            await WaitFor<ContactUsLandingPage>();
            TapInside("CustSvcLabelPhone");
            // Tapping the phone label must hand a tel URI to the Launcher; only the last URI it
            // received is compared.
            await Until(() => Xamarin.Essentials.Launcher.OpenedUris.LastOrDefault()?.OriginalString == "tel://1-800-555-0100", "the call");

            var model = await OpenContactFormAsync("Outages");
            // A signed-in user's email and name fill in asynchronously from the profile, so the
            // test waits for them.
            await Until(() => model.Email.Value == "pat.rivera@mail.test" && model.PersonName.Value == "Pat Rivera", "the profile filled in");
            OnMain(() => Find<Editor>("MessageText_AutoId").Text = "The street light on my corner flickers.");
            OnMain(() => model.ValidateMessageCommand.Execute(null)); // the editor losing focus
            // With the profile filled in, only the message was needed to allow submitting.
            Assert.True(model.CanEnableSubmitButton);
            Tap("ContactFormSubmit_AutoId");

            await WaitFor<ContactUsConfirmPage>();
            Assert.Equal("The street light on my corner flickers.", ViewModel<ContactUsConfirmViewModel>().MessageText);
            // Single also proves that exactly one feedback message was sent.
            var sent = Store.Feedback.Single();
            // One tuple compares business partner, account, category, subcategory and subject in a
            // single assertion.
            Assert.Equal(("1000000001", "200000000001", "Outages", "Report an Outage", "Outages - Report"),
                (sent.CustomerBpId, sent.AccountNumber, sent.BusinessCategory, sent.BusinessSubCategory, sent.EmailSubject));
            Assert.Contains("The street light on my corner flickers.", sent.MessageBody);
            // Submitting also writes exactly one interaction for the business partner.
            Assert.Equal("A1-ZINQ-OTGS", (string)Store.Interactions["1000000001"].Single()["InteractionRecordReasonID"]);

            // The first visible button on the confirmation page returns to Home, which is awaited
            // next.
            OnMain(() => Descendants(Current).OfType<Button>().First(b => b.IsVisible).SendClicked());
            await HomeSettledAsync();
        }

        [Fact]
        public async Task AGuestIsOfferedSignInAndComesBackToTheFormFilledIn()
        {
            await StartAsync();
            await SitecoreLoadedAsync();
            Tap("LandingContactUs_AutoId");
            var model = await OpenContactFormAsync("My Account");
            // A guest sees the sign-in button on the form.
            Assert.True(model.IsNotSignedIn);
            Assert.True(model.IsSignInButtonVisible);

            // Signing in from the form opens the sign-in page on top of it.
            Tap("ContactFormSignIn_AutoId");
            await WaitFor<SignInPage>();
            Type("eUserName", "sam.okafor");
            Type("ePassword", Password);
            Tap("SignIn_AutoId");

            // After sign-in the app returns to the form, not Home, and the same view model fills
            // in from the profile.
            await WaitFor<ContactUsFormPage>();
            await Until(() => model.Email.Value == "sam.okafor@mail.test", "the profile filled in");
            Assert.False(model.IsSignInButtonVisible);
            // The account number field takes the account shown for the signed-in user.
            Assert.Equal("200000000011", model.ContactFormAccountNumber.Value);
        }

        [Fact]
        public async Task AGuestSendsTheFormAndSeesTheConfirmation()
        {
            await StartAsync();
            await SitecoreLoadedAsync();
            Tap("LandingContactUs_AutoId");
            var model = await OpenContactFormAsync("Outages");
            OnMain(() => Find<Editor>("MessageText_AutoId").Text = "The street light on my corner flickers.");
            OnMain(() => model.ValidateMessageCommand.Execute(null)); // the editor losing focus
            // A guest fills in name, account number, address, contact name, phone and email one
            // entry at a time.
            foreach (var (entry, text) in new[] { ("FirstName_AutoId", "Casey"), ("LastName_AutoId", "Morgan"), ("ContactFormAccountNumber_AutoId", "200000000041"), ("Address1_AutoId", "42 Alder Ave"),
                ("City_AutoId", "Everett"), ("ZipCode_AutoId", "98201"), ("PersonName_AutoId", "Casey Morgan"), ("PersonPhoneNumber_AutoId", "4255550141"), ("Email_AutoId", "casey@mail.test") })
                Type(entry, text);
            // The phone type picker's first entry is chosen, which completes the guest's fields
            // before the submit check.
            OnMain(() => Find<Picker>("SelectedPhoneType2.Value_AutoId").SelectedIndex = 0);
            Assert.True(model.CanEnableSubmitButton);
            Tap("ContactFormSubmit_AutoId");

            await WaitFor<ContactUsConfirmPage>();
            // The feedback carries the account number the guest typed.
            Assert.Equal("200000000041", Store.Feedback.Single().AccountNumber);
        }

        [Theory]
        [InlineData("ContactFormAccountNumber_AutoId", "20000000001", nameof(Utilities.Constants.AccountNumberValidationErrorMessage))]
        [InlineData("ZipCode_AutoId", "98O04", nameof(Utilities.Constants.ZipCodeInvalidMessage))]
        [InlineData("ZipCode_AutoId", "9800", nameof(Utilities.Constants.ServiceAddZipCodeLengthErrorMessage))]
        [InlineData("PersonPhoneNumber_AutoId", "425555010", nameof(Utilities.Constants.PhoneNumberValidationErrorMessage))]
        [InlineData("Email_AutoId", "pat@mail", nameof(Utilities.Constants.EmailValidationErrorMessage))]
        public async Task AGuestsFormFieldIsCheckedAsItIsTyped(string entry, string text, string message)
        {
            await StartAsync();
            await SitecoreLoadedAsync();
            Tap("LandingContactUs_AutoId");
            var model = await OpenContactFormAsync("Outages");

            Type(entry, text);

            // The expected text is read by reflection from the named public static field, so the
            // test follows any change of wording; a wrong name makes GetField return null and
            // GetValue throw.
            var expected = (string)typeof(Utilities.Constants).GetField(message).GetValue(null);
            // Passes when any visible label on the page shows the message.
            Assert.Contains(DesktopHost.Run(() => Descendants(Current).OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text)), t => t == expected);
            // One invalid field is enough to keep submit disabled.
            Assert.False(model.CanEnableSubmitButton);
        }
    }
}
