/*
 * Lets the user pick a new start-of-service date between ChangeStartServiceDateFrom and
 * ChangeStartServiceDateTo and submit it for AccountNumber. OnLoadInitializerAsync clears earlier
 * state, then SetValidDateRangeAsync lists every day in the range and may remove days the customer
 * service reports as invalid. The remaining days become MM/dd/yyyy strings in Date, and
 * SetDefaultDate picks a starting selection. SyncDates copies the selection into VerifiedDate and
 * revalidates it, which drives IsFormValid and so whether SubmitCommand can run. Submitting
 * compares the selection with ExistingDate, calls ChangeMoveInAsync and opens the confirmation
 * page on success. The range, PremiseID, AccountNumber and ExistingDate are read from properties
 * the caller sets.
 */
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Views;

namespace DALSALIN.Mobile.ViewModels
{
    public class StartDateChangeViewModel : ExtendedViewModelBase
    {
        #region Constructor

        private ICustomerService customerService;
        private string accountNumber;
        private List<DateTime> inValidDates;
        private List<string> date;
        private string currentDate;
        private string existingDate;
        private DateTime changeStartServiceDateFrom;
        private DateTime changeStartServiceDateTo;
        private bool isDatePickerVisible;
        private bool isFormValid;
        private IInstallationService installationService;
        private DateTime selectedStartDate;
        /// <summary>
        /// Holds the selected date as text for validation. SyncDates replaces this object with a
        /// new one that has no rules, so ValidateForm adds the not-empty rule again when the list
        /// is empty.
        /// </summary>
        private ValidatableObject<string> verifiedDate = new ValidatableObject<string>();
        /// <summary>
        /// Set when loading the valid range fails and cleared at the start of each load. While it
        /// is true, the IsFormValid setter stores false whatever it is given, so submitting stays
        /// disabled.
        /// </summary>
        private bool isExceptionCatched;

        public StartDateChangeViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            ICustomerService customerService,
            IInstallationService installationService)
            : base(navigationService, dialogService)
        {

            this.navigationService = navigationService;
            this.customerService = customerService;
            this.installationService = installationService;

            // The submit button is enabled only while IsFormValid is true. The IsFormValid setter
            // calls ChangeCanExecute so the button is re-checked on every change.
            SubmitCommand = new Command<string>(async (obj) => await NavigateChangeDateConfirmationScreenAsync(obj), args => IsFormValid);
            SelectDateCommand = new Command<View>(FocusDatePicker);
            // Runs after the picker reports a choice, so VerifiedDate and the form state follow
            // the newly selected date.
            DateSelectedCommand = new Command(SyncDates);
            this.verifiedDate.Validations.Add(new IsNotNullOrEmptyRule<string>());
        }

        public ICommand SubmitCommand { get; set; }

        public ICommand SelectDateCommand { get; set; }
        public ICommand DateSelectedCommand { get; set; }

        #endregion

        #region Properties
        /// <summary>
        /// Property for the date picker visibility
        /// </summary>
        public bool IsDatePickerVisible
        {
            get => isDatePickerVisible;
            set
            {
                Set(ref isDatePickerVisible, value);
            }
        }

        /// <summary>
        /// Property for Is Form Valid
        /// </summary>
        public bool IsFormValid
        {
            get => isFormValid;
            set
            {
                // A failed range load overrides any validation result.
                if (isExceptionCatched)
                {
                    Set(ref isFormValid, false);
                }
                else
                {
                    Set(ref isFormValid, value);
                }
                (SubmitCommand as Command).ChangeCanExecute();
            }
        }

        /// <summary>
        /// Property to fetch AccountNumber
        /// </summary>
        public string AccountNumber
        {
            get => accountNumber;
            set
            {
                Set(ref accountNumber, value);
            }
        }

        public ValidatableObject<string> VerifiedDate
        {
            get => verifiedDate;
            set
            {
                Set(ref verifiedDate, value);
                RaisePropertyChanged(() => this.VerifiedDate);
            }
        }

