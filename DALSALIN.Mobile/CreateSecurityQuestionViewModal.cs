/*
 * Drives a screen where the user picks security questions from a server-supplied list, answers
 * each one, and submits them. LoadSecurityQuestions fills the picker choices.
 * LoadSelectedSecurityQuestion fills the pickers with questions the server already holds for the
 * user and records them in SelectedQuestionList. Each picker and answer is a ValidatableObject:
 * ResetContents attaches their rules, and each picker's rules are rebuilt whenever a picker
 * changes, so the cross-question rule sees the other pickers' current values. Editing an answer
 * re-validates that slot and toggles CanEnableNextButton from IsAllFieldsValid. On Next, slots
 * whose sequence the server already holds are sent one at a time through
 * UpdateSelectedSecurityQuestion_Micro and the rest together through SetUpSecurityQuestion_Micro,
 * but only when ButtonText is "Submit".
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile
{
    /// <summary>
    /// IsTapped acts as a shared re-entrancy guard. The four picker handlers and OnNextClickedAsync
    /// return at once while it is set, and each clears it in a finally block, so one handler's
    /// validation work is not interleaved with another's.
    /// </summary>
    public class CreateSecurityQuestionViewModal : ExtendedViewModelBase
    {
        #region Fields

        /// <summary>
        /// Full question objects from the last LoadSecurityQuestions, added in the same order as
        /// the description strings in SecurityQuestions, so an index in one list matches the same
        /// question in the other.
        /// </summary>
        public List<CreateAccountLegacySecurityQuestionInfo> securityQuestions = new List<CreateAccountLegacySecurityQuestionInfo>();

        /// <summary>
        /// Sequence numbers copied from questions the server already holds, set only by
        /// LoadSelectedSecurityQuestion; a slot with no saved question keeps 0.
        /// </summary>
        private int sequenceNumberOne;
        private int sequenceNumberTwo;
        private int sequenceNumberThree;
        private int sequenceNumberFour;
        private IAccountService accountService;
        private IAuthenticationService authenticatedService;
        private INetworkStateManager networkStateManager;
        /// <summary>
        /// Backs ListSecurityQuestion, rebuilt on each submit from UpdateSecurityModels and sent in
        /// a single SetUpSecurityQuestion_Micro call.
        /// </summary>
        private List<UpdateSecurityModel> listSecurityQuestion;
        private ICredentialsService credentialsService;
        /// <summary>
        /// Questions the server reports as already saved; OnNextClickedAsync checks their sequence
        /// numbers to route each slot. It stays empty until LoadSelectedSecurityQuestion succeeds,
        /// and while empty every slot is routed to UpdateSecurityModels.
        /// </summary>
        private List<SelectedSecurityQuestion> selectedQuestionList = new List<SelectedSecurityQuestion>();
        private Summary summary;

        #region private fields

        /// <summary>
        /// Filled on Next with slots whose sequence is not in SelectedQuestionList, and cleared at
        /// the start of every Next.
        /// </summary>
        private ObservableCollection<UpdateSecurityModel> updateSecurityModels = new ObservableCollection<UpdateSecurityModel>();

        /// <summary>
        /// Filled on Next with slots whose sequence already appears in SelectedQuestionList; on
        /// submit each entry becomes its own update request.
        /// </summary>
        private ObservableCollection<UpdateSecurityModel> setSecurityModels = new ObservableCollection<UpdateSecurityModel>();

        private ObservableCollection<string> securityQuestionsDescription = new ObservableCollection<string>();

        /// <summary>
        /// Busy indicator set while loading or submitting; the load and submit methods set it back
        /// to false on their normal and exception paths.
        /// </summary>
        private bool isSecurityQuestionActivityInProgress;

        /// <summary>
        /// Slot one's answer; its rules come from AddValidationRulesToAnswer and it is blanked
        /// whenever slot one's picker changes.
        /// </summary>
        private ValidatableObject<string> securityQuestionAnswer = new ValidatableObject<string>();

        /// <summary>
        /// Slot one's picker value, the chosen question text. ResetContents replaces the object and
        /// re-adds its required rule; ValidateSecuirtyQuestionOne adds the cross-question rule each
        /// time it runs.
        /// </summary>
        private ValidatableObject<string> selectedSecurityQuestion = new ValidatableObject<string>();

        private ValidatableObject<string> securityQuestionTwoAnswer = new ValidatableObject<string>();

        private ValidatableObject<string> selectedSecurityQuestionTwo = new ValidatableObject<string>();

        private ValidatableObject<string> securityQuestionThreeAnswer = new ValidatableObject<string>();

        private ValidatableObject<string> selectedSecurityQuestionThree = new ValidatableObject<string>();

        private ValidatableObject<string> securityQuestionFourAnswer = new ValidatableObject<string>();

        private ValidatableObject<string> selectedSecurityQuestionFour = new ValidatableObject<string>();
        /// <summary>
        /// Used only to attach the answer rules in AddValidationRulesToAnswer.
        /// </summary>
        private IHelper helper;
        /// <summary>
        /// Compared with the literal "Submit" in OnNextClickedAsync; with any other text, Next
        /// builds the model lists but sends nothing.
        /// </summary>
        private string buttonText;

        // enable the next button if all fields are pass validation
        private bool canEnableNextButton;

        // store the destination page
        private string destinationPage;

        #endregion

        #endregion

        #region constructor

        /// <summary>
        /// Only stores services and wires commands. No validation rules are attached here, so
        /// ResetContents must run before validation has any effect.
        /// </summary>
        public CreateSecurityQuestionViewModal(IDalsalinNavigationService navigationService, IAccountService accountService, IAuthenticationService authenticationService, INetworkStateManager networkStateManager, IHelper helper, IDialogService dialogService, ICredentialsService credentialsService) : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.networkStateManager = networkStateManager;
            this.authenticatedService = authenticationService;
            this.credentialsService = credentialsService;
            this.helper = helper;
            Summary = new Summary();
            // The answer commands validate one picker/answer pair and refresh the Next button; the
            // selection commands rebuild and rerun the cross-question rules.
            ValidateAnswerCommand = new Command(OnAnswerEditingCompleted);
            ValidateAnswerTwoCommand = new Command(OnAnswerTwoEditingCompleted);
            ValidateAnswerThreeCommand = new Command(OnAnswerThreeEditingCompleted);
            ValidateAnswerFourCommand = new Command(OnAnswerFourEditingCompleted);
            // The async lambda becomes an async void action, so exceptions must be handled inside
            // OnNextClickedAsync, which its outer catch and finally do.
            this.NewAndSubmitCommand = new Command(async () => await OnNextClickedAsync());
            ValidateSecurityQuestionSelection = new Command(OnSecurityQuestionSelected);
            ValidateSecurityQuestionTwoSelection = new Command(OnSecurityQuestionSelectedTwo);
            ValidateSecurityQuestionThreeSelection = new Command(OnSecurityQuestionSelectedThree);
            ValidateSecurityQuestionFourSelection = new Command(OnSecurityQuestionSelectedFour);
        }

        #endregion

        #region Properties

        public ICommand ValidateAnswerTwoCommand { get; set; }

        public ICommand ValidateAnswerThreeCommand { get; set; }

        public ICommand ValidateAnswerFourCommand { get; set; }

        public ICommand ValidateAnswerCommand { get; set; }

        public ICommand ValidateSecurityQuestionSelection { get; set; }

        public ICommand ValidateSecurityQuestionTwoSelection { get; set; }

        public ICommand ValidateSecurityQuestionThreeSelection { get; set; }

        public ICommand ValidateSecurityQuestionFourSelection { get; set; }

        public ICommand NewAndSubmitCommand { get; set; }

        public bool IsSecurityQuestionActivityInProgress
        {
            get
            {
                return isSecurityQuestionActivityInProgress;
            }
            set
            {
                Set(ref isSecurityQuestionActivityInProgress, value);
            }
        }

        public CreateAccountInfo AccountInfo { get; set; }
        public string ButtonText
        {
            get { return buttonText; }
            set { Set(ref buttonText, value); }
        }

        public int SequenceNumberOne
        {
            get { return sequenceNumberOne; }
            set { Set(ref sequenceNumberOne, value); }
        }

        public int SequenceNumberTwo
        {
            get { return sequenceNumberTwo; }
            set { Set(ref sequenceNumberTwo, value); }
        }

        public int SequenceNumberThree
        {
            get { return sequenceNumberThree; }
            set { Set(ref sequenceNumberThree, value); }
        }

        public int SequenceNumberFour
        {
            get { return sequenceNumberFour; }
            set { Set(ref sequenceNumberFour, value); }
        }

        public List<UpdateSecurityModel> ListSecurityQuestion {
            get { return listSecurityQuestion; }
            set { Set(ref listSecurityQuestion, value); }
        }

        /// <summary>
        /// Exposes securityQuestionsDescription, the description strings shown as picker choices.
        /// </summary>
        public ObservableCollection<string> SecurityQuestions
        {
            get { return securityQuestionsDescription; }
            set { Set(ref securityQuestionsDescription, value); }
        }

        public ObservableCollection<UpdateSecurityModel> UpdateSecurityModels
        {
            get { return updateSecurityModels; }
            set { Set(ref updateSecurityModels, value); }
        }

        public ObservableCollection<UpdateSecurityModel> SetSecurityModels
        {
            get { return setSecurityModels; }
            set { Set(ref setSecurityModels, value); }
        }

        public ValidatableObject<string> SelectedSecurityQuestion
        {
            get { return selectedSecurityQuestion; }
            set { Set(ref selectedSecurityQuestion, value); }
        }

        public List<SelectedSecurityQuestion> SelectedQuestionList
        {
            get { return selectedQuestionList; }
            set { Set(ref selectedQuestionList, value); }
        }


        public ValidatableObject<string> SecurityQuestionAnswer
        {
            get { return securityQuestionAnswer; }
            set { Set(ref securityQuestionAnswer, value); }
        }

        public ValidatableObject<string> SelectedSecurityQuestionTwo
        {
            get { return selectedSecurityQuestionTwo; }
            set { Set(ref selectedSecurityQuestionTwo, value); }
        }

        /// <summary>
        /// Uses this class's own NotifyPropertyChanged instead of Set, so the PropertyChanged event
        /// declared below fires even when the same instance is assigned again.
        /// </summary>
        public Summary Summary
        {
            get { return summary;  }
            set
            {
                summary = value;
                NotifyPropertyChanged(nameof(Summary));
            }
        }

        public ValidatableObject<string> SecurityQuestionTwoAnswer
        {
            get { return securityQuestionTwoAnswer; }
            set { Set(ref securityQuestionTwoAnswer, value); }
        }

        public ValidatableObject<string> SelectedSecurityQuestionThree
        {
            get { return selectedSecurityQuestionThree; }
            set { Set(ref selectedSecurityQuestionThree, value); }
        }

        public ValidatableObject<string> SecurityQuestionThreeAnswer
        {
            get { return securityQuestionThreeAnswer; }
            set { Set(ref securityQuestionThreeAnswer, value); }
        }

        public ValidatableObject<string> SelectedSecurityQuestionFour
        {
            get { return selectedSecurityQuestionFour; }
            set { Set(ref selectedSecurityQuestionFour, value); }
        }

        public ValidatableObject<string> SecurityQuestionFourAnswer
        {
            get { return securityQuestionFourAnswer; }
            set { Set(ref securityQuestionFourAnswer, value); }
        }

        public string DestinationPage
        {
            get
            {
                return destinationPage;
            }

            set
            {
                Set(ref destinationPage, value);
            }
        }

        // Enable/Disable the Next Button if all fields are valid
        public bool CanEnableNextButton
        {
            get { return canEnableNextButton; }
            set { Set(ref canEnableNextButton, value); }
        }

        #endregion

        #region Implement INotifyPropertyChanged
        #region Events/Delegates
        /// Event raised when a property on this page has a new value.
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event declared in this class; CallerMemberName fills in the
        /// calling member's name when no name is passed.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion

        /// Property that checks if an item was tapped.
        /// This flag is used for preventing multiple clicks.
        /// Naming of the variable should be the same name that is used to bind with the XAML.
        public bool IsTapped { get; set; }
        #endregion

        /// Call this to reset everything to default state
        public void ResetContents()
        {
            // The new picker objects are assigned first, because the rule methods below add rules
            // through the backing fields, which the property setters have just updated. The answer
            // objects are not replaced here, so their rules are added to the existing objects on
            // every call.
            SelectedSecurityQuestion = new ValidatableObject<string>();
            SelectedSecurityQuestionTwo = new ValidatableObject<string>();
            SelectedSecurityQuestionThree = new ValidatableObject<string>();
            SelectedSecurityQuestionFour = new ValidatableObject<string>();
            AddValidationRuleToSelectSecurityQuestion();
            AddValidationRuleToSelectSecurityTwoQuestion();
            AddValidationRuleToSelectSecurityThreeQuestion();
            AddValidationRuleToSelectSecurityFourQuestion();
            AddValidationRulesToAnswer();
        }

        /// Sets the validation rule for the selected security question one picker field
        public void AddValidationRuleToSelectSecurityQuestion()
        {
            // Uses the backing field, which is the same object as SelectedSecurityQuestion because
            // the property setter writes through to it.
            AddIsNullOrEmptyRule(selectedSecurityQuestion, Constants.SecurityQuestionValidationMessage);
        }

        /// Sets the validation rule for the selected security question two picker field
        public void AddValidationRuleToSelectSecurityTwoQuestion()
        {
            AddIsNullOrEmptyRule(selectedSecurityQuestionTwo, Constants.SecurityQuestionValidationMessage);
        }

        /// Sets the validation rule for the selected security question three picker field
        public void AddValidationRuleToSelectSecurityThreeQuestion()
        {
            AddIsNullOrEmptyRule(selectedSecurityQuestionThree, Constants.SecurityQuestionValidationMessage);
        }

        /// Sets the validation rule for the selected security question four picker field
        public void AddValidationRuleToSelectSecurityFourQuestion()
        {
            AddIsNullOrEmptyRule(selectedSecurityQuestionFour, Constants.SecurityQuestionValidationMessage);
        }

        /// Sets the validation rule for the selected security question one picker field 
        public void AddSecurityQuestionOneValidationRule()
        {
            // The list holds the other three pickers' string values as they are at this moment,
            // not the objects. Later picker changes are not reflected in it, so
            // ValidateSecuirtyQuestionOne clears and re-adds this rule to refresh it. A picker
            // that is still unset contributes null.
            SelectedSecurityQuestion.Validations.Add((IValidationRule<string>)new SecurityQuestionValidationRule<string>()
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string> { selectedSecurityQuestionTwo?.Value, selectedSecurityQuestionThree?.Value, selectedSecurityQuestionFour?.Value }
            });
        }

        /// Sets the validation rule for the selected security question two picker field 
        public void AddSecurityQuestionTwoValidationRule()
        {
            // Same as slot one's rule, built from slots one, three and four.
            SelectedSecurityQuestionTwo.Validations.Add((IValidationRule<string>)new SecurityQuestionValidationRule<string>()
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string> { selectedSecurityQuestion?.Value, selectedSecurityQuestionThree?.Value, selectedSecurityQuestionFour?.Value }
            });
        }

        /// Sets the validation rule for the selected security question three picker field 
        public void AddSecurityQuestionThreeValidationRule()
        {
            // Same as slot one's rule, built from slots one, two and four.
            SelectedSecurityQuestionThree.Validations.Add((IValidationRule<string>)new SecurityQuestionValidationRule<string>()
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string> { selectedSecurityQuestion?.Value, selectedSecurityQuestionTwo?.Value, selectedSecurityQuestionFour?.Value }
            });
        }

        /// Sets the validation rule for the selected security question four picker field 
        public void AddSecurityQuestionFourValidationRule()
        {
            // Same as slot one's rule, built from slots one, three and two.
            SelectedSecurityQuestionFour.Validations.Add((IValidationRule<string>)new SecurityQuestionValidationRule<string>()
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string> { selectedSecurityQuestion?.Value, selectedSecurityQuestionThree?.Value, selectedSecurityQuestionTwo?.Value }
            });
        }

        /// check if current value in the question one is valid based on validation rule
        public void ValidateSecuirtyQuestionOne()
        {
            // Clearing first stops rules from piling up across calls and discards the stale
            // snapshot of the other pickers. The required rule is re-added because Clear removes
            // it too.
            SelectedSecurityQuestion.Validations.Clear();
            AddValidationRuleToSelectSecurityQuestion();
            AddSecurityQuestionOneValidationRule();
            // An unset picker is skipped, so a change to another picker does not show a required
            // error on a slot the user has not reached yet.
            if (this.SelectedSecurityQuestion.Value != null)
            {
                SelectedSecurityQuestion.Validate();
            }
        }

        /// check if current value in the question two is valid based on validation rule
        public void ValidateSecuirtyQuestionTwo()
        {
            // Same rebuild-then-validate sequence as slot one, for slot two.
            SelectedSecurityQuestionTwo.Validations.Clear();
            AddValidationRuleToSelectSecurityTwoQuestion();
            AddSecurityQuestionTwoValidationRule();
            if (this.SelectedSecurityQuestionTwo.Value != null)
            {
                SelectedSecurityQuestionTwo.Validate();
            }
        }

        /// check if current value in the question three is valid based on validation rule
        public void ValidateSecuirtyQuestionThree()
        {
            // Same rebuild-then-validate sequence as slot one, for slot three.
            SelectedSecurityQuestionThree.Validations.Clear();
            AddValidationRuleToSelectSecurityThreeQuestion();
            AddSecurityQuestionThreeValidationRule();
            if (this.SelectedSecurityQuestionThree.Value != null)
            {
                SelectedSecurityQuestionThree.Validate();
            }
        }

        /// check if current value in the question four is valid based on validation rule
        public void ValidateSecuirtyQuestionFour()
        {
            // Same rebuild-then-validate sequence as slot one, for slot four.
            SelectedSecurityQuestionFour.Validations.Clear();
            AddValidationRuleToSelectSecurityFourQuestion();
            AddSecurityQuestionFourValidationRule();
            if (this.SelectedSecurityQuestionFour.Value != null)
            {
                SelectedSecurityQuestionFour.Validate();
            }
        }

        /// validate is not null or empty field, add a message if it is empty
        /// the field needs to be validated
        /// warning message
        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            // Each call adds another rule object without checking for an existing one, which is
            // why the Validate methods clear the list before re-adding.
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string>()
            {
                ValidationMessage = validationMessage
            });
        }
        #region Command Actions
        public void OnSecurityQuestionSelected()
        {
            // Returns while another guarded handler or Next is running. IsTapped is cleared in
            // finally, including after the early return for a null value below.
            if (IsTapped)
                return;

            try
            {
                IsTapped = true;

                // A null value, such as right after ResetContents, leaves all fields unchanged.
                if (selectedSecurityQuestion.Value == null)
                    return;

                // All four pickers are re-validated, not just this one, because each
                // cross-question rule holds a snapshot of the other pickers' values. A change here
                // can change another picker's result.
                ValidateSecuirtyQuestionOne();
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionTwo();
                // The answer is blanked because it belonged to the previously selected question.
                this.SecurityQuestionAnswer.Value = string.Empty;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnSecurityQuestionSelected");
            }
            finally
            {
                IsTapped = false;
            }
        }

        /// <summary>
        /// Same flow as OnSecurityQuestionSelected for slot two; only the re-validation order and
        /// which answer is blanked differ.
        /// </summary>
        public void OnSecurityQuestionSelectedTwo()
        {
            if (IsTapped)
                return;

            try
            {
                IsTapped = true;

                if (selectedSecurityQuestionTwo.Value == null)
                    return;

                ValidateSecuirtyQuestionTwo();
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionOne();
                this.SecurityQuestionTwoAnswer.Value = string.Empty;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnSecurityQuestionSelectedTwo");
            }
            finally
            {
                IsTapped = false;
            }
        }

        /// <summary>
        /// Same flow as OnSecurityQuestionSelected for slot three, re-validating in the order two,
        /// four, three, one.
        /// </summary>
        public void OnSecurityQuestionSelectedThree()
        {
            if (IsTapped)
                return;

            try
            {
                IsTapped = true;

                if (selectedSecurityQuestionThree.Value == null)
                    return;

                ValidateSecuirtyQuestionTwo();
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionOne();
                this.SecurityQuestionThreeAnswer.Value = string.Empty;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnSecurityQuestionSelectedThree");
            }
            finally
            {
                IsTapped = false;
            }
        }
        /// <summary>
        /// Same flow as OnSecurityQuestionSelected for slot four, re-validating in the order two,
        /// four, three, one.
        /// </summary>
        public void OnSecurityQuestionSelectedFour()
        {
            if (IsTapped)
                return;

            try
            {
                IsTapped = true;

                if (selectedSecurityQuestionFour.Value == null)
                    return;
                ValidateSecuirtyQuestionTwo();
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionOne();
                this.SecurityQuestionFourAnswer.Value = string.Empty;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnSecurityQuestionSelectedFour");
            }
            finally
            {
                IsTapped = false;
            }
        }
        #endregion

        public async Task LoadSecurityQuestions()
        {
            try
            {
                IsSecurityQuestionActivityInProgress = true;
                // Both lists are cleared first so that repeated loads do not duplicate entries;
                // the loop then fills them in step.
                SecurityQuestions.Clear();
                securityQuestions.Clear();
                var response = await FetchSecurityQuestions();
                // A null response (offline, HTTP error or any other failure inside
                // FetchSecurityQuestions) and an empty list both lead to the error dialog, whose
                // OK action navigates back. Offline, the user therefore sees the connectivity
                // alert first and this dialog after it.
                if (response?.SecurityQuestions?.Count > 0)
                {
                    foreach (var question in response.SecurityQuestions)
                    {
                        SecurityQuestions.Add(question.Description);
                        securityQuestions.Add(question);
                    }
                }
                else
                {
                    await dialogService.ShowError("We had a problem loading the security questions. Please try again.", Constants.AlertTitle, AppResources.OKParameter, () => navigationService.GoBackAsync());
                }

                IsSecurityQuestionActivityInProgress = false;
            }
            catch (Exception ex)
            {
                IsSecurityQuestionActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), "LoadSecurityQuestions");
            }
        }

        /// <summary>
        /// Returns null instead of throwing for each failure it handles: no network (alert shown),
        /// HttpRequestExceptionEx (its message shown) or any other exception (logged).
        /// </summary>
        public async Task<SecurityQuestionsLegacyResponse> FetchSecurityQuestions()
        {
            try
            {
                // The connection state is mapped to a resource string and compared, which amounts
                // to checking that IsConnected is false.
                if ((networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return null;

                }
                return await this.authenticatedService.GetSecurityQuestionsAsync();
            }
            catch (HttpRequestExceptionEx httpRequestExceptionEx) 
            {
                ShowAlertDialog(httpRequestExceptionEx.Message, "", "");
                return null;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "FetchSecurityQuestions");
                return null;
            }
        }

        /// <summary>
        /// Fills the pickers with the server's saved questions. Summary.securityQuestionsSet
        /// decides how many slots may be filled: with a count of 2, entries with sequence 3 or 4
        /// are ignored. A count outside 1 to 4 matches no case and fills nothing, although
        /// SelectedQuestionList still holds the whole list.
        /// </summary>
        public async Task LoadSelectedSecurityQuestion()
        {
            try
            {
                IsSecurityQuestionActivityInProgress = true;

                // If the fetch returns null, reading response.securityQuestions throws. The catch
                // below then logs the exception and clears the busy flag, leaving
                // SelectedQuestionList as it was.
                var response = await FetchSelectedSecurityQuestions();
                SelectedQuestionList = response.securityQuestions;
                Summary.securityQuestionsSet = response.summary.securityQuestionsSet;

                foreach (var securityQuestions in SelectedQuestionList)
                {
                    switch (Summary.securityQuestionsSet)
                    {
                        case 1:
                            if (securityQuestions.sequence == 1)
                            {
                                SelectedSecurityQuestion.Value = securityQuestions.question;
                                this.SequenceNumberOne = securityQuestions.sequence;
                            }
                            break;
                        case 2:
                            if (securityQuestions.sequence == 1)
                            {
                                SelectedSecurityQuestion.Value = securityQuestions.question;
                                this.SequenceNumberOne = securityQuestions.sequence;
                            }
                            else if (securityQuestions.sequence == 2)
                            {
                                this.SelectedSecurityQuestionTwo.Value = securityQuestions.question;
                                this.SequenceNumberTwo = securityQuestions.sequence;
                            }
                            break;
                        case 3:
                            if (securityQuestions.sequence == 1)
                            {
                                this.SelectedSecurityQuestion.Value = securityQuestions.question;
                                this.SequenceNumberOne = securityQuestions.sequence;
                            }
                            else if (securityQuestions.sequence == 2)
                            {
                                this.SelectedSecurityQuestionTwo.Value = securityQuestions.question;
                                this.SequenceNumberTwo = securityQuestions.sequence;
                            }
                            else if (securityQuestions.sequence == 3)
                            {
                                this.SelectedSecurityQuestionThree.Value = securityQuestions.question;
                                this.SequenceNumberThree = securityQuestions.sequence;
                            }
                            break;
                        // In this case any sequence other than 1, 2 or 3 lands in slot four. For
                        // example, an entry with sequence 5 fills slot four and sets
                        // SequenceNumberFour to 5.
                        case 4:
                            if (securityQuestions.sequence == 1)
                            {
                                this.SelectedSecurityQuestion.Value = securityQuestions.question;
                                this.SequenceNumberOne = securityQuestions.sequence;
                            }
                            else if (securityQuestions.sequence == 2)
                            {
                                this.SelectedSecurityQuestionTwo.Value = securityQuestions.question;
                                this.SequenceNumberTwo = securityQuestions.sequence;
                            }
                            else if (securityQuestions.sequence == 3)
                            {
                                this.SelectedSecurityQuestionThree.Value = securityQuestions.question;
                                this.SequenceNumberThree = securityQuestions.sequence;
                            }
                            else
                            {
                                this.SelectedSecurityQuestionFour.Value = securityQuestions.question;
                                this.SequenceNumberFour = securityQuestions.sequence;
                            }
                            break;
                    }
                }

                IsSecurityQuestionActivityInProgress = false;
            }
            catch (Exception ex)
            {
                IsSecurityQuestionActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), "LoadSelectedSecurityQuestion");
            }
        }

        /// <summary>
        /// Same pattern as FetchSecurityQuestions, passing true to
        /// GetSelectedSecurityQuestion_Micro. Its error paths also clear the busy flag, and the
        /// HTTP error shows ErrorDetails?.Message instead of the exception message.
        /// </summary>
        public async Task<SelectedSecurityQuestionResponse> FetchSelectedSecurityQuestions()
        {
            try
            {
                if ((networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return null;

                }
                return await this.authenticatedService.GetSelectedSecurityQuestion_Micro(true);
            }
            catch (HttpRequestExceptionEx httpRequestExceptionEx)
            {
                ShowAlertDialog(httpRequestExceptionEx.ErrorDetails?.Message, "", "");
                IsSecurityQuestionActivityInProgress = false;
                return null;                
            }
            catch (Exception ex)
            {
                IsSecurityQuestionActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), "FetchSelectedSecurityQuestions");
                return null;

            }
        }

        #region binding event handling

        /// <summary>
        /// Returns early only when both the answer and the picker are null. If either is set, both
        /// are validated so that a missing partner shows its own error, and then the Next button
        /// state is recomputed.
        /// </summary>
        public void OnAnswerEditingCompleted()
        {
            if (securityQuestionAnswer.Value == null && SelectedSecurityQuestion.Value == null)
            {
                return;
            }
            SelectedSecurityQuestion.Validate();
            securityQuestionAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Same pair validation as slot one, for slot two.
        /// </summary>
        public void OnAnswerTwoEditingCompleted()
        {
            if (securityQuestionTwoAnswer.Value == null && selectedSecurityQuestionTwo.Value == null)
            {
                return;
            }
            SelectedSecurityQuestionTwo.Validate();
            securityQuestionTwoAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Same pair validation as slot one, for slot three.
        /// </summary>
        public void OnAnswerThreeEditingCompleted()
        {
            if (securityQuestionThreeAnswer.Value == null && selectedSecurityQuestionThree.Value == null)
            {
                return;
            }
            SelectedSecurityQuestionThree.Validate();
            securityQuestionThreeAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Same pair validation as slot one, for slot four.
        /// </summary>
        public void OnAnswerFourEditingCompleted()
        {
            if (securityQuestionFourAnswer.Value == null && selectedSecurityQuestionFour.Value == null)
            {
                return;
            }
            SelectedSecurityQuestionFour.Validate();
            securityQuestionFourAnswer.Validate();
            UpdateNextButtonStatus();
        }

        public void OnAnswerUnfocused()
        {
        }

        #endregion


        #region validation
        /// <summary>
        /// Adds two rules to each answer through the helper: required, then a length range between
        /// Constants.AnswerMinimumLength and Constants.AnswerMaxLength. ResetContents calls this
        /// without recreating the answer objects, so each call adds another pair of rules.
        /// </summary>
        public void AddValidationRulesToAnswer()
        {
            helper.AddIsNullOrEmptyRule(securityQuestionAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
            helper.AddIsNullOrEmptyRule(securityQuestionTwoAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionTwoAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
            helper.AddIsNullOrEmptyRule(securityQuestionThreeAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionThreeAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
            helper.AddIsNullOrEmptyRule(securityQuestionFourAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionFourAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
        }

        /// <summary>
        /// GetValueOrDefault turns a null IsValid into false, so any field that has never been
        /// validated keeps this false. All eight fields must be true.
        /// </summary>
        public bool IsAllFieldsValid() => (selectedSecurityQuestion.IsValid.GetValueOrDefault() && securityQuestionAnswer.IsValid.GetValueOrDefault() && selectedSecurityQuestionTwo.IsValid.GetValueOrDefault() && securityQuestionTwoAnswer.IsValid.GetValueOrDefault() && selectedSecurityQuestionThree.IsValid.GetValueOrDefault() && securityQuestionThreeAnswer.IsValid.GetValueOrDefault() && selectedSecurityQuestionFour.IsValid.GetValueOrDefault() && securityQuestionFourAnswer.IsValid.GetValueOrDefault());

        public void UpdateNextButtonStatus()
        {
            // The flag is flipped only when it differs from IsAllFieldsValid, so Set reports a
            // change only on a real transition. A false flag with all fields valid becomes true; a
            // true flag with one invalid field becomes false.
            if (this.canEnableNextButton != this.IsAllFieldsValid())
            {
                this.CanEnableNextButton = !this.canEnableNextButton;
            }
        }

        #endregion

        #region Update and Set
        public async Task OnNextClickedAsync()
        {
            // Unlike the picker handlers, this sets IsTapped only after validation passes, so a
            // tap on an invalid form does not block other handlers.
            if (this.IsTapped)
            {
                return;
            }
            IsSecurityQuestionActivityInProgress = true;
            // Both model lists are cleared before anything else, so entries from a previous
            // attempt are not sent again.
            this.UpdateSecurityModels.Clear();
            this.SetSecurityModels.Clear();
            
            try
            {
                // When any field is invalid, nothing is sent; the else branch validates all eight
                // fields so that every error message appears.
                if (IsAllFieldsValid())
                {
                    this.IsTapped = true;


                    // A slot is added only when both its question and answer are non-null, and the
                    // answer is trimmed. For example, if SelectedQuestionList holds sequences 1
                    // and 2, slots one and two go to SetSecurityModels and slots three and four go
                    // to UpdateSecurityModels.
                    if (this.SelectedSecurityQuestion.Value != null && this.SecurityQuestionAnswer.Value != null)
                    {
                        UpdateSecurityModel secuityQuestionAnswerOne = new UpdateSecurityModel() { sequence = 1, question = this.SelectedSecurityQuestion.Value, answer = this.SecurityQuestionAnswer.Value.Trim() };
                        if (SelectedQuestionList.Any(z => z.sequence == secuityQuestionAnswerOne.sequence))
                        {
                            SetSecurityModels.Add(secuityQuestionAnswerOne);
                        }
                        else
                        {
                            UpdateSecurityModels.Add(secuityQuestionAnswerOne);
                        }
                    }
                    if (this.SelectedSecurityQuestionTwo.Value != null && this.SecurityQuestionTwoAnswer.Value != null)
                    {
                        UpdateSecurityModel secuityQuestionAnswerTwo = new UpdateSecurityModel() { sequence = 2, question = this.SelectedSecurityQuestionTwo.Value, answer = this.SecurityQuestionTwoAnswer.Value.Trim() };
                        if (SelectedQuestionList.Any(z => z.sequence == secuityQuestionAnswerTwo.sequence))
                        {
                            SetSecurityModels.Add(secuityQuestionAnswerTwo);
                        }
                        else
                        {
                            UpdateSecurityModels.Add(secuityQuestionAnswerTwo);
                        }
                    }
                    if (this.SelectedSecurityQuestionThree.Value != null && this.SecurityQuestionThreeAnswer.Value != null)
                    {
                        UpdateSecurityModel secuityQuestionAnswerThree = new UpdateSecurityModel() { sequence = 3, question = this.SelectedSecurityQuestionThree.Value, answer = this.SecurityQuestionThreeAnswer.Value.Trim() };
                        if (SelectedQuestionList.Any(z => z.sequence == secuityQuestionAnswerThree.sequence))
                        {
                            SetSecurityModels.Add(secuityQuestionAnswerThree);
                        }
                        else
                        {
                            UpdateSecurityModels.Add(secuityQuestionAnswerThree);
                        }
                    }
                    if (this.SelectedSecurityQuestionFour.Value != null && this.SecurityQuestionFourAnswer.Value != null)
                    {
                        UpdateSecurityModel secuityQuestionAnswerFour = new UpdateSecurityModel() { sequence = 4, question = this.SelectedSecurityQuestionFour.Value, answer = this.SecurityQuestionFourAnswer.Value.Trim() };
                        if (SelectedQuestionList.Any(z => z.sequence == secuityQuestionAnswerFour.sequence))
                        {
                            SetSecurityModels.Add(secuityQuestionAnswerFour);
                        }
                        else
                        {
                            UpdateSecurityModels.Add(secuityQuestionAnswerFour);
                        }
                    }

                    // Only the literal "Submit" sends anything; with any other ButtonText the
                    // method ends after building the lists.
                    if (this.ButtonText == "Submit")
                    {
                        // updateSetValue ends up holding only the count from the last update
                        // response, and SetValue the count from the setup response. Either one is
                        // 0 when its response or summary is null.
                        int updateSetValue = 0;
                        int SetValue = 0;
                        ListSecurityQuestion = new List<UpdateSecurityModel>();

                        ListSecurityQuestion.AddRange(UpdateSecurityModels); 
                        
                        try
                        {
                            if (SetSecurityModels != null)
                            {
                                // Each existing slot is sent as its own request, awaited in order.
                                // An exception from one request skips the remaining requests and
                                // goes to the catches below.
                                foreach (var set in SetSecurityModels)
                                {
                                    var response = await this.authenticatedService.UpdateSelectedSecurityQuestion_Micro(set.sequence, set.question, set.answer);
                                    updateSetValue = response?.summary?.securityQuestionsSet ?? 0;
                                    // Once the server reports that at least the required number of
                                    // questions are set, the stored status is saved as false. The
                                    // same check follows the setup call.
                                    if (response?.summary != null&& response.summary.minimumSecurityQuestionsRequired <= response.summary.securityQuestionsSet)
                                    {
                                        credentialsService.SaveSecurityQuestionStatus(false);
                                    }
                                }
                            }
                        
                            // ListSecurityQuestion was assigned just above, so this block always
                            // runs, even when UpdateSecurityModels was empty.
                            if (ListSecurityQuestion != null)
                            {
                                var response = await this.authenticatedService.SetUpSecurityQuestion_Micro(ListSecurityQuestion);
                                SetValue = response?.summary?.securityQuestionsSet ?? 0;
                                if (response?.summary != null && response.summary.minimumSecurityQuestionsRequired <= response.summary.securityQuestionsSet)
                                {
                                    credentialsService.SaveSecurityQuestionStatus(false);
                                }
                            }

                            // Success depends on the setup response reporting 4 questions set;
                            // both success branches execute SubmitCommand on the view model
                            // obtained from App.Locator. Any other count shows the failure alert.
                            if (updateSetValue == 4 && SetValue == 4)
                            {
                                App.Locator.SetUpSecurityQuestionViewModal.SubmitCommand.Execute(null);
                                IsSecurityQuestionActivityInProgress = false; 
                            }
                            else if (SetValue == 4)
                            {
                                App.Locator.SetUpSecurityQuestionViewModal.SubmitCommand.Execute(null);
                            }
                            else
                            {
                                IsSecurityQuestionActivityInProgress = false;
                                ShowAlertDialog("Your Security Question update has failed", "We're sorry.", "");
                            }
                        }
                        catch (ServiceAuthenticationException serviceAuthException)
                        {
                            // Falls back to a generic message when the exception or its
                            // ErrorResponse carries no message.
                            var errorMessage = serviceAuthException?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.";
                            ShowAlertDialog(errorMessage, "", "");
                            IsSecurityQuestionActivityInProgress = false;

                        }
                        catch (HttpRequestExceptionEx httpRequestExceptionEx)
                        {
                            string message = httpRequestExceptionEx?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.";
                            // Once the alert is dismissed, all eight fields are validated again so
                            // that their messages are refreshed on screen.
                            await ShowAlertDialog(message, "", "");
                            IsSecurityQuestionActivityInProgress = false;
                            selectedSecurityQuestion.Validate();
                            securityQuestionAnswer.Validate();
                            selectedSecurityQuestionTwo.Validate();
                            securityQuestionTwoAnswer.Validate();
                            selectedSecurityQuestionThree.Validate();
                            securityQuestionThreeAnswer.Validate();
                            selectedSecurityQuestionFour.Validate();
                            securityQuestionFourAnswer.Validate();
                        }                    
                        catch (Exception ex)
                        {
                            ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                            IsSecurityQuestionActivityInProgress = false;
                            App.Telemetry.Error(ex, GetType(), "OnNextClickedAsync");
                        }
                    }
                }
                else
                {
                    selectedSecurityQuestion.Validate();
                    securityQuestionAnswer.Validate();
                    selectedSecurityQuestionTwo.Validate();
                    securityQuestionTwoAnswer.Validate();
                    selectedSecurityQuestionThree.Validate();
                    securityQuestionThreeAnswer.Validate();
                    selectedSecurityQuestionFour.Validate();
                    securityQuestionFourAnswer.Validate();
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner submit block, such as errors while building
                // the model lists.
                IsSecurityQuestionActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), "OnNextClickedAsync");
            }
            finally
            {
                // Runs on every exit, so IsTapped and the busy flag are reset however the method
                // ends, including after a successful SubmitCommand.
                IsTapped = false;
                IsSecurityQuestionActivityInProgress = false;
            }
        }
        #endregion

    }
}
