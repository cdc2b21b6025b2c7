/*
 * Walks the start-service wizard through the app's UI and checks what each step leaves in the view
 * models, the start-service manager and the backend store. Private helpers chain the common route:
 * sign in and open premises, choose tenant or owner, validate an address and pick its row, then
 * reach the installations. From there they pass the customer information page to the personal
 * identifier page. Individual tests continue to the start date, mailing address, account
 * additions, summary and confirmation, or stop where the wizard refuses. Saved applications are
 * checked through the manage-applications page, and one begun on the website is continued by
 * posting the web view's form as the view would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Backend;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Start service signed in (the wizard), saved start-service applications and continuing one on the website.</summary>
    public class StartServiceTests : ServiceTest
    {
        /// <summary>A workday a week or more ahead: no weekend or holiday of data/premises.json.</summary>
        private static DateTime StartDay => Enumerable.Range(7, 10).Select(d => DateTime.Today.AddDays(d))
            .First(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && !Store.Holidays.Contains(d.ToString("MM-dd")));

        [Fact]
        public async Task StartingServiceAsOwnerOpensAPendingAccountWithEveryChoiceMade()
        {
            // Answering yes to every alert lets the wizard pass its confirmations, such as the
            // reconnection-fee question, without further taps.
            DesktopHost.AlertAnswer = args => true;
            await ToInstallationsAsync("kim.hale", "1200 Maple Ave", "Unit B", owner: true);
            // An owner at the unit is offered the leased equipment, so its terms page comes before
            // customer information.
            Tap("LeasedInstalltionButtonAutoId");
            await WaitFor<LeasedServiceTermsAndConditionPage>();
            Toggle("TermsAndConditionsAutoId", true);
            Tap("TermsAndConditionsButtonAutoId");
            await ToPersonalIdentifierAsync();
            Type("entPersonalIdentifier", "4321");
            Tap("btnPersonalIdentifierNext");

            // Electric service there is disconnected: the customer acknowledges the reconnection fee.
            await WaitFor<StartServiceStartDateRenewablePage>();
            // The fee alert has already been shown by the time the start-date page is reached, so
            // it is looked for among the alerts collected so far.
            Assert.Contains(Alerts, a => a.Contains("$45.00 fee for reconnection"));
            var dates = ViewModel<StartServiceStartDateRenewableViewModel>();
            // The no-work days load after the page opens. Once in, each one must be absent from
            // the offered dates, compared in the same MM/dd/yyyy text.
            await Until(() => dates.InvalidDates != null, "the days no crew works");
            Assert.All(dates.InvalidDates, day => Assert.DoesNotContain(day.ToString("MM/dd/yyyy"), dates.ValidDateToStartDateAndRenewable));
            // StartDay is searched from a week ahead and skips weekends and the store's holidays,
            // so the picker should accept it without the invalid-date alert.
            PickDate("StartDateRenewablePickerAID", StartDay);
            Tap("StartDateRenewableNextAID");

            await WaitFor<StartServiceMailingServiceNavigationPage>();
            // The update switch is turned on only after the mailing address on file has loaded, so
            // that load cannot undo it.
            await Until(() => !string.IsNullOrEmpty(ViewModel<StartServiceMailingServiceNavigationPageVM>().CompleteAddress), "the mailing address on file");
            Toggle("UpdateMailingAddressSwitchAID", true);
            // The mailing address page fills itself in from the application once its states and countries are in
            // (with a new list of regions): the customer types after that.
            var mailing = DesktopHost.Run(() => App.Locator.StartServiceMailingAddressViewModel);
            // The regions list is captured before navigating. A different instance afterwards
            // shows that the page has finished filling itself, so the typed fields cannot be
            // overwritten by that late fill.
            var regions = DesktopHost.Run(() => mailing.DeliveryRegions);
            Tap("MalingAddressLandingScreenNextButtonAID");
            await WaitFor<StartServiceMailingAddressPage>();
            await Until(() => mailing.DeliveryRegions != regions, "the page to settle");
            Type("MailingAddressStreetAID", "PO Box 4410");
            Type("MailingAddressCityAID", "Everett");
            Pick("MailingAddressStateAID", "WA");
            Type("MailingAddressZipCodeAID", "98213");
            Tap("MailingAddressValidateAID");
            // Validation returns formatted candidates asynchronously; the row predicate accepts
            // any candidate, so the first one offered is chosen.
            await Until(() => mailing.Mailingaddressitems.Count > 0, "the validated address");
            TapRow<FormattedMailingAddress>("MailingAddressValidatedListAID", a => true);
            Tap("MailingAddressNextAID");

            await WaitFor<StartServiceAccountAdditionsPage>();
            Type("AccountAdditionsFirstNameAID", "Robin");
            Type("AccountAdditionsLastNameAID", "Hale");
            TypeAndLeave("AccountAdditionsEmailAID", "robin.hale@mail.test");
            Type("AccountAdditionsConfirmEmailAID", "robin.hale@mail.test");
            Pick("AccountAdditionsPhoneTypeAID", "Cell");
            Type("AccountAdditionsPhoneNumberAID", "4255550199");
            Pick("AccountAdditionsRelationshipAID", "Spouse");
            // The contact is added before the e-bill switch and the terms, so the contact's
            // entries are complete when the add command runs.
            Tap("AccountAdditionsAddContactAID");
            Toggle("AccountAdditionsEbillAID", true);
            Tap("TermsandConditionsPositiveButtonAId");
            Tap("AccountAdditionsNextAID");

            await WaitFor<StartServiceSummaryPage>();
            var summary = ViewModel<StartServiceSummaryViewModel>();
            // The summary's start text carries both the address with its unit and the date in
            // short M/d/yy form.
            Assert.Contains("1200 Maple Ave Unit B", summary.StartServiceDate);
            Assert.Contains(StartDay.ToString("M/d/yy"), summary.StartServiceDate);
            // The validated mailing address comes back upper-cased, so the summary starts with the
            // upper-case box line.
            Assert.StartsWith("PO BOX 4410", summary.MailingAddress);
            Tap("StartServiceSummarySubmitAID");

            await WaitFor<StartServiceConfirmationPage>();
            Assert.DoesNotContain(Alerts, a => a.Contains("We had trouble making the following changes"));
            // Single also proves that the submission recorded exactly one move-in.
            var moveIn = Store.MoveIns.Single();
            Assert.Equal($"Your account number is: {moveIn.ContractAccountId}", ViewModel<StartServiceConfirmationPageViewModel>().ContractAccountNumber);
            Assert.Equal(("Owner", StartDay), (moveIn.CustomerRole, moveIn.MoveInDate));
            // The move-in must carry both installations offered at the unit, in this order.
            Assert.Equal(new long[] { 5100000103, 5100000104 }, moveIn.InstallationIds);
            var account = Store.Account(moveIn.ContractAccountId);
            // The account keeps the start date as yyyy-MM-dd text, e-bill on and the validated
            // first line of the mailing address.
            Assert.Equal((StartDay.ToString("yyyy-MM-dd"), true, "PO BOX 4410"), (account.StartDate, account.Ebill, account.MailingAddress.Line1));
            Assert.Equal("Robin Hale", (string)Store.AuthorizedContacts.Single()["fullName"]);
            // The wizard's pages, the customer information page among them, are gone from the stack.
            Assert.Equal(new[] { typeof(HomePage), typeof(MyAccountPage), typeof(StartServiceConfirmationPage) },
                DesktopHost.Run(() => Current.Navigation.NavigationStack.Select(p => p.GetType()).SkipWhile(t => t != typeof(HomePage)).ToArray()));

            // Commands are executed on the main thread, as the UI would run them.
            OnMain(() => ViewModel<StartServiceConfirmationPageViewModel>().NavigateToHome.Execute(null));
            await WaitFor<HomePage>();
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("ManageMyPremises_AutoId");
            await WaitFor<ManageMyPremisesPage>();
            // The new premise joins the two already listed, giving three. It is found by its
            // contract account and shows the address joined by a comma and the move-in date in
            // MM/dd/yyyy.
            await Until(() => ViewModel<ManageMyPremisesViewModel>().PremisesModels.Count == 3, "the new premise");
            var started = ViewModel<ManageMyPremisesViewModel>().PremisesModels.Single(p => p.InstallaccountNumber == moveIn.ContractAccountId);
            Assert.Equal(("1200 Maple Ave, Unit B", "Move in Date: " + StartDay.ToString("MM/dd/yyyy")), (started.Premisesaddress, started.MoveInDate));
        }

        /// <summary>
        /// A tenant at the unit gets electric only and goes straight to customer information. An
        /// owner there is also offered the lease and must see its terms first. An owner at the
        /// building without a unit gets electric and gas, no lease, and goes on to customer
        /// information.
        /// </summary>
        [Theory]
        [InlineData(false, "Unit B", typeof(StartServiceLeasedServicesCustomerInformationPage), "ELECTRIC")]
        [InlineData(true, "Unit B", typeof(LeasedServiceTermsAndConditionPage), "ELECTRIC|LEASE")]
        [InlineData(true, "", typeof(StartServiceLeasedServicesCustomerInformationPage), "ELECTRIC|GAS")]
        public async Task LeasedEquipmentIsOfferedToAnOwnerAndItsTermsComeNext(bool owner, string unit, Type next, string offered)
        {
            await ToInstallationsAsync("kim.hale", "1200 Maple Ave", unit, owner);

            // Joining the types with a pipe also checks their order, not just which ones are
            // offered.
            Assert.Equal(offered, string.Join("|", ViewModel<LeasedServicesInstallationViewModel>().Installations.Select(i => i.InstallationType)));
            Tap("LeasedInstalltionButtonAutoId");
            // The expected page type is only known at run time, so the test polls IsInstanceOfType
            // instead of calling the generic page wait.
            await Until(() => next.IsInstanceOfType(Current), next.Name);
        }

        [Fact]
        public async Task AnAddressMustBeCompleteAndServed()
        {
            var address = await OpenServiceAddressAsTenantAsync();

            // With every field empty, validation stops at the required-address error on the first
            // line without finding any addresses.
            Tap("ServiceAddressValidateAID");
            Assert.Contains(Constants.AddressRequiredMessage, address.Line1.Errors);

            Type("ServiceAddressStreetAID", "12 Nowhere Rd");
            Type("ServiceAddressCityAID", "Everett");
            Type("ServiceAddressZipCodeAID", "98201");
            Tap("ServiceAddressValidateAID");
            // A complete address that is not served raises the not-found alert and leaves the
            // verified list empty.
            await Until(() => Alerts.Any(a => a.Contains("Not finding the address")), "the not-found alert");
            Assert.Empty(address.ServiceAddressItems);
        }

        [Fact]
        public async Task TypingAStreetSuggestsTheAddressesServedAndPickingOneFillsTheRest()
        {
            var address = await OpenServiceAddressAsTenantAsync();

            // A partial street is enough to bring up suggestions of served addresses, which appear
            // asynchronously.
            Type("ServiceAddressStreetAID", "1200 Map");

            await Until(() => address.IsAddressSuggestionsShowing, "the suggestions");
            Assert.Equal(new[] { "1200 Maple Ave, Everett, WA 98201", "1200 Maple Ave Unit B, Everett, WA 98201" }, address.ServiceAddressSuggestionList);
            // Setting the list's selected item on the main thread stands for a tap. Picking the
            // unit suggestion splits it into street, unit, city and zip.
            OnMain(() => Find<ListView>("ServiceAddressSuggestionsAID").SelectedItem = address.ServiceAddressSuggestionList[1]);
            Assert.Equal(("1200 Maple Ave", "Unit B", "Everett", "98201"), (address.Line1.Value, address.Line2.Value, address.City.Value, address.ZipCode.Value));
        }

        /// <summary>
        /// Each premise is refused for its own reason. Its message is looked up by key through
        /// Text, so the check follows the app's content rather than fixed wording.
        /// </summary>
        [Theory]
        [InlineData("950 Quarry Rd", "Monroe", "98272", "PremiseIneligibleMessageForStartService")]
        [InlineData("300 Birch Ave", "Marysville", "98270", "FraudExistsAtPremiseForStartServiceMessage")]
        public async Task APremiseThatCannotTakeANewStartStopsTheWizard(string street, string city, string zip, string message)
        {
            await ToInstallationsAsync("kim.hale", street, "", owner: false, city, zip);
            Tap("LeasedInstalltionButtonAutoId");
            await ToPersonalIdentifierAsync();
            Type("entPersonalIdentifier", "4321");
            Tap("btnPersonalIdentifierNext");

            await Until(() => Alerts.Any(a => a.Contains(Text(message))), message);
            // After a refusal, submit stays disabled and the wizard does not leave the identifier
            // page.
            Assert.False(ViewModel<StartServiceCreatePersonalIdentifierViewModel>().CanEnableSubmitButton);
            Assert.IsType<StartServiceCreatePersonalIdentifierPage>(Current);
        }

        [Fact]
        public async Task AWrongIdentifierTwiceEndsTheWizard()
        {
            await ToInstallationsAsync("kim.hale", "1200 Maple Ave", "", owner: false);
            Tap("LeasedInstalltionButtonAutoId");
            await ToPersonalIdentifierAsync();

            // The second tap resends the same wrong entry. After the second failure the wizard
            // ends and returns to Manage My Premises.
            Type("entPersonalIdentifier", "1111");
            Tap("btnPersonalIdentifierNext");
            await Until(() => Alerts.Any(a => a.Contains(Text("PIChallengeFirstTimeFailureMessage"))), "the first failure");
            Tap("btnPersonalIdentifierNext");
            await Until(() => Alerts.Any(a => a.Contains(Text("PIChallengeSecondTimeFailureMessage"))), "the second failure");

            await WaitFor<ManageMyPremisesPage>();
        }

        [Fact]
        public async Task AnIdentifierOnFileIsCheckedAsItsOwnKind()
        {
            // pat.rivera has a date of birth on file.
            await ToInstallationsAsync("pat.rivera", "1200 Maple Ave", "", owner: false);
            Tap("LeasedInstalltionButtonAutoId");
            await ToPersonalIdentifierAsync();
            // An identifier already on file is named by its kind, and the entry must then match
            // that kind.
            Assert.StartsWith("Date of birth", ViewModel<StartServiceCreatePersonalIdentifierViewModel>().FirstExistingPI);

            // The date of birth is entered as MM/dd/yyyy and accepted, so the wizard moves on to
            // the start date.
            Type("entPersonalIdentifier", "04/12/1980");
            Tap("btnPersonalIdentifierNext");

            await WaitFor<StartServiceStartDateRenewablePage>();
        }

        [Fact]
        public async Task ACustomerWithoutAnIdentifierPutsOneOnFileInItsFormat()
        {
            // sam.okafor has none on file.
            await ToInstallationsAsync("sam.okafor", "1200 Maple Ave", "", owner: false);
            Tap("LeasedInstalltionButtonAutoId");
            await ToPersonalIdentifierAsync();
            var identifier = ViewModel<StartServiceCreatePersonalIdentifierViewModel>();
            // With nothing on file, a new identifier is asked for, and the last four SSN digits
            // are the default kind.
            Assert.True(identifier.IsNewPersonalIdentifier);
            Assert.Equal("Last four of Social Security number", identifier.SelectedPersonalIdentifier);

            // Text that is not four digits raises the format alert before anything is stored for
            // the customer.
            Type("entPersonalIdentifier", "12a");
            Tap("btnPersonalIdentifierNext");
            await Until(() => Alerts.Any(a => a.Contains("last four digits")), "the format error");
            Assert.DoesNotContain(Store.PersonalIdentifiers, i => i.BpId == "1000000002");

            Type("entPersonalIdentifier", "5678");
            Tap("btnPersonalIdentifierNext");
            await WaitFor<StartServiceStartDateRenewablePage>();
            // The accepted entry is stored once, under its type code, with the digits as typed.
            Assert.Equal(("ZLAST4", "5678"), Store.PersonalIdentifiers.Where(i => i.BpId == "1000000002").Select(i => (i.IdentifierType, i.IdentifierNo)).Single());
        }

        [Fact]
        public async Task ADayNoCrewWorksIsReplacedByTheNextWorkday()
        {
            // Alerts are answered yes, so the invalid-date alert can be dismissed and the
            // replacement date applied.
            DesktopHost.AlertAnswer = args => true;
            await ToStartDateAsync("Unit B");
            var dates = ViewModel<StartServiceStartDateRenewableViewModel>();
            await Until(() => dates.InvalidDates != null, "the days no crew works");

            // Any seven consecutive days hold exactly one Saturday, so First always finds one.
            var saturday = Enumerable.Range(1, 7).Select(d => DateTime.Today.AddDays(d)).First(d => d.DayOfWeek == DayOfWeek.Saturday);
            PickDate("StartDateRenewablePickerAID", saturday);

            await Until(() => Alerts.Any(a => a.Contains("Invalid date")), "the invalid-date alert");
            // The selection moves to the first day after that Saturday that is not a no-work day.
            // For example, Sunday is skipped and Monday is taken unless it is a holiday.
            var workday = Enumerable.Range(1, 10).Select(d => saturday.AddDays(d)).First(d => !dates.InvalidDates.Contains(d));
            Assert.Equal(workday, dates.SelectedStartDate);
        }

        [Fact]
        public async Task TheFirstDayOpenIsTakenWhenNoOtherStartIsNear()
        {
            await ToStartDateAsync("");
            var dates = ViewModel<StartServiceStartDateRenewableViewModel>();
            // Once a day is preselected the form is valid. StartFromDate is the first open day,
            // and with no other start near, taking it must not raise the within-seven-days
            // warning.
            await Until(() => dates.IsFormValid, "the day chosen");

            PickDate("StartDateRenewablePickerAID", dates.StartFromDate);
            Tap("StartDateRenewableNextAID");

            await WaitFor<StartServiceMailingServiceNavigationPage>();
            Assert.DoesNotContain(Alerts, a => a.Contains("A request to start service within 7 days"));
        }

        [Fact]
        public async Task AnApplicationSavedForLaterIsListedResumedAndDeleted()
        {
            await ToStartDateAsync("");
            PickDate("StartDateRenewablePickerAID", StartDay);
            // Saving for later leaves the wizard for the manage-applications page with a success
            // alert.
            Tap("SaveForLaterAID");

            await WaitFor<ManageApplicationsPage>();
            var applications = ViewModel<ManageApplicationsViewModel>();
            // Two applications are expected: the one just saved and one the store already holds.
            await Until(() => applications.DisplayApplications?.Count == 2, "the saved applications");
            Assert.Contains(Alerts, a => a.Contains(App.SitecoreContent.PartialStartServiceApplicationItem.SaveSuccessText));
            var saved = applications.DisplayApplications.First();
            // With no unit, the address string keeps an empty gap between street and city. The
            // last update shows as today.
            Assert.Equal(("1200 Maple Ave  Everett 98201", DateTime.Today.ToString("MM/dd/yyyy")), (saved.AddressString, saved.LastUpdatedFormatedString));
            // The draft is found by its premise and keeps the chosen start date, compared as a
            // date without time.
            Assert.Equal(StartDay, ((DateTime)Store.Drafts.Single(d => d.PremiseId == 7000000101).Application["StartDate"]).Date);

            // Resuming restores the address and date into the start-service manager; the picker's
            // selection loads asynchronously afterwards.
            OnMain(() => applications.TapResumeToApplication.Execute(saved));
            await WaitFor<StartServiceStartDateRenewablePage>();
            Assert.Equal(("1200 Maple Ave", StartDay), (StartServiceManager.Instance.ServiceAddress.Address, StartServiceManager.Instance.StartDate));
            await Until(() => ViewModel<StartServiceStartDateRenewableViewModel>().SelectedStartDate == StartDay, "the saved start date");

            // Popping back reloads the list, so its count is awaited again before deleting.
            OnMain(() => Current.Navigation.PopAsync());
            await WaitFor<ManageApplicationsPage>();
            await Until(() => applications.DisplayApplications?.Count == 2, "the saved applications");
            DesktopHost.AlertAnswer = args => true;
            // The delete is confirmed through the alert answer; afterwards only the draft the
            // store held beforehand remains.
            OnMain(() => applications.TapDeleteApplication.Execute(applications.DisplayApplications.First()));
            await Until(() => Alerts.Any(a => a.Contains(App.SitecoreContent.PartialStartServiceApplicationItem.DeleteSuccessText)), "the deleted alert");
            await Until(() => applications.DisplayApplications?.Count == 1, "the application left");
            Assert.Equal("6f1c2d0e9b7a4c55a1e0c3d2b4f5a6e7", Store.Drafts.Single().ApplicationId);
        }

        [Fact]
        public async Task AnApplicationBegunOnTheWebsiteContinuesThere()
        {
            await SignInAsync("kim.hale");
            Tap("MyAccount_AutoId");
            await WaitFor<MyAccountPage>();
            Tap("ManageApplications_AutoId");
            await WaitFor<ManageApplicationsPage>();
            var applications = ViewModel<ManageApplicationsViewModel>();
            await Until(() => applications.DisplayApplications?.Count == 1, "the saved application");

            // An application begun on the website is not resumed in the wizard but opened in a web
            // view.
            OnMain(() => applications.TapResumeToApplication.Execute(applications.DisplayApplications.Single()));

            await WaitFor<OpenSavedApplicationWebPage>();
            // The web view's source is generated HTML containing a form that posts to the site's
            // authentication redirect.
            var html = DesktopHost.Run(() => ((HtmlWebViewSource)Find<WebView>("OpenSavedApplication_WebView_AID").Source).Html);
            Assert.Contains("action=\"https://localhost:5443/api/DalsalinAuthentication/jwtAuthRedirect\"", html);
            // The regex collects each input's name and value. HTML-decoding turns the encoded
            // ampersand in relativePath back into a plain one, so it compares with the expected
            // path.
            var fields = System.Text.RegularExpressions.Regex.Matches(html, "name=\"(\\w+)\" value=\"([^\"]*)\"")
                .ToDictionary(m => m.Groups[1].Value, m => System.Net.WebUtility.HtmlDecode(m.Groups[2].Value));
            Assert.Equal(("7000000105", "/api/CustomerService/GetDraftApplicationDetails?premiseId=7000000105&doRedirect=true"), (fields["premiseId"], fields["relativePath"]));

            // What the web view does with the page: post its form, follow the website's redirect.
            using (var web = new HttpClient())
            {
                // HttpClient follows redirects by default, so the final page is the website's
                // continue page for that draft.
                var page = await web.PostAsync("https://localhost:5443/api/DalsalinAuthentication/jwtAuthRedirect", new FormUrlEncodedContent(fields));
                Assert.Equal(System.Net.HttpStatusCode.OK, page.StatusCode);
                Assert.Contains("615 Cascade View Dr Snohomish is ready to continue", await page.Content.ReadAsStringAsync());
            }
        }

        /// <summary>Kim starts service from Manage My Service as a tenant: the service address page.</summary>
        private async Task<StartServiceServiceAddressViewModel> OpenServiceAddressAsTenantAsync()
        {
            // Signs in and opens Manage My Premises for the customer, then takes the tenant route
            // to the service address page.
            await OpenPremisesAsync("kim.hale");
            Tap("ServiceLocation_AutoId");
            await WaitFor<TenantOwnerPage>();
            Tap("grdTenant_AutoId");
            Tap("btnTenantOwnerNext_AutoId");
            await WaitFor<StartServiceServiceAddressPage>();
            return ViewModel<StartServiceServiceAddressViewModel>();
        }

        /// <summary>Signs in, starts service from Manage My Service and finds the address, up to its installations.</summary>
        private async Task ToInstallationsAsync(string username, string street, string unit, bool owner, string city = "Everett", string zip = "98201")
        {
            // City and zip default to a served area, so most callers give only street and unit.
            await OpenPremisesAsync(username);
            Tap("ServiceLocation_AutoId");
            await WaitFor<TenantOwnerPage>();
            Tap(owner ? "grdOwner_AutoId" : "grdTenant_AutoId");
            Tap("btnTenantOwnerNext_AutoId");
            await WaitFor<StartServiceServiceAddressPage>();
            Type("ServiceAddressStreetAID", street);
            Type("ServiceAddressCityAID", city);
            Type("ServiceAddressZipCodeAID", zip);
            Tap("ServiceAddressValidateAID");
            await Until(() => ViewModel<StartServiceServiceAddressViewModel>().ServiceAddressItems.Count > 0, "the addresses found");
            // A null second address line counts as empty, so an empty unit picks the row for the
            // building itself.
            TapRow<FormattedServiceAddress>("ServiceAddressVerifiedListAID", a => (a.ServiceAddressInfo.Address2 ?? "") == unit);
            Tap("ServiceAddressNextAID");
            await WaitFor<LeasedServicesInstallationPage>();
            // Installations load after the page appears, so the offered list is awaited before
            // callers check or tap it.
            await Until(() => ViewModel<LeasedServicesInstallationViewModel>().Installations.Count > 0, "the installations");
        }

        /// <summary>kim.hale, as a tenant at 1200 Maple Ave (or a unit there), up to choosing the start date.</summary>
        private async Task ToStartDateAsync(string unit)
        {
            await ToInstallationsAsync("kim.hale", "1200 Maple Ave", unit, owner: false);
            // As a tenant there is no lease-terms page, so the customer information page follows
            // the installations.
            Tap("LeasedInstalltionButtonAutoId");
            await ToPersonalIdentifierAsync();
            Type("entPersonalIdentifier", "4321");
            Tap("btnPersonalIdentifierNext");
            await WaitFor<StartServiceStartDateRenewablePage>();
        }

        /// <summary>From the installations, past the customer's information as their profile has it, to the identifier.</summary>
        private async Task ToPersonalIdentifierAsync()
        {
            await WaitFor<StartServiceLeasedServicesCustomerInformationPage>();
            // Next enables only once the profile's contact details have filled the page.
            await Until(() => ViewModel<StartServiceLeasedServicesCustomerInformationViewModel>().CanEnableSubmitButton, "the profile's contact details");
            Tap("LeasedCustomerInfoNextAID");
            await WaitFor<StartServiceCreatePersonalIdentifierPage>();
            // The page asks for either a new identifier or one on file; either flag shows it is
            // ready for input.
            await Until(() => ViewModel<StartServiceCreatePersonalIdentifierViewModel>().IsNewPersonalIdentifier
                || ViewModel<StartServiceCreatePersonalIdentifierViewModel>().IsExisitngPersonalIdentifier, "the identifier asked for");
        }
    }
}