        /// <summary>
        /// Property to store the list of invalid dates
        /// </summary>
        public List<DateTime> InValidDates
        {
            get => inValidDates;
            set
            {
                Set(ref inValidDates, value);
            }
        }

        /// <summary>
        /// Property to store the list of valid dates
        /// </summary>
        public List<string> Date
        {
            get => date;
            set
            {
                Set(ref date, value);
            }
        }

        /// <summary>
        /// Property to store the selcted date
        /// </summary>
        public string CurrentDate
        {
            get => currentDate;
            set
            {
                Set(ref currentDate, value);
            }
        }

        /// <summary>
        /// Property to store the exsiting selcted date
        /// </summary>
        public string ExistingDate
        {
            get => existingDate;
            set
            {
                Set(ref existingDate, value);
            }
        }

        /// <summary>
        /// Property of from range
        /// </summary>
        public DateTime ChangeStartServiceDateFrom
        {
            get => changeStartServiceDateFrom;
            set
            {
                Set(ref changeStartServiceDateFrom, value);
            }
        }

        /// <summary>
        /// Property of to range
        /// </summary>
        public DateTime ChangeStartServiceDateTo
        {
            get => changeStartServiceDateTo;
            set
            {
                Set(ref changeStartServiceDateTo, value);
            }
        }
        public long PremiseID { get; set; }
        /// <summary>
        /// A date found in InValidDates (compared by day only) is never stored. Instead, the setter
        /// moves forward to the next free day up to ChangeStartServiceDateTo, or falls back to the
        /// first entry of Date. For example, with invalid days 5 and 6 and the range ending on day
        /// 10, choosing day 5 selects day 7. An invalid MinValue is ignored without changing
        /// anything.
        /// </summary>
        public DateTime SelectedStartDate
        {

            get => selectedStartDate;
            set
            {
                try
                {

                    var IsInvalid = false;
                    if (InValidDates != null)
                    {
                        foreach (DateTime invalidDate in InValidDates)
                        {
                            if (invalidDate.Date.CompareTo(value.Date) == 0)
                            {
                                IsInvalid = true;
                                break;
                            }
                        }

                    }


                    if (!IsInvalid)
                    {

                        Set(ref selectedStartDate, value);
                    }

                    else if (value != DateTime.MinValue)
                    {

                        var IsValueSet = false;


                        if (Date != null && Date.Count > 0)
                        {
                            for (var currentdate = value.Date; currentdate <= ChangeStartServiceDateTo.Date; currentdate = currentdate.AddDays(1))
                            {
                                // Find returns default(DateTime), which is MinValue, when nothing
                                // matches, so MinValue here means currentdate is not in the
                                // invalid list.
                                if (InValidDates.Find(date => date.Date == currentdate) == DateTime.MinValue)
                                {
                                    // Setting MinValue first means the next Set sees a change and
                                    // raises PropertyChanged even when the corrected date equals
                                    // the stored one. This pushes the bound picker back off the
                                    // rejected day.
                                    Set(ref selectedStartDate, DateTime.MinValue);
                                    Set(ref selectedStartDate, currentdate);
                                    IsValueSet = true;
                                    break;
                                }
                            }
                            if (!IsValueSet)
                            {

                                Set(ref selectedStartDate, DateTime.MinValue);
                                // No free day remains up to the range end, so the earliest entry
                                // in the valid list is used. Date holds en-US MM/dd/yyyy strings.
                                Set(ref selectedStartDate, DateTime.ParseExact(Date[0].Trim(), "MM/dd/yyyy", new CultureInfo("en-US")));
                            }
                        }
                        else
                        {

                            Set(ref selectedStartDate, DateTime.MinValue);
                        }

                        // The alert is not awaited, so the setter returns at once while the dialog
                        // shows.
                        ShowAlertDialog("Invalid date", "").ConfigureAwait(false);

                    }
                }
                catch (Exception)
                {
                    // Any failure, such as an unparsable Date entry, leaves no selection.
                    Set(ref selectedStartDate, DateTime.MinValue);

                }

            }
        }

