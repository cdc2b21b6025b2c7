/*
 * Drives the start-service step where the customer picks a service start date and optional carbon
 * balance, green power and solar purchase amounts. OnLoadAsync narrows the allowed date window
 * from the active installations held in StartServiceManager. It asks the customer service for
 * blocked dates when an installation has a disconnect status, then picks a default date. The
 * SelectedStartDate setter replaces blocked dates and drives the Next button, and SyncDates
 * revalidates the form. OnDoneAsync enforces the terms-and-conditions gates, writes the choices
 * back to StartServiceManager, checks for a prior move-in, then moves on or saves a draft.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class StartServiceStartDateRenewableViewModel : ExtendedViewModelBase
    {
        #region Commands
        public ICommand SubmitStartDateAndRenewable { get; set; }
        public ICommand SaveForLaterCommand { get; set; }
        public ICommand TermsAndConditionsLinkCommand { get; set; }
        public ICommand DateSelectedCommand { get; set; }
        public ICommand SelectDateCommand { get; set; }
        /// <summary>
        /// These three clear commands are expression-bodied, so each read of the property builds a
        /// new Command instance.
        /// </summary>
        public ICommand ClearSelectedCarbonBalanceCommand => new Command(ClearSelectedCarbonBalance);
        public ICommand ClearSelectedGreenPowerCommand => new Command(ClearSelectedGreenPower);
        public ICommand ClearSelectedSolarPowerCommand => new Command(ClearSelectedSolarPower);
        #endregion
        #region Variables
        private DateTime startFromDate;
        private DateTime startToDate;
        private DateTime selectedStartDate;
        /// <summary>
        /// Days the customer may start on, as MM/dd/yyyy strings in en-US format, built by
        /// ValidateDateForStartDateRenewableAsync.
        /// </summary>
        private List<string> validStartDates;
        private bool isFormValid;
        /// <summary>
        /// Set when date validation throws; while true, the IsFormValid setter forces the form
        /// invalid whatever value is assigned.
        /// </summary>
        private bool isExceptionCatched;
        private PartialStartServiceApplicationItem sitecoreContent;
        private ICustomerService customerService;
        private List<string> purchaseAmountForCarbonBalance;
        private string selectedPurchaseAmountForCarbonBalance;
        private int _selectedIndexPurchaseAmountForCarbonBalance;
        private List<string> purchaseAmountForGreenPower;
        private string selectedPurchaseAmountForGreenPower;
        private int _selectedIndexPurchaseAmountForGreenPower;
        private List<string> purchaseAmountForSolarPower;
        private string selectedPurchaseAmountForSolarPower;
        private int _selectedIndexPurchaseAmountForSolarPower;
        private bool isCarbonTC;
        private bool isGreenSolarHouseTC;
        private bool isCarbonBalanceVisible;
        private bool isSolarPowerVisible;
        private bool isNextButtonEnabled;
        private List<string> validDateToStartDateAndRenewable;
        /// <summary>
        /// Stays null until the service is queried for blocked dates, which happens only when some
        /// installation has a disconnect status.
        /// </summary>
        private List<DateTime> invalidDates;
        private bool canVisisbleTermsAndConditionsPopup;
        private TermsAndConditionsType currentTermsAndConditionsType;
        private string termsAndConditionsMessage;
        private string termsAndConditionsTitle;
        /// <summary>
        /// Assigned in the SelectedStartDate setter's finally block with whatever date ended up
        /// stored.
        /// </summary>
        private DateTime previousSelectedStartDate;
        /// <summary>
        /// Starts with an IsNotNullOrEmptyRule added in the constructor; SyncDates replaces this
        /// object with a new one holding the formatted date.
        /// </summary>
        private ValidatableObject<string> verifiedStartDate = new ValidatableObject<string>();

        private bool _isClearCarbonBalanceVisible;
        private bool _isClearGreenPowerVisible;
        private bool _isClearSolarPowerVisible;

        #endregion

        #region Public Properties

         public PartialStartServiceApplicationItem SitecoreContent
        {
            get => sitecoreContent;
            set => Set(ref sitecoreContent, value);
        }
        public List<string> ValidStartDates
        {
            get => validStartDates;
            set => Set(ref validStartDates, value);
        }
        public bool IsFormValid
        {
            get => isFormValid;
            set
            {
                // A caught validation exception overrides any true value, so the submit button
                // stays disabled until ValidateDateForStartDateRenewableAsync succeeds again.
                if (isExceptionCatched)
                    Set(ref isFormValid, false);
                else
                    Set(ref isFormValid, value);
                ((Command)SubmitStartDateAndRenewable).ChangeCanExecute();
            }
        }
        public ValidatableObject<string> VerifiedStartDate
        {
            get => verifiedStartDate;
            set => Set(ref verifiedStartDate, value);
        }

        public List<string> PurchaseAmountForCarbonBalance
        {
            get => purchaseAmountForCarbonBalance;
            set => Set(ref purchaseAmountForCarbonBalance, value);
        }
        public string SelectedPurchaseAmountForCarbonBalance
        {
            get => selectedPurchaseAmountForCarbonBalance;
            set
            {
                Set(ref selectedPurchaseAmountForCarbonBalance, value);
                // Shows the clear button only while an amount is chosen; a null, empty or
                // whitespace value hides it.
                IsClearCarbonBalanceVisible = !string.IsNullOrWhiteSpace(selectedPurchaseAmountForCarbonBalance);

            }
        }
        public int SelectedIndexPurchaseAmountForCarbonBalance
        {
            get => _selectedIndexPurchaseAmountForCarbonBalance;
            // An index of -1 means no item is selected in a Xamarin.Forms Picker; the clear
            // commands rely on this.
            set => Set(ref _selectedIndexPurchaseAmountForCarbonBalance, value);
        }


        public List<string> PurchaseAmountForGreenPower
        {
            get => purchaseAmountForGreenPower;
            set => Set(ref purchaseAmountForGreenPower, value);
        }
        public string SelectedPurchaseAmountForGreenPower
        {
            get => selectedPurchaseAmountForGreenPower;
            set
            {
                Set(ref selectedPurchaseAmountForGreenPower, value);
                IsClearGreenPowerVisible = !string.IsNullOrWhiteSpace(selectedPurchaseAmountForGreenPower);
            }
        }
        public int SelectedIndexPurchaseAmountForGreenPower
        {
            get => _selectedIndexPurchaseAmountForGreenPower;
            set => Set(ref _selectedIndexPurchaseAmountForGreenPower, value);
        }


        public List<string> PurchaseAmountForSolarPower
        {
            get => purchaseAmountForSolarPower;
            set => Set(ref purchaseAmountForSolarPower, value);
        }
        public string SelectedPurchaseAmountForSolarPower
        {
            get => selectedPurchaseAmountForSolarPower;
            set
            {
                Set(ref selectedPurchaseAmountForSolarPower, value);
                IsClearSolarPowerVisible = !string.IsNullOrWhiteSpace(selectedPurchaseAmountForSolarPower);
            }
        }
        public int SelectedIndexPurchaseAmountForSolarPower
        {
            get => _selectedIndexPurchaseAmountForSolarPower;
            set => Set(ref _selectedIndexPurchaseAmountForSolarPower, value);
        }

        public bool IsCarbonTC
        {
            get => isCarbonTC;
            set => Set(ref isCarbonTC, value);
        }
        public bool IsGreenSolarHouseTC
        {
            get => isGreenSolarHouseTC;
            set => Set(ref isGreenSolarHouseTC, value);
        }
        public bool IsCarbonBalanceVisible
        {
            get => isCarbonBalanceVisible;
            set => Set(ref isCarbonBalanceVisible, value);
        }
        public bool IsSolarPowerVisible
        {
            get => isSolarPowerVisible;
            set => Set(ref isSolarPowerVisible, value);
        }
        public bool IsNextButtonEnabled
        {
            get => isNextButtonEnabled;
            set => Set(ref isNextButtonEnabled, value);
        }

        public List<string> ValidDateToStartDateAndRenewable
        {
            get => validDateToStartDateAndRenewable;
            set => Set(ref validDateToStartDateAndRenewable, value);
        }

        public List<DateTime> InvalidDates
        {
            get => invalidDates;
            set => Set(ref invalidDates, value);
        }

        public bool CanVisisbleTermsAndConditionsPopup
        {
            get => canVisisbleTermsAndConditionsPopup;
            set => Set(ref canVisisbleTermsAndConditionsPopup, value);
        }

        public TermsAndConditionsType CurrentTermsAndConditionsType
        {
            get => currentTermsAndConditionsType;
            set { Set(ref currentTermsAndConditionsType, value); }
        }

        public string TermsAndConditionsMessage
        {
            get => termsAndConditionsMessage;
            set => Set(ref termsAndConditionsMessage, value);
        }

        public string TermsAndConditionsTitle
        {
            get => termsAndConditionsTitle;
            set => Set(ref termsAndConditionsTitle, value);
        }

        public DateTime StartFromDate
        {
            get => startFromDate;
            set => Set(ref startFromDate, value);
        }
        public DateTime StartToDate
        {
            get => startToDate;
            set => Set(ref startToDate, value);
        }

        /// <summary>
        /// Stores the date the customer picked, unless it is blocked; in that case it moves forward
        /// to the next open day or falls back to the first valid day. It also works out whether the
        /// Next button is enabled.
        /// </summary>
        public DateTime SelectedStartDate
        {
            get => selectedStartDate;
            set
            {
                try
                {
                    bool IsInvalidDate = false;
                    if (InvalidDates != null)
                    {
                        foreach (var item in InvalidDates)
                        {
                            // Only the calendar day is compared, so a blocked date matches
                            // whatever time of day the picker supplies.
                            if (item.Date.CompareTo(value.Date) == 0)
                            {
                                IsInvalidDate = true;
                                break;
                            }
                        }
                    }

                    if (!IsInvalidDate)
                    {
                        Set(ref selectedStartDate, value);  
                    }
                    else
                    {
                        // MinValue is the reset value used by ResetContent and the catch block, so
                        // it is neither corrected nor reported as invalid.
                        if (value != DateTime.MinValue)
                        {
                            bool dateMatched = false;
                            if (ValidDateToStartDateAndRenewable != null && ValidDateToStartDateAndRenewable.Count > 0)
                            {

                               
                                // Walks forward day by day up to StartToDate. For example, if June
                                // 3 is picked and June 3 and 4 are blocked, June 5 is stored.
                                for (DateTime date = value.Date; date <= StartToDate.Date; date = date.AddDays(1))
                                {
                                    // List.Find returns default(DateTime), which is MinValue, when
                                    // no blocked entry matches, so this test means the day is
                                    // open.
                                    if (InvalidDates.Find(date1 => date1.Date == date) == DateTime.MinValue)
                                    {
                                        // Setting MinValue first means the next Set sees a
                                        // different old value, so a change is raised and the bound
                                        // picker is updated even when the corrected date equals
                                        // the previous one.
                                        Set(ref selectedStartDate, DateTime.MinValue);
                                        Set(ref selectedStartDate, date);
                                        dateMatched = true;
                                        break;
                                    }
                                }

                                if (!dateMatched)
                                {
                                    Set(ref selectedStartDate, DateTime.MinValue);
                                    // The strings were written as MM/dd/yyyy in en-US, so parsing
                                    // with the same culture reads month and day back in the right
                                    // order.
                                    Set(ref selectedStartDate, DateTime.Parse(ValidDateToStartDateAndRenewable[0], new CultureInfo("en-US")));
                                }

                            }
                            else
                            {
                                Set(ref selectedStartDate, DateTime.MinValue);
                            }

                            // The alert is started without awaiting because a property setter
                            // cannot await; the setter finishes before the dialog closes.
                            ShowAlertDialog("Invalid date", "", "", null).ConfigureAwait(false);
                        }
                    }

                    //Change the color of the "Next" button depending on the selection
                    if (value != DateTime.MinValue && ValidDateToStartDateAndRenewable != null 
                        && ValidDateToStartDateAndRenewable.Count > 0 && StartToDate != DateTime.MinValue
                        && StartFromDate != DateTime.MinValue)
                    {
                        IsNextButtonEnabled = true;                            
                    }
                    else
                    {
                        IsNextButtonEnabled = false;
                    }
                }
                catch
                {
                    // Any exception while checking resets the stored date, which leaves Next in
                    // whatever state was set before the exception.
                    Set(ref selectedStartDate, DateTime.MinValue);
                }
                finally
                {
                    previousSelectedStartDate = SelectedStartDate;
                }
            }
        }
        public bool IsClearCarbonBalanceVisible
        {
            get => _isClearCarbonBalanceVisible;
            set => Set(ref _isClearCarbonBalanceVisible, value);
        }
        public bool IsClearGreenPowerVisible
        {
            get => _isClearGreenPowerVisible;
            set => Set(ref _isClearGreenPowerVisible, value);
        }
        public bool IsClearSolarPowerVisible
        {
            get => _isClearSolarPowerVisible;
            set => Set(ref _isClearSolarPowerVisible, value);
        }
        #endregion

        /// <summary>
        /// Clearing works only through the picker index; -1 removes the selection in the bound
        /// picker.
        /// </summary>
        private void ClearSelectedCarbonBalance()
        {
            SelectedIndexPurchaseAmountForCarbonBalance = -1;
        }

        private void ClearSelectedGreenPower()
        {
            SelectedIndexPurchaseAmountForGreenPower = -1;
        }

        private void ClearSelectedSolarPower()
        {
            SelectedIndexPurchaseAmountForSolarPower = -1;
        }

        #region Constructor
        /// <summary>
        /// Wires the commands and loads the option lists and content. Dates are not set here; they
        /// come from OnLoadAsync, so the date logic has no data until that runs.
        /// </summary>
        public StartServiceStartDateRenewableViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService
            , ICustomerService customerService) : base(navigationService, dialogService)
        {
            this.customerService = customerService;
            // Content comes from the app-wide store and is null when that store or its item is
            // missing.
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
            // The submit command can run only while IsFormValid is true, so it is re-queried
            // whenever the IsFormValid setter runs.
            SubmitStartDateAndRenewable = new Command(async () => await SubmitStartDateAndRenewableFormAsync(),()=> IsFormValid);
            SaveForLaterCommand = new Command(async () => await ExecuteSaveForLaterCommand());
            TermsAndConditionsLinkCommand = new RelayCommand<object>(TermsAndConditionsClicked);
            // Calls the parameterless overload, which checks for a prior move-in each time the
            // user picks a date.
            DateSelectedCommand = new Command(async () => await SyncDates());
            SelectDateCommand = new Command<View>(FocusDatePicker);
            PurchaseAmountForCarbonBalance = Constants.PurchaseAmountCarbonBalance;
            PurchaseAmountForGreenPower = Constants.PurchaseAmountGreenPower;
            PurchaseAmountForSolarPower = Constants.PurchaseAmountSolarPower;
            verifiedStartDate.Validations.Add(new IsNotNullOrEmptyRule<string>());
            CanVisisbleTermsAndConditionsPopup = false;
        }
        /// <summary>
        /// Overload used by the date-selected command; it always runs the prior move-in check.
        /// </summary>
        private async Task SyncDates()
        {
            await SyncDates(true);
        }
        /// <summary>
        /// checkPriorMovein lets SetDefaultDate revalidate without raising the redirect alert when
        /// the page first loads.
        /// </summary>
        private async Task SyncDates(bool checkPriorMovein = true)
        {
            // The date is formatted as MM/dd/yyyy, so a MinValue selection still produces a
            // non-empty string.
            VerifiedStartDate = new ValidatableObject<string>()
            {
                Value = SelectedStartDate.ToString("MM/dd/yyyy"),
            };

            ValidateForm();
            // The prior move-in test runs before the flag check, so HasPriorMoveIn is evaluated
            // even when the check is turned off.
            if (HasPriorMoveIn()&&checkPriorMovein)
            {
                // The dialog's callback sends the user to the home page once it is dismissed.
                await ShowAlertDialog(string.Format("A request to start service within {0} days of the date you selected has been requested for this address. If you feel this is an error, please email customercare@utility.example. You will now be redirected to the homepage.",
                    Constants.StartServicePriorMoveinDaysToCheck),
                    Constants.AlertTitle, "OK", new Action(NavigateHome));
            }
        }


        /// <summary>
        /// async void so it can be passed as the dialog's Action callback.
        /// </summary>
        private async void NavigateHome()
        {
            await navigationService.NavigateToAsync(ViewModelLocator.HomePageKey);
        }

        private bool ValidateForm()
        {
            // Routed through the IsFormValid setter, so a caught validation exception still forces
            // false and the submit command is refreshed.
            IsFormValid = verifiedStartDate.Validate();
            return IsFormValid;
        }

        public void FocusDatePicker(View view)
        {
            // Opens the date picker view passed as the command parameter; a null parameter throws.
            view.Focus();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Loads the page: fixes the date window, sets which offers are shown, restores saved
        /// amounts, then builds valid dates. That step also picks the default date. Any exception
        /// is logged and the busy indicator is always cleared.
        /// </summary>
        public async Task OnLoadAsync()
        {
            try
            {
                CanVisisbleTermsAndConditionsPopup = false;
                IsActivityInProgress = true;
                // Fill IN Selected Installations
                var unOrderedActiveInstallations = StartServiceManager.Instance.PremiseDetails.Installations.FindAll(q => StartServiceManager.Instance.ActiveInstallations.Any(p => p.InstallationId == q.InstallationId));

                // The window is where all installations overlap: the earliest end and the latest
                // start. For example, installations open June 1 to 30 and June 5 to 20 give June 5
                // to June 20. First and Last throw on an empty list, which the catch below logs.
                StartToDate = unOrderedActiveInstallations.OrderBy(p => p.MoveInDateTo).First().MoveInDateTo;
                StartFromDate = unOrderedActiveInstallations.OrderBy(p => p.MoveInDateFrom).Last().MoveInDateFrom;
               
                CheckForPremiseHasElectricOrGasInstallation(unOrderedActiveInstallations);
                SelectedPurchaseAmountForCarbonBalance = StartServiceManager.Instance.PurchaseAmountForCarbonBalance;
                IsClearCarbonBalanceVisible = !string.IsNullOrWhiteSpace(SelectedPurchaseAmountForCarbonBalance);
                SelectedPurchaseAmountForGreenPower = StartServiceManager.Instance.PurchaseAmountForGreenPower;
                IsClearGreenPowerVisible = !string.IsNullOrWhiteSpace(SelectedPurchaseAmountForGreenPower);
                SelectedPurchaseAmountForSolarPower = StartServiceManager.Instance.PurchaseAmountForSolarChoice;
                IsClearSolarPowerVisible = !string.IsNullOrWhiteSpace(SelectedPurchaseAmountForSolarPower);

                await ValidateDateForStartDateRenewableAsync(unOrderedActiveInstallations);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnLoadAsync");
            }
            finally
            {
                IsActivityInProgress = false;
            }

        }
       
        /// <summary>
        /// Reports an existing or upcoming move-in near SelectedStartDate, using a guard of
        /// Constants.StartServicePriorMoveinDaysToCheck days (N below).
        /// </summary>
        public bool HasPriorMoveIn()
        {
            // Move in history
            // Checks all installation history records with a valid open date
            // Sorted newest to oldest
            // Last(first) record open date is before the selected date and within the guard time
            var moveInHistory = StartServiceManager.Instance.InstallationHistory?.Where(i => i.OpenDate != DateTime.MinValue)
                                    .OrderByDescending(i => i.OpenDate);
            // True when the newest dated history entry falls after the selected date minus N and
            // on or before the selected date. With N = 10 and June 30 picked, an open date of June
            // 21 to June 30 counts.
            var movesInHistory = moveInHistory != null &&
                                 moveInHistory.Count() > 0 
                                 && moveInHistory.FirstOrDefault().OpenDate >
                                  this.SelectedStartDate.AddDays(-Constants.StartServicePriorMoveinDaysToCheck) &&
                                 moveInHistory.FirstOrDefault().OpenDate <=
                                 this.SelectedStartDate;
            // Checks active installations move in date
            var movesInActiveInstallations = StartServiceManager.Instance.PremiseDetails.Installations.Any(i => i.FutureMoveInDate != DateTime.MinValue
                                  && i.FutureMoveInDate <
                                  this.SelectedStartDate.AddDays(Constants.StartServicePriorMoveinDaysToCheck));
            // If either of these true, then there is an upcoming move in
            var result = movesInHistory || movesInActiveInstallations;
            return result;
        }

        /// <summary>
        /// Builds the list of allowed start days from the overlap of the installations' move-in
        /// windows and removes service-blocked days. It always ends by choosing a default date,
        /// even after an error.
        /// </summary>
        public async Task ValidateDateForStartDateRenewableAsync(List<Installation> activeInstallations)
        {
            try
            {
                isExceptionCatched = false;
                List<DateTime> validDateToStartDateAndRenewable = new List<DateTime>();

                // Despite the names, startToDate holds the latest move-in-from date and
                // endFromDate the earliest move-in-to date, the same bounds OnLoadAsync computes.
                var startToDate = activeInstallations.OrderBy(p => p.MoveInDateFrom).Last().MoveInDateFrom;
                var endFromDate = activeInstallations.OrderBy(p => p.MoveInDateTo).First().MoveInDateTo;
                

                List<DateTime> _allAvailableDate = new List<DateTime>();
                // Includes both ends. If the start is after the end, the list stays empty, and the
                // Next button then remains disabled.
                for (DateTime date = startToDate; date <= endFromDate; date = date.AddDays(1))
                {
                    _allAvailableDate.Add(date);
                }

                validDateToStartDateAndRenewable =  _allAvailableDate;

                var disconnects = activeInstallations.Where(p => !string.IsNullOrEmpty(p.DisconnectStatus)).ToList();
                // Blocked dates are fetched only for disconnected installations; otherwise
                // InvalidDates keeps its previous value and no day is removed here.
                if (disconnects != null && disconnects.Count > 0)
                {
                    InvalidDates = await customerService.GetInvalidServiceDatesAsync(startToDate, endFromDate, true);
                    List<DateTime> idates = InvalidDates ?? new List<DateTime>();
                    // A null reply from the service is treated as no blocked dates.
                    validDateToStartDateAndRenewable.RemoveAll(x => idates.Any(y => y.Date == x.Date));
                }


                // The format matches the en-US parse in the SelectedStartDate fallback, so both
                // must change together.
                ValidDateToStartDateAndRenewable = validDateToStartDateAndRenewable.Select(x => x.Date.ToString("MM/dd/yyyy", new CultureInfo("en-US"))).ToList();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ValidateDateForStartDateRenewableAsync");
                // Forces IsFormValid false until a later call succeeds and resets this flag at its
                // start.
                isExceptionCatched = true;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
            }
            finally
            {
                // SetDefaultDate is async void, so this call is not awaited; its SyncDates may
                // finish after this method returns.
                SetDefaultDate();
            }
        }

        /// <summary>
        /// Copies the saved purchase amounts back into the pickers; a null becomes an empty string,
        /// which hides the clear buttons.
        /// </summary>
        public void IsApplicationResumed()
        {
            if (StartServiceManager.Instance != null)
            {
                SelectedPurchaseAmountForSolarPower = StartServiceManager.Instance.PurchaseAmountForSolarChoice  ?? "";
                SelectedPurchaseAmountForGreenPower = StartServiceManager.Instance.PurchaseAmountForGreenPower ?? "";
                SelectedPurchaseAmountForCarbonBalance = StartServiceManager.Instance.PurchaseAmountForCarbonBalance ?? "";
            }
        }

        /// <summary>
        /// Chooses the starting date: a date already saved in StartServiceManager wins; otherwise
        /// the window start, or today if that start has passed. The setter then moves a blocked
        /// date forward.
        /// </summary>
        public async void SetDefaultDate()
        {
            try
            {
                // Setting the selected date to the one in the StartServiceManager
                if (StartServiceManager.Instance.StartDate != DateTime.MinValue)
                {
                    SelectedStartDate = StartServiceManager.Instance.StartDate;
                    return;
                }

                // If we don't have a selected date we select the earliest date by default if it has not passed yet
                if (DateTime.Today <= StartFromDate.Date)
                {
                    SelectedStartDate = StartFromDate;
                }
                else // Today's date has passed so the date by default is today
                {
                    SelectedStartDate = DateTime.Today;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "SetDefaultDate");
            }
            finally
            {
                // Runs even after an exception, revalidating without the prior move-in alert and
                // then restoring saved amounts.
                await SyncDates(false);
                IsApplicationResumed();
            }
        }

        public async Task SubmitStartDateAndRenewableFormAsync()
        {
            await OnDoneAsync(false);
        }

        public async Task ExecuteSaveForLaterCommand()
        {
            await OnDoneAsync(true);
        }

        /// <summary>
        /// Shared by Next and Save for Later. It enforces the T&amp;C gates, stores the choices and
        /// date, blocks a prior move-in, then either continues the flow or saves a draft.
        /// </summary>
        public async Task OnDoneAsync(bool IsSaveForLaterButtonClicked)
        {
            // Carbon balance uses its own acceptance flag; green power and solar share
            // IsGreenSolarHouseTC.
            if (!string.IsNullOrEmpty(SelectedPurchaseAmountForCarbonBalance) && IsCarbonTC == false)
            {
                await ShowAlertDialog("You must accept the Terms and Conditions to proceed.", "Alert", "OK", null);
                return;
            }

            if (!string.IsNullOrEmpty(SelectedPurchaseAmountForGreenPower) && IsGreenSolarHouseTC == false)
            {
                await ShowAlertDialog("You must accept the Terms and Conditions to proceed.", "Alert", "OK", null);
                return;
            }

            if (!string.IsNullOrEmpty(SelectedPurchaseAmountForSolarPower) && IsGreenSolarHouseTC == false)
            {
                await ShowAlertDialog("You must accept the Terms and Conditions to proceed.", "Alert", "OK", null);
                return;
            }
                       
            // Amounts are stored before the date checks below, so they stay saved even when the
            // flow stops on a date error or a prior move-in.
            StartServiceManager.Instance.PurchaseAmountForCarbonBalance = SelectedPurchaseAmountForCarbonBalance;
            StartServiceManager.Instance.PurchaseAmountForGreenPower = SelectedPurchaseAmountForGreenPower;
            StartServiceManager.Instance.PurchaseAmountForSolarChoice = SelectedPurchaseAmountForSolarPower;
            // Stores the one-based position of the chosen solar option: the third entry gives 3,
            // and a value not in the list gives 0.
            StartServiceManager.Instance.PurchaseBlocksForSolarChoice = purchaseAmountForSolarPower.IndexOf(SelectedPurchaseAmountForSolarPower) + 1;
            try
            {
                StartServiceManager.Instance.StartDate = SelectedStartDate;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnDoneAsync");
                StartServiceManager.Instance.StartDate = DateTime.MinValue;
            }
            // A MinValue date means no usable date was chosen or storing it failed, so the user is
            // stopped here.
            if (StartServiceManager.Instance.StartDate == DateTime.MinValue)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                return;
            }
            // Moves back to home page if a prior move in or neighbor start service
            if (HasPriorMoveIn())
            {
                await ShowAlertDialog(string.Format("A request to start service within {0} days of the date you selected has been requested for this address. If you feel this is an error, please email customercare@utility.example. You will now be redirected to the homepage.",
                 Constants.StartServicePriorMoveinDaysToCheck),
                 Constants.AlertTitle, "OK", new Action(NavigateHome));
                return;
            }
            if (IsSaveForLaterButtonClicked == false)
            {
                await navigationService.NavigateToAsync(ViewModelLocator.StartServiceMailingServiceNavigationPageKey, false);
            }
            else
            {
                await SaveForLaterAsync();
            }

        }

        /// <summary>
        /// Shows the busy indicator around the draft save, keyed by this page's key, then goes to
        /// the applications page on success or shows an error on failure.
        /// </summary>
        public async Task SaveForLaterAsync()
        {
            IsActivityInProgress = true;
            ApplicationDraftsHandler applicationDraftsHandler = ApplicationDraftsHandler.Instance(customerService);
            bool savedSuccessfully = await applicationDraftsHandler.SaveForLaterAsync(ViewModelLocator.StartServiceStartDateRenewablePageKey);
            IsActivityInProgress = false;
            if (savedSuccessfully)
            {
                await navigationService.NavigateToAsync("ManageApplicationsPage", true);
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
            }
        }
        
        /// <summary>
        /// Only turns offers on; nothing here hides them again, so ResetContent must clear them
        /// between applications.
        /// </summary>
        public void CheckForPremiseHasElectricOrGasInstallation(List<Installation> activeInstallations)
        {
            // Division "20" shows the carbon balance offer and division "10" the solar offer.
            if (activeInstallations.Any(p => p.DivisionId == "20"))
            {
               IsCarbonBalanceVisible = true;
            }

            if (activeInstallations.Any(p => p.DivisionId == "10"))
            {
                IsSolarPowerVisible = true;
            }
        }

        /// <summary>
        /// Loads the title and message for the chosen terms and opens the popup.
        /// </summary>
        public void TermsAndConditionsClicked(object TCType)
        {
            try
            {
                // A null or non-enum parameter throws here; the error is logged and the popup
                // still opens with the previous title and message.
                var tcType = (TermsAndConditionsType)TCType;
                CurrentTermsAndConditionsType = tcType;
                // Other enum values, such as Default, leave the title and message unchanged.
                switch (tcType)
                {
                    case TermsAndConditionsType.CarbonBalance:
                        TermsAndConditionsTitle = AppResources.CarbonbalanceTermsAndConditionsPopupTitle;
                        TermsAndConditionsMessage = AppResources.CarbonBalanceTermsAndConditionsMessage;
                        break;
                    case TermsAndConditionsType.GreenPowerAndSolar:
                        TermsAndConditionsTitle = AppResources.GreepowerAndSolarChoiceTermsAndConditionsTitle;
                        TermsAndConditionsMessage = AppResources.GreenPowerAndSolarTermsAndConditionsMessage;
                        break;
                }
            }

            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "TermsAndConditionsClicked");
            }
            // Outside the try, so the popup opens even when the type could not be read.
            CanVisisbleTermsAndConditionsPopup = true;
        }
        /// <summary>
        /// Clears all state for a new application, both here and in StartServiceManager.
        /// </summary>
        public void ResetContent()
        {
            // Clearing the blocked and valid dates first lets the MinValue assignment below take
            // the plain path in the setter, which disables Next.
            InvalidDates = null;
            ValidDateToStartDateAndRenewable = new List<string>();
            SelectedStartDate = DateTime.MinValue;
            StartServiceManager.Instance.StartDate = DateTime.MinValue;
            SelectedPurchaseAmountForCarbonBalance = string.Empty;
            SelectedPurchaseAmountForGreenPower = string.Empty;
            SelectedPurchaseAmountForSolarPower = string.Empty;
            StartServiceManager.Instance.PurchaseAmountForCarbonBalance = string.Empty;
            StartServiceManager.Instance.PurchaseAmountForGreenPower = string.Empty;
            StartServiceManager.Instance.PurchaseAmountForSolarChoice = string.Empty;
            IsCarbonTC = false;
            IsCarbonBalanceVisible = false;
            IsGreenSolarHouseTC = false;
            IsSolarPowerVisible = false;
            IsNextButtonEnabled = false;
            // An assignment goes through the setter, so the submit command is disabled and
            // re-queried right away.
            IsFormValid = false;
            CanVisisbleTermsAndConditionsPopup = false;
            CurrentTermsAndConditionsType = TermsAndConditionsType.Default;
        }
        #endregion
    }
}
