/*
 * Runs the start-service step where the customer either answers a challenge on an identifier
 * already on file or creates a new one. Each time the page appears, OnLoadInitalizerAsync either
 * restores a saved answer from StartServiceManager.Instance or fetches the customer's existing
 * identifier types, and uses them to pick between the two modes. The Next and save-for-later
 * commands both run OnDoneAsync. It validates or creates the identifier through the customer
 * service, then hands off to CheckPremiseEligibilityAndProceedAsync, which turns the premise check
 * result into an alert, a stopped workflow, or navigation. The save-for-later flag that
 * OnDoneAsync records decides where that final navigation goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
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

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Each load path sets IsExisitngPersonalIdentifier and IsNewPersonalIdentifier as opposites,
    /// so the page is always in exactly one of the two modes after loading.
    /// </summary>
    public class StartServiceCreatePersonalIdentifierViewModel : ExtendedViewModelBase
    {
        private readonly ICustomerService customerService;
        private readonly IHelper helper;
        private readonly IPremiseCheck premiseCheck;

        /// <summary>
        /// Choices offered when creating a new identifier, filled from
        /// Constants.PersonalIdentifierType before the service call so the create path can default
        /// to the first one.
        /// </summary>
        private List<string> personalIdentifierType;
        private string selectedPersonalIdentifier;
        private ValidatableObject<string> personalIdentifierNumber;
        /// <summary>
        /// Types returned by the customer service for this customer; only the last entry decides
        /// which challenge is asked.
        /// </summary>
        private List<string> exisitingPersonalIdentifierType;
        private bool isNewPersonalIdentifier;
        private bool isExisitngPersonalIdentifier;
        /// <summary>
        /// Holds a display label, not an enum name; GetPersonalIdentifierEnum maps it back to the
        /// enum when the answer is validated.
        /// </summary>
        private string firstExistingPI;
        private bool canEnableSubmitButton;
        private bool canHideBackButton;
        /// <summary>
        /// Written at the start of every OnDoneAsync call and read later by
        /// NavigateToStartDateAndRenewablesPageAsync, possibly from inside a dialog callback, so it
        /// reflects the most recently pressed button.
        /// </summary>
        private bool isSaveForLaterButtonClicked;
        private PartialStartServiceApplicationItem sitecoreContent;

        public StartServiceCreatePersonalIdentifierViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, ICustomerService customerService,
                                                   IHelper helper, IPremiseCheck premiseCheck) : base(navigationService, dialogService)
        {
            this.customerService = customerService;
            this.helper = helper;
            this.premiseCheck = premiseCheck;
            // Both commands run OnDoneAsync; the only difference between them is the
            // save-for-later flag passed in.
            NextStartService = new RelayCommand(async () => await ExecuteNextStartServiceAsync());
            SaveForLaterCommand = new RelayCommand(async () => await ExecuteSaveForLaterAsync());
            ValidatePersonalIdentifierChangedEditingCommand = new RelayCommand(OnPersonalIdentifierChanged);
            // The null-conditional leaves SitecoreContent null instead of throwing when the
            // app-wide content has not loaded.
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
        }

        /// <summary>
        /// Shared exit for every continuing premise-check outcome. When save-for-later was pressed,
        /// the draft is saved and the user is sent to the applications list instead of the next
        /// step.
        /// </summary>
        private async Task NavigateToStartDateAndRenewablesPageAsync()
        {
            if (isSaveForLaterButtonClicked)
            {
                await SaveForLaterAsync();
            }
            else
            {
                await navigationService.NavigateToAsync(ViewModelLocator.StartServiceStartDateRenewablePageKey);
            }
        }

        /// <summary>
        /// Loading the identifier types is required before the page can be used, so dismissing this
        /// alert sends the user back to the previous page.
        /// </summary>
        private async Task HandleGetPersonalIdentifiersFailureAsync(string message)
        {
            await ShowAlertDialog(message, "", "", () =>
            {
                navigationService.GoBackAsync();
            });
        }


        /// <summary>
        /// Storm-mode disconnect prompt. Confirming continues through the shared exit; cancelling
        /// calls EndWorkFlow and the user stays on this page.
        /// </summary>
        private async Task DisplayPopupForDisconnectedServicesInStormModeAsync(PremiseCheckFailureType disconnectedServiceType)
        {
            await ShowAlertDialog(AppResources.InStormModeDisconnectedServicesMessage, AppResources.StormModeDisconnectedServicesOkBtn, AppResources.PremiseCheckCancelBtn, Constants.AlertTitle, async (status) =>
           {
               if (status)
               {
                   await NavigateToStartDateAndRenewablesPageAsync();
               }
               else
               {
                   EndWorkFlow();
               }
           });
        }

        /// <summary>
        /// Clears the start-service stack back to the manage-premises page. The cast requires
        /// navigationService to be the concrete NavigationService at runtime; otherwise it throws
        /// InvalidCastException.
        /// </summary>
        private async Task NavigateToManagePremisesScreenAsync()
        {
            await ((NavigationService)navigationService).ClearSSTFlowStack(ViewModelLocator.ManageMyPremisesPageKey);
        }

        public List<string> PersonalIdentifierType
        {
            get => this.personalIdentifierType;
            set => Set(ref personalIdentifierType, value);
        }

        public string SelectedPersonalIdentifier
        {
            get => this.selectedPersonalIdentifier;
            set => Set(ref selectedPersonalIdentifier, value);
        }

        public ValidatableObject<string> PersonalIdentifierNumber
        {
            get => this.personalIdentifierNumber;
            set => Set(ref personalIdentifierNumber, value);
        }

        public List<string> ExistingPersonalIdentifierType
        {
            get => this.exisitingPersonalIdentifierType;
            set => Set(ref exisitingPersonalIdentifierType, value);
        }

        public bool IsNewPersonalIdentifier
        {
            get => this.isNewPersonalIdentifier;
            set => Set(ref isNewPersonalIdentifier, value);
        }

        public bool IsExisitngPersonalIdentifier
        {
            get => this.isExisitngPersonalIdentifier;
            set => Set(ref isExisitngPersonalIdentifier, value);
        }

        public string FirstExistingPI
        {
            get => this.firstExistingPI;
            set => Set(ref firstExistingPI, value);
        }

        public bool CanEnableSubmitButton
        {
            get => this.canEnableSubmitButton;
            set => Set(ref canEnableSubmitButton, value);
        }

        public bool CanHideBackButton
        {
            get => this.canHideBackButton;
            set => Set(ref canHideBackButton, value);
        }

        /// <summary>
        /// Counts wrong challenge answers for this view model instance. The first failure shows a
        /// retry message, and the second or any later failure ends the workflow. Only ResetContent
        /// sets it back to zero.
        /// </summary>
        public int PIChallangeFailedCount { get; set; }

        public ICommand NextStartService { get; set; }

        public ICommand SaveForLaterCommand { get; set; }

        public RelayCommand ValidatePersonalIdentifierChangedEditingCommand { get; set; }

        /// <summary>
        /// Holds the fee message built in CheckPremiseEligibilityAndProceedAsync, with the amount
        /// filled in.
        /// </summary>
        public string ReconnectionFee { get; set; }


        public PartialStartServiceApplicationItem SitecoreContent
        {
            get => this.sitecoreContent;
            set => Set(ref sitecoreContent, value);
        }


        /// <summary>
        /// A resume needs both the number and the type in StartServiceManager. The saved type is
        /// reused as FirstExistingPI, so a resumed application is always treated as the
        /// existing-identifier challenge. In every other case the number is replaced with a fresh
        /// ValidatableObject, so later edits and OnDoneAsync have a non-null object to work on.
        /// </summary>
        public bool IsApplicationResumed()
        {
            if (StartServiceManager.Instance?.PersonalIdentifierNumber != null)
            {
                if (StartServiceManager.Instance?.PersonalIdentifierType != null)
                {
                    FirstExistingPI = StartServiceManager.Instance.PersonalIdentifierType;
                    PersonalIdentifierNumber = new ValidatableObject<string>();
                    PersonalIdentifierNumber.Value = StartServiceManager.Instance.PersonalIdentifierNumber;
                    SelectedPersonalIdentifier = StartServiceManager.Instance.PersonalIdentifierType;
                    UpdateStatusOfNextButton();
                    return true;
                }
            }
            PersonalIdentifierNumber = new ValidatableObject<string>();
            return false;
        }

        /// <summary>
        /// Run by ValidatePersonalIdentifierChangedEditingCommand. The rules are attached on the
        /// first call only, then the value is validated and the submit state is refreshed.
        /// </summary>
        public void OnPersonalIdentifierChanged()
        {
            // The regex rule's presence marks that the rules were already added, which keeps them
            // from being appended again on every call.
            if (!IsPersonalIdentifierRegExValidationRuleAdded())
            {
                AddValidationRulesToPersonalIdentifier();
            }
            PersonalIdentifierNumber.Validate();
            UpdateStatusOfNextButton();
        }

        /// <summary>
        /// Clearing first means that calling this again still leaves exactly one regex rule and one
        /// not-empty rule.
        /// </summary>
        public void AddValidationRulesToPersonalIdentifier()
        {
            if (PersonalIdentifierNumber.Validations.Count > 0)
            {
                PersonalIdentifierNumber.Validations.Clear();
            }
            // Accepts only ASCII letters, digits and '/'. For example, '09/30/1951' and 'A1234'
            // pass, while '1234-5' fails. The * quantifier also matches an empty string, so empty
            // input is rejected by the next rule instead.
            PersonalIdentifierNumber.Validations.Add(new RegexPatternMatchRule<string>() { ValidationMessage = "Please check the format required for your answer.", RegexPatternTobeMatched = "^[A-Za-z0-9/]*$" });

            PersonalIdentifierNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "You must enter a Personal Identifier" });

        }

        public bool IsPersonalIdentifierRegExValidationRuleAdded()
        {
            // The match is on the exact type, so a subclass of RegexPatternMatchRule would not
            // count as already added.
            return PersonalIdentifierNumber.Validations.ToList().Find(q => q.GetType() == typeof(RegexPatternMatchRule<string>)) != null;
        }

        /// <summary>
        /// Flips the flag only when it disagrees with the current validity, so
        /// CanEnableSubmitButton is written only on a real change.
        /// </summary>
        public void UpdateStatusOfNextButton()
        {
            if (CanEnableSubmitButton != IsAllFieldsValid())
            {
                CanEnableSubmitButton = !CanEnableSubmitButton;
            }
        }

        public bool IsAllFieldsValid()
        {
            // IsValid is nullable; a value that has not been validated yet counts as invalid.
            return PersonalIdentifierNumber.IsValid.GetValueOrDefault();
        }

        /// <summary>
        /// Keeps the busy indicator on for the whole load. A resumed application skips the service
        /// call. Otherwise, when the last existing type maps to a known label, the page asks for
        /// that identifier; with no types on file or an unlisted type, it offers to create one.
        /// </summary>
        public async Task OnLoadInitalizerAsync()
        {
            IsActivityInProgress = true;
            if (!IsApplicationResumed())
            {
                try
                {
                    PersonalIdentifierType = Constants.PersonalIdentifierType;
                    ExistingPersonalIdentifierType = await GetPersonalIdentifierTypesAsync();
                    if (ExistingPersonalIdentifierType != null && ExistingPersonalIdentifierType.Count > 0)
                    {
                        try
                        {
                            // Only the last returned type is used. Enum.Parse throws on a name
                            // that is not in the enum; the inner catch then shows an error and
                            // leaves the mode flags as they were.
                            PersonalIdentifierType piType = (PersonalIdentifierType)Enum.Parse(typeof(PersonalIdentifierType), ExistingPersonalIdentifierType.LastOrDefault());
                            // These labels must match cases in GetPersonalIdentifierEnum for the
                            // reverse mapping; any label without a matching case maps back to
                            // ZLAST4.
                            switch (piType)
                            {
                                case Enums.PersonalIdentifierType.ZLAST4:
                                    FirstExistingPI = AppResources.StartServicePIQuestion;
                                    break;
                                case Enums.PersonalIdentifierType.ZDOB:
                                    FirstExistingPI = "Date of birth format: MM/DD/YYYY (e.g.: 09/30/1951)";
                                    break;
                                case Enums.PersonalIdentifierType.ZDRLNO:
                                    FirstExistingPI = "Driver's license number";
                                    break;
                                case Enums.PersonalIdentifierType.ZMILID:
                                    FirstExistingPI = "Military ID number";
                                    break;
                                case Enums.PersonalIdentifierType.ZPASWD:
                                    FirstExistingPI = "Passport number";
                                    break;
                                default:
                                    // A type that parses but has no case here switches the page to
                                    // create mode, because FirstExistingPI is then null.
                                    FirstExistingPI = null;
                                    break;
                            }

                            if (FirstExistingPI != null)
                            {
                                IsExisitngPersonalIdentifier = true;
                                IsNewPersonalIdentifier = false;
                                Title = AppResources.StartServiceExistingPITitle;
                                // Stores the label rather than the enum name; the same text is
                                // later passed to GetPersonalIdentifierEnum.
                                StartServiceManager.Instance.PersonalIdentifierType = FirstExistingPI;
                            }
                            else
                            {
                                IsExisitngPersonalIdentifier = false;
                                IsNewPersonalIdentifier = true;
                                Title = AppResources.StartServiceCreatePITitle;
                                // Keeps a choice the user already made if the load runs again on a
                                // later appearance.
                                if (string.IsNullOrEmpty(SelectedPersonalIdentifier))
                                {
                                    SelectedPersonalIdentifier = PersonalIdentifierType.FirstOrDefault();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitalizerAsync));
                            IsActivityInProgress = false;
                            await base.ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                        }
                    }
                    else
                    {
                        IsExisitngPersonalIdentifier = false;
                        IsNewPersonalIdentifier = true;
                        Title = AppResources.StartServiceCreatePITitle;
                        if (string.IsNullOrEmpty(SelectedPersonalIdentifier))
                        {
                            SelectedPersonalIdentifier = PersonalIdentifierType.FirstOrDefault();
                        }
                    }
                }
                catch (HttpRequestExceptionEx ex)
                {
                    // Shows the server's error message when there is one, otherwise a generic one;
                    // in both cases, dismissing the alert navigates back.
                    await HandleGetPersonalIdentifiersFailureAsync(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                    App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitalizerAsync));
                }
                catch (Exception ex)
                {
                    await HandleGetPersonalIdentifiersFailureAsync("We’re experiencing system issues. Please try again later.");
                    App.Telemetry.Error(ex, GetType(), nameof(OnLoadInitalizerAsync));
                }
            }
            else
            {
                // On resume, IsApplicationResumed already set SelectedPersonalIdentifier from the
                // saved type, so this writes that same value back to the manager.
                IsExisitngPersonalIdentifier = true;
                IsNewPersonalIdentifier = false;
                Title = AppResources.StartServiceExistingPITitle;
                StartServiceManager.Instance.PersonalIdentifierType = SelectedPersonalIdentifier;
            }
            // Also reached after the catch blocks, which do not rethrow, so the busy indicator is
            // cleared on failure too.
            IsActivityInProgress = false;
        }

        public async Task<List<string>> GetPersonalIdentifierTypesAsync()
        {
            // Also assigns the property, so the caller's assignment stores the same list a second
            // time.
            ExistingPersonalIdentifierType = await customerService.GetPersonaldentiferTypesAsync();
            return ExistingPersonalIdentifierType;
        }

        /// <summary>
        /// Maps a display label to the enum. For example, 'Date of birth' gives ZDOB and 'Passport
        /// number' gives ZPASWD. Any unmatched text, including null, falls back to ZLAST4. As a
        /// side effect, it saves the label itself, not the enum, to StartServiceManager.
        /// </summary>
        public PersonalIdentifierType GetPersonalIdentifierEnum(string SelectedPersonalIdentifier)
        {
            var personalIdentifierType = Enums.PersonalIdentifierType.ZLAST4;
            switch (SelectedPersonalIdentifier)
            {
                case "Last four of Social Security number":
                    personalIdentifierType = Enums.PersonalIdentifierType.ZLAST4;
                    break;
                case "Passport number":
                    personalIdentifierType = Enums.PersonalIdentifierType.ZPASWD;
                    break;
                case "Date of birth (MM/DD/YYYY)":
                case "Date of birth format: MM/DD/YYYY (e.g.: 09/30/1951)":
                case "Date of birth":
                    personalIdentifierType = Enums.PersonalIdentifierType.ZDOB;
                    break;
                case "Driver's license number":
                    personalIdentifierType = Enums.PersonalIdentifierType.ZDRLNO;
                    break;
                case "Military ID number":
                    personalIdentifierType = Enums.PersonalIdentifierType.ZMILID;
                    break;
            }

            StartServiceManager.Instance.PersonalIdentifierType = SelectedPersonalIdentifier;

            return personalIdentifierType;
        }

        public async Task ExecuteNextStartServiceAsync()
        {
            await this.OnDoneAsync(false);
        }

        public async Task ExecuteSaveForLaterAsync()
        {
            await this.OnDoneAsync(true);
        }

        /// <summary>
        /// Runs for both buttons. Empty input stops with an alert before anything is saved. In
        /// existing mode the answer is checked against the identifier on file; in new mode an
        /// identifier is created with today's date. Success in either mode leads to the premise
        /// check, and every failure ends in an alert.
        /// </summary>
        public async Task OnDoneAsync(bool IsSaveForLaterButtonClicked)
        {
            isSaveForLaterButtonClicked = IsSaveForLaterButtonClicked;
            try
            {
                this.IsActivityInProgress = true;
                if (String.IsNullOrEmpty(PersonalIdentifierNumber.Value))
                {
                    this.IsActivityInProgress = false;
                    await base.ShowAlertDialog("A response is required for verification.", Constants.AlertTitle, Constants.DefaultTextForAlertButton);
                    return;
                }

                // Saved before any service call, so the number survives for a resume even if
                // validation or creation then fails.
                StartServiceManager.Instance.PersonalIdentifierNumber = PersonalIdentifierNumber.Value;

                if (IsExisitngPersonalIdentifier)
                {
                    try
                    {
                        // Passing FirstExistingPI through GetPersonalIdentifierEnum also
                        // overwrites the saved type in StartServiceManager with that label.
                        var personalIdentifierType = GetPersonalIdentifierEnum(this.FirstExistingPI);
                        var isPIValidated = await this.customerService.ValidatePersonalIdentifierAsync(personalIdentifierType, this.PersonalIdentifierNumber.Value);
                        if (isPIValidated)
                        {
                            await CheckPremiseEligibilityAndProceedAsync();
                        }
                        else
                        {
                            // For example, the first wrong answer raises the count to 1 and shows
                            // a retry message. The second raises it to 2, which disables submit
                            // through EndWorkFlow, and dismissing the error clears the stack back
                            // to manage premises.
                            this.PIChallangeFailedCount += 1;
                            if (this.PIChallangeFailedCount == 1)
                            {
                                await ShowAlertDialog(AppResources.PIChallengeFirstTimeFailureMessage, Constants.AlertTitle, Constants.DefaultTextForAlertButton);
                            }
                            else
                            {
                                EndWorkFlow();

                                await dialogService.ShowError(AppResources.PIChallengeSecondTimeFailureMessage, Constants.AlertTitle, Constants.DefaultTextForAlertButton, async () => { await NavigateToManagePremisesScreenAsync(); });
                            }
                        }

                    }
                    catch (HttpRequestExceptionEx ex)
                    {
                        await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, GetType(), nameof(OnDoneAsync));
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                    }
                }
                else
                {
                    try
                    {
                        // Today's local date, formatted as year-month-day with hyphens, sent as
                        // the creation date.
                        var chosenDate = DateTime.Now.ToString("yyyy-MM-dd");
                        var response = await customerService.CreatePersonalIdentifierAsync(this.GetPersonalIdentifierEnum(this.SelectedPersonalIdentifier), this.PersonalIdentifierNumber.Value, chosenDate);
                        // A response counts as success only when it is non-null and bpIdType is
                        // set; otherwise the server's errorMessage is shown, or a generic message
                        // if that is missing.
                        if (response != null && response.bpIdType != null)
                        {
                            await CheckPremiseEligibilityAndProceedAsync();
                        }
                        else
                        {
                            await ShowAlertDialog(response?.errorMessage ?? "We’re experiencing system issues. Please try again later.");
                        }
                    }
                    catch (HttpRequestExceptionEx ex)
                    {
                        await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                    }
                    catch (Exception ex)
                    {
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                        App.Telemetry.Error(ex, GetType(), nameof(OnDoneAsync));
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OnDoneAsync));
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }

            // Reached on every path except the empty-input return, which clears the flag itself
            // before showing its alert.
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Saves the draft under this page's key so that a resume lands back here. On success it
        /// opens the applications list; otherwise it shows a generic alert.
        /// </summary>
        public async Task SaveForLaterAsync()
        {
            this.IsActivityInProgress = true;
            bool saveForLaterStatus = await ApplicationDraftsHandler.Instance(customerService).SaveForLaterAsync(ViewModelLocator.StartServicePersonalIdentifierPageKey);
            this.IsActivityInProgress = false;
            if (saveForLaterStatus)
            {
                await navigationService.NavigateToAsync(ViewModelLocator.ManageApplicationsPageKey, true);
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
        }

        /// <summary>
        /// Checks only the installations whose InstallationId also appears in ActiveInstallations,
        /// and treats storm mode as active when StormModeAct equals "X". Blocking results call
        /// EndWorkFlow before their alert. Storm, gas and fee results ask the user and continue
        /// only on confirmation. A result with no case here does nothing.
        /// </summary>
        public async Task CheckPremiseEligibilityAndProceedAsync()
        {
            // Cleared on every run so that an earlier run cannot carry a reconnect-with-fee flag
            // forward; only the electric-disconnect branch sets it back to true.
            StartServiceManager.Instance.IsElectricReconnectingWithFee = false;
            var willBeBilledPremiseInstallations = StartServiceManager.Instance.PremiseDetails.Installations.FindAll(q => StartServiceManager.Instance.ActiveInstallations.Any(p => p.InstallationId == q.InstallationId));
            var isStormMode = StartServiceManager.Instance.PremiseDetails.StormModeAct == "X";

            switch (premiseCheck.PerformPremiseCheck(willBeBilledPremiseInstallations, isStormMode))
            {
                case PremiseCheckFailureType.FraudExists:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.FraudExistsAtPremiseForStartServiceMessage, Constants.AlertTitle, Constants.DefaultTextForAlertButton);
                    break;
                case PremiseCheckFailureType.StormMode_DualFuelDisconnect:
                    await DisplayPopupForDisconnectedServicesInStormModeAsync(PremiseCheckFailureType.StormMode_DualFuelDisconnect);
                    break;
                case PremiseCheckFailureType.StormMode_GasDisconnect:
                    await DisplayPopupForDisconnectedServicesInStormModeAsync(PremiseCheckFailureType.StormMode_GasDisconnect);
                    break;
                case PremiseCheckFailureType.StormMode_ElectricDisconnect:
                    await DisplayPopupForDisconnectedServicesInStormModeAsync(PremiseCheckFailureType.StormMode_ElectricDisconnect);
                    break;
                case PremiseCheckFailureType.PremiseIneligible:
                case PremiseCheckFailureType.ElectricDunnDisconnLessThanFiveBussDaysDiffBP:
                case PremiseCheckFailureType.ElectricDunnDisconnSameBP:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.PremiseIneligibleMessageForStartService, Constants.AlertTitle, Constants.DefaultTextForAlertButton);
                    break;
                case PremiseCheckFailureType.DualFuelDisconnect:
                    this.EndWorkFlow();
                    await this.ShowAlertDialog(AppResources.PremiseCheckDualFuelDisconnectMessage);
                    break;
                case PremiseCheckFailureType.DisconnectedAtSource:
                    this.EndWorkFlow();
                    await this.ShowAlertDialog(AppResources.ServiceDisconnectedAtSourceContent);
                    break;
                case PremiseCheckFailureType.ElectricDisconnect:
                case PremiseCheckFailureType.ElectricDunnDisconnMoreThanFiveBussDaysDiffBP:
                    // The fee prompt appears only for a positive fee. For example, a ReconnectFee
                    // of 45.5 is shown as $45.50 because of the "0.00" format. A null or zero fee
                    // skips the prompt but still marks the service as reconnecting and continues.
                    if (StartServiceManager.Instance.PremiseDetails.ReconnectFee != null && StartServiceManager.Instance.PremiseDetails.ReconnectFee > 0.0M)
                    {
                        ReconnectionFee = "Electric service at this location has been disconnected. A ${reconnectFee} fee for reconnection will be added to your first invoice.".Replace("{reconnectFee}", StartServiceManager.Instance.PremiseDetails.ReconnectFee.Value.ToString("0.00"));
                        await ShowAlertDialog(ReconnectionFee, AppResources.PremiseCheckAcknowledgeAndContinueButton, AppResources.PremiseCheckCancelBtn, Constants.AlertTitleRCD, async (status) =>
                        {
                            if (status)
                            {
                                StartServiceManager.Instance.IsElectricReconnectingWithFee = true;
                                await NavigateToStartDateAndRenewablesPageAsync();
                            }
                            else
                            {
                                EndWorkFlow();
                            }
                        });
                    }
                    else
                    {
                        StartServiceManager.Instance.IsElectricReconnectingWithFee = true;
                        await NavigateToStartDateAndRenewablesPageAsync();
                    }
                    break;
                case PremiseCheckFailureType.GasDisconnect:
                    await ShowAlertDialog(AppResources.OnlyGasServiceDisconnectedContent, AppResources.PremiseCheckAcknowledgeAndContinueButton, AppResources.PremiseCheckCancelBtn, Constants.AlertTitle, async (status) =>
                     {
                         if (status)
                         {
                             await NavigateToStartDateAndRenewablesPageAsync();
                         }
                         else
                         {
                             EndWorkFlow();
                         }
                     });
                    break;
                case PremiseCheckFailureType.None:
                    {
                        // Only this path resets the next page's content before navigating; the
                        // confirm-and-continue paths navigate without resetting it.
                        App.Locator.StartServiceDateRenewableViewModel.ResetContent();
                        await NavigateToStartDateAndRenewablesPageAsync();
                        break;
                    }
            }
        }


        /// <summary>
        /// Disables submit and sets CanHideBackButton. Nothing here navigates, so each caller shows
        /// its own alert or dialog after calling it.
        /// </summary>
        private void EndWorkFlow()
        {
            this.CanEnableSubmitButton = false;
            this.CanHideBackButton = true;
        }

        public override async Task OnAppearingAsync()
        {
            // The base handling runs first, then the load runs on every appearance, including a
            // return to this page.
            await base.OnAppearingAsync();
            await OnLoadInitalizerAsync();
        }

        /// <summary>
        /// Clears the page's input, counter and button flags for a fresh run. The saved values in
        /// StartServiceManager are left untouched, so IsApplicationResumed can still restore them
        /// on the next load.
        /// </summary>
        public void ResetContent()
        {
            PersonalIdentifierNumber = new ValidatableObject<string>();
            CanHideBackButton = false;
            PIChallangeFailedCount = 0;
            CanEnableSubmitButton = false;
            SelectedPersonalIdentifier = string.Empty;
        }
    }
}