        /// <summary>
        /// Validates VerifiedDate and stores the result through IsFormValid, which may force it to
        /// false after a failed load. The return value is that possibly overridden flag.
        /// </summary>
        bool ValidateForm()
        {
            if (verifiedDate.Validations.Count == 0)
            {
                verifiedDate.Validations.Add(new IsNotNullOrEmptyRule<string>());
            }

            IsFormValid = verifiedDate.Validate();

            return IsFormValid;
        }

        /// <summary>
        /// Chooses the starting selection. It starts from today, which the setter may shift off an
        /// invalid day. If the first valid date is today or later, the range start moves to that
        /// date and that date is selected. For example, with today 03/01 and Date[0] "03/04/…",
        /// From becomes 03/04 and 03/04 is selected. With an empty Date list, today stays selected.
        /// </summary>
        public void SetDefaultDate()
        {

            try
            {

                SelectedStartDate = DateTime.Today;


                if (Date != null && Date.Count > 0)
                {

                    if (DateTime.Today > DateTime.ParseExact(Date[0].Trim(), "MM/dd/yyyy", new CultureInfo("en-US")).Date)
                    {
                        SelectedStartDate = DateTime.Today;
                    }
                    else
                    {
                        ChangeStartServiceDateFrom = DateTime.ParseExact(Date[0].Trim(), "MM/dd/yyyy", new CultureInfo("en-US"));
                        SelectedStartDate = DateTime.ParseExact(Date[0].Trim(), "MM/dd/yyyy", new CultureInfo("en-US"));
                    }
                }

            }
            catch (Exception ex)
            {

                App.Telemetry.Error(ex, GetType(), nameof(SetDefaultDate));
            }
            finally
            {
                // Runs even after a parse failure, so VerifiedDate and IsFormValid always match
                // whatever selection ended up stored.
                SyncDates();
            }

        }

        /// <summary>
        /// Reset must come first so that invalid dates from an earlier load do not affect the new
        /// range.
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = true)
        {
            ResetContent();

            await SetValidDateRangeAsync();
        }

        public void ResetContent()
        {
            try
            {
                InValidDates = null;
                Date = new List<string>();
                // InValidDates was cleared just before this, so the setter stores MinValue
                // directly.
                SelectedStartDate = DateTime.MinValue;

            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ResetContent));
            }
        }

        /// <summary>
        /// The days are filtered against the service only when the premise has at least one
        /// installation with a non-empty DisconnectStatus. Otherwise every day in the range stays
        /// valid. When offline, the method returns early without setting Date, but the finally
        /// block still runs SetDefaultDate.
        /// </summary>
        private async Task SetValidDateRangeAsync()
        {
            try
            {
                isExceptionCatched = false;
                IsActivityInProgress = true;

                // The ternary maps IsConnected to one of two resource strings and compares the
                // result with the not-connected string.
                if (AppResources.NetworkNotConnected == (App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected
                    ? AppResources.NetworkConnected : AppResources.NetworkNotConnected))
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                var daylist = new DateRange(ChangeStartServiceDateFrom, ChangeStartServiceDateTo).GetDateRange().ToList();
                var tempList = daylist.ToList();

                var premiseInstallations = await installationService.GetPremiseInstallations(PremiseID, false);
                // A null premise result or a null Installations list gives null here, which skips
                // the invalid-date lookup.
                var disconnectedInstallations = premiseInstallations?.Installations?.Where(p => !string.IsNullOrEmpty(p.DisconnectStatus)).ToList();
                if (disconnectedInstallations != null && disconnectedInstallations.Count > 0)
                {
                    InValidDates = await GetInvalidDateAsync(ChangeStartServiceDateFrom,
                                                                ChangeStartServiceDateTo);

                    List<DateTime> inValidDaylist = InValidDates.ToList();

                    if (inValidDaylist != null)
                    {
                        foreach (DateTime invalidDate in inValidDaylist)
                        {
                            // Days are matched by date part only, and one matching day is removed
                            // for each invalid date.
                            var result = daylist.Where(x => x.Date == invalidDate.Date).ToList();
                            if (result.Count() > 0)
                            {
                                daylist.Remove(result.First());
                            }
                        }
                    }
                }

                // Formatting uses en-US so that the ParseExact calls elsewhere, which use the same
                // pattern and culture, read these strings back.
                Date =
                    daylist.Select(x => x.Date.ToString("MM/dd/yyyy", new CultureInfo("en-US")))
                        .ToList();

                daylist = null;
            }
            catch (Exception ex)
            {
                // The form stays disabled until a later load succeeds. The dialog call is not
                // awaited, so telemetry is logged without waiting for it.
                isExceptionCatched = true;
                ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");

                App.Telemetry.Error(ex, GetType(), nameof(SetValidDateRangeAsync));
            }
            finally
            {
                // Runs on every path, including the offline return and failures, so a default
                // selection and validation state are always set.
                SetDefaultDate();
                IsActivityInProgress = false;
            }
        }

        public async Task<List<DateTime>> GetInvalidDateAsync(DateTime fromDate, DateTime toDate)
        {
            return await customerService.GetInvalidServiceDatesAsync(fromDate, toDate, true);

        }

        public async void FocusDatePicker(View view)
        {
            view.Focus();
        }

        /// <summary>
        /// The new VerifiedDate uses the current culture's date separator because no culture is
        /// passed. A MinValue selection still produces a non-empty string.
        /// </summary>
        private async void SyncDates()
        {

            VerifiedDate = new ValidatableObject<string>() { Value = SelectedStartDate.ToString("MM/dd/yyyy") };

            ValidateForm();
        }
        /// <summary>
        /// The date is submitted only when a date is selected and it differs from ExistingDate,
        /// which is parsed as en-US MM/dd/yyyy. A null or malformed ExistingDate throws and ends in
        /// the generic error branch. Authentication and HTTP errors passed up by
        /// ChangeStartServiceDateAsync show the server message when one is present.
        /// </summary>
        public async Task NavigateChangeDateConfirmationScreenAsync(string selectedDate)
        {
            {
                IsActivityInProgress = true;
                try
                {
                    if (SelectedStartDate.Date != DateTime.MinValue
                            && SelectedStartDate.Date != DateTime.ParseExact(ExistingDate.Trim(), "MM/dd/yyyy", new CultureInfo("en-US")).Date)
                    {
                        await ChangeStartServiceDateAsync(SelectedStartDate);
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await ShowAlertDialog("The new date is same as old date.", "");
                    }
                }
                catch (ServiceAuthenticationException ex)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(ex?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.", "");
                }
                catch (HttpRequestExceptionEx httpRequestExceptionEx)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(httpRequestExceptionEx?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", "");
                }
                catch (Exception ex)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                    App.Telemetry.Error(ex, GetType(), nameof(NavigateChangeDateConfirmationScreenAsync));
                }
                finally
                {
                    IsActivityInProgress = false;
                }
            }
        }

        /// <summary>
        /// Sends the new date through ChangeMoveInAsync with the stored auth token. On success, the
        /// confirmation page receives VerifiedDate.Value, not this parameter. The exception filter
        /// lets authentication and HttpRequestExceptionEx errors reach the caller, and every other
        /// error is handled here.
        /// </summary>
        public async Task ChangeStartServiceDateAsync(DateTime currentDate)
        {
            try
            {

                if (AppResources.NetworkNotConnected == (App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected
                    ? AppResources.NetworkConnected : AppResources.NetworkNotConnected))
                { await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter); return; }

                var response = await customerService.ChangeMoveInAsync(App.Locator.CredentialsService.AuthToken, AccountNumber, currentDate);

                if (response.success)
                {

                    await navigationService.NavigateToAsync("ChangeStartServiceDateConfirmationPage", VerifiedDate.Value);
                }
                else
                {

                    await ShowAlertDialog(response.statusMessage, "Failed To Change");
                }

            }
            catch (Exception ex) when (!(ex is ServiceAuthenticationException) && !(ex is HttpRequestExceptionEx))
            {

                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "");
                App.Telemetry.Error(ex, GetType(), nameof(ChangeStartServiceDateAsync));
            }
        }
        #endregion
    }
}
