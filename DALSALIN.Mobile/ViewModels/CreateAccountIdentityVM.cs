/*
 * Runs the security-question step of account creation: it loads questions from the authentication
 * service into a picker list, lets the user pick a question and type an answer in each of four
 * slots, and, on Next, stores the pairs in AccountInfo and navigates to the credentials page.
 * ResetContents creates fresh ValidatableObject instances and attaches the rules; the answer
 * fields get no rules anywhere else. Each picker change runs all four ValidateSecuirtyQuestionX
 * methods, because the uniqueness rule for a slot copies the other three slots' values at the
 * moment it is built and must be rebuilt to see later changes. Answer edits and ResetContents end
 * in UpdateNextButtonStatus, which keeps CanEnableNextButton equal to IsAllFieldsValid. IsTapped
 * is one flag shared by the four selection handlers and OnNextClickedAsync; while it is set, any
 * of them that starts returns at once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// View model for the four-question identity step; it holds the eight validatable fields and
    /// the commands the page binds to.
    /// </summary>
    public class CreateAccountIdentityVM : ExtendedViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Injected services: account, authentication (the source of the question list), network
        /// state, and the helper that builds the answer validation rules.
        /// </summary>
        private IAccountService accountService;
        private IAuthenticationService authenticatedService;
        private INetworkStateManager networkStateManager;
        private IHelper helper;
        /// <summary>
        /// Backing value for CanEnableNextButton; UpdateNextButtonStatus reads it directly to tell
        /// whether the bound property has to change.
        /// </summary>
        private bool canEnableNextButton;
        /// <summary>
        /// Optional target page that is copied into AccountInfo before navigating on.
        /// </summary>
        private string destinationPage;
        /// <summary>
        /// Pairs built on Next, in slot order with sequence 1 to 4, then copied into
        /// AccountInfo.SecurityModel.
        /// </summary>
        private ObservableCollection<UpdateSecurityModel> updateSecurityModels = new ObservableCollection<UpdateSecurityModel>();
        /// <summary>
        /// Full question objects from the service, filled in the same order as
        /// securityQuestionsDescription, so index i in one list matches index i in the other.
        /// </summary>
        public List<CreateAccountLegacySecurityQuestionInfo> securityQuestions = new List<CreateAccountLegacySecurityQuestionInfo>();
        /// <summary>
        /// Question descriptions only, the strings the four pickers show and the values the
        /// Selected fields hold.
        /// </summary>
        private ObservableCollection<string> securityQuestionsDescription = new ObservableCollection<string>();
        /// <summary>
        /// Each slot has a pair of fields: the chosen question text and the typed answer, both
        /// holding their own validation rules.
        /// </summary>
        private ValidatableObject<string> securityQuestionAnswer = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestion = new ValidatableObject<string>();
        private ValidatableObject<string> securityQuestionTwoAnswer = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestionTwo = new ValidatableObject<string>();
        private ValidatableObject<string> securityQuestionThreeAnswer = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestionThree = new ValidatableObject<string>();
        private ValidatableObject<string> securityQuestionFourAnswer = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestionFour = new ValidatableObject<string>();
        #endregion

        #region Public Constructor
        /// <summary>
        /// Parameterized constructor of the CreateAccountIdentityVM class.
        /// </summary>
        public CreateAccountIdentityVM(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, IAuthenticationService authenticatedService, INetworkStateManager networkStateManager, IHelper helper)
            : base(navigationService, dialogService)
        {
            // Keep the services for the fetch and validation calls below; navigationService and
            // dialogService go to the base class.
            this.accountService = accountService;
            this.networkStateManager = networkStateManager;
            this.authenticatedService = authenticatedService;
            this.helper = helper;
            // Answer commands come in two kinds per slot: the Editing ones validate as the user
            // types, and the EditingCompleted ones trim first and then validate.
            ValidateAnswerCommand = new Command(OnAnswerEditing);
            ValidateAnswerTwoCommand = new Command(OnAnswerTwoEditing);
            ValidateAnswerThreeCommand = new Command(OnAnswerThreeEditing);
            ValidateAnswerFourCommand = new Command(OnAnswerFourEditing);
            ValidateAnswerEditingCompletedCommand = new Command (OnAnswerEditingCompleted);
            ValidateAnswerTwoEditingCompletedCommand = new Command (OnAnswerTwoEditingCompleted);
            ValidateAnswerThreeEditingCompletedCommand = new Command (OnAnswerThreeEditingCompleted);
            ValidateAnswerFourEditingCompletedCommand = new Command(OnAnswerFourEditingCompleted);
            // The lambda awaits the async handler; OnNextClickedAsync catches its own exceptions,
            // so none escape the command.
            NextCommand = new Command(async () => await OnNextClickedAsync());
            // Selection commands, one per picker, each revalidating all four slots for duplicate
            // questions.
            ValidateSecurityQuestionSelection = new Command(OnSecurityQuestionSelected);
            ValidateSecurityQuestionTwoSelection = new Command(OnSecurityQuestionSelectedTwo);
            ValidateSecurityQuestionThreeSelection = new Command(OnSecurityQuestionSelectedThree);
			ValidateSecurityQuestionFourSelection = new Command(OnSecurityQuestionSelectedFour);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Must be assigned before Next is used, because OnNextClickedAsync writes SecurityModel
        /// into this object and passes it as the navigation parameter.
        /// </summary>
        public CreateAccountInfo AccountInfo { get; set; }

        /// <summary>
        /// Container for storing all security questions.
        /// </summary>
        public ObservableCollection<string> SecurityQuestions
        {
            get
            {
                // The pickers bind here; LoadSecurityQuestions clears and refills this same
                // instance rather than replacing it.
                return securityQuestionsDescription;
            }
            set
            {
                // Replacing the collection goes through Set so that bindings see the new instance.
                Set(ref securityQuestionsDescription, value);
            }
        }

        /// <summary>
        /// Container for storing all security questions.
        /// </summary>
        public ObservableCollection<UpdateSecurityModel> UpdateSecurityModels
        {
            get
            {
                // Rebuilt by OnNextClickedAsync every time Next is handled.
                return updateSecurityModels;
            }
            set
            {
                Set(ref updateSecurityModels, value);
            }
        }
        /// <summary>
        /// Contains the Selected Security Question.
        /// </summary>
        public ValidatableObject<string> SelectedSecurityQuestion
        {
            get
            {
                // Holds the question text picked for slot one; the handlers compare it with the
                // other slots' values.
                return selectedSecurityQuestion;
            }
            set
            {
                // Assigning replaces the whole ValidatableObject, and rules on the old instance
                // are lost, which is why ResetContents adds rules again after each assignment.
                Set(ref selectedSecurityQuestion, value);
            }
        }
        /// <summary>
        /// Contains the Security Question Answer.
        /// </summary>
        public ValidatableObject<string> SecurityQuestionAnswer
        {
            get
            {
                // Answer for slot one; the helper attaches its required and length rules in
                // AddValidationRulesToAnswerFields.
                return securityQuestionAnswer;
            }
            set
            {
                // As with the question fields, a new instance set here has no rules until
                // AddValidationRulesToAnswerFields runs again.
                Set(ref securityQuestionAnswer, value);
            }
        }

        /// <summary>
        /// Contains the Selected Security Question.
        /// </summary>
        public ValidatableObject<string> SelectedSecurityQuestionTwo
        {
            get
            {
                // Slot two's chosen question, checked against slots one, three and four.
                return selectedSecurityQuestionTwo;
            }
            set
            {
                // Replacing this drops its rules; ValidateSecuirtyQuestionTwo rebuilds them on the
                // next selection.
                Set(ref selectedSecurityQuestionTwo, value);
            }
        }
        /// <summary>
        /// Contains the Security Question Answer.
        /// </summary>
        public ValidatableObject<string> SecurityQuestionTwoAnswer
        {
            get
            {
                // Slot two's answer, trimmed and validated by the Two editing handlers.
                return securityQuestionTwoAnswer;
            }
            set
            {
                Set(ref securityQuestionTwoAnswer, value);
            }
        }
        /// <summary>
        /// Contains the Selected Security Question.
        /// </summary>
        public ValidatableObject<string> SelectedSecurityQuestionThree
        {
            get
            {
                // Slot three's chosen question, checked against slots one, two and four.
                return selectedSecurityQuestionThree;
            }
            set
            {
                // Replaced instances start empty of rules, as with the other slots.
                Set(ref selectedSecurityQuestionThree, value);
            }
        }
        /// <summary>
        /// Contains the Security Question Answer.
        /// </summary>
        public ValidatableObject<string> SecurityQuestionThreeAnswer
        {
            get
            {
                // Slot three's answer, handled by the Three editing commands.
                return securityQuestionThreeAnswer;
            }
            set
            {
                Set(ref securityQuestionThreeAnswer, value);
            }
        }

        /// <summary>
        /// Contains the Selected Security Question.
        /// </summary>
        public ValidatableObject<string> SelectedSecurityQuestionFour
        {
            get
            {
                // Slot four's chosen question, checked against slots one, two and three.
                return selectedSecurityQuestionFour;
            }
            set
            {
                // Replaced instances start empty of rules until ResetContents or
                // ValidateSecuirtyQuestionFour adds them.
                Set(ref selectedSecurityQuestionFour, value);
            }
        }

        /// <summary>
        /// Contains the Security Question Answer.
        /// </summary>
        public ValidatableObject<string> SecurityQuestionFourAnswer
        {
            get
            {
                // Slot four's answer, handled by the Four editing commands.
                return securityQuestionFourAnswer;
            }
            set
            {
                Set(ref securityQuestionFourAnswer, value);
            }
        }

        /// <summary>
        /// Container for storing destination navigation page.
        /// </summary>
        public string DestinationPage
        {
            get
            {
                // Null means no destination is set, and AccountInfo.DestinationNavigationPage is
                // then left as it was.
                return destinationPage;
            }
            set
            {
                // Set notifies bindings of the change, like the other properties.
                Set(ref destinationPage, value);
            }
        }

        /// <summary>
        /// Flag indicating the status of Next button.
        /// </summary>
        public bool CanEnableNextButton
        {
            get
            {
                // Bound to the Next button's enabled state.
                return canEnableNextButton;
            }
            set
            {
                // Written only by UpdateNextButtonStatus, and only when the validity of the form
                // has changed.
                Set(ref canEnableNextButton, value);
            }
        }

        /// <summary>
        /// Guards against reentry: each guarded handler sets it on entry and clears it in finally,
        /// so a return from inside the try still resets it.
        /// </summary>
        public bool IsTapped { get; set; }

        /// <summary>
        /// Bound to answer text changes of slots two to four; ValidateAnswerCommand covers slot
        /// one.
        /// </summary>
        public ICommand ValidateAnswerTwoCommand { get; set; }
        public ICommand ValidateAnswerThreeCommand { get; set; }
        public ICommand ValidateAnswerFourCommand { get; set; }
        public ICommand ValidateAnswerCommand { get; set; }
        /// <summary>
        /// Bound to the end of editing of each answer field; these commands trim the answer before
        /// validating it.
        /// </summary>
        public ICommand ValidateAnswerEditingCompletedCommand { get; set; }
        public ICommand ValidateAnswerTwoEditingCompletedCommand { get; set; }
        public ICommand ValidateAnswerThreeEditingCompletedCommand { get; set; }
        public ICommand ValidateAnswerFourEditingCompletedCommand { get; set; }
        /// <summary>
        /// Bound to picker selection changes, one per slot.
        /// </summary>
        public ICommand ValidateSecurityQuestionSelection { get; set; }
        public ICommand ValidateSecurityQuestionTwoSelection { get; set; }
        public ICommand ValidateSecurityQuestionThreeSelection { get; set; }
        public ICommand ValidateSecurityQuestionFourSelection { get; set; }
        /// <summary>
        /// Runs OnNextClickedAsync.
        /// </summary>
        public ICommand NextCommand { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reset the contents of the Security Response Object for the selected account.
        /// </summary>
        public void ResetContents()
        {
            // Fresh answer objects drop old values and old rules, so rules are not stacked when
            // the form is reset more than once.
            SecurityQuestionAnswer = new ValidatableObject<string>();
            SecurityQuestionTwoAnswer = new ValidatableObject<string>();
            SecurityQuestionThreeAnswer = new ValidatableObject<string>();
            SecurityQuestionFourAnswer = new ValidatableObject<string>();
            SelectedSecurityQuestion = new ValidatableObject<string>();
            // Must come after the four answer assignments, because it adds rules to whatever
            // objects the backing fields hold at call time.
            AddValidationRulesToAnswerFields();
            SelectedSecurityQuestion = new ValidatableObject<string>();
            // The backing field now holds the instance just created by the property setter, so the
            // rule goes on the current object.
            AddValidationRuleToSecurityQuestion(selectedSecurityQuestion);
            SelectedSecurityQuestionTwo = new ValidatableObject<string>();
            // Same pattern for slot two: a new object, then the required rule.
            AddValidationRuleToSecurityQuestion(selectedSecurityQuestionTwo);
            SelectedSecurityQuestionThree = new ValidatableObject<string>();
            AddValidationRuleToSecurityQuestion(selectedSecurityQuestionThree);
            SelectedSecurityQuestionFour = new ValidatableObject<string>();
            // Only the required rule is added here; the uniqueness rule is added later, on the
            // next picker change, by the ValidateSecuirtyQuestionX methods.
            AddValidationRuleToSecurityQuestion(selectedSecurityQuestionFour);
            // Recomputes the button state from the fresh objects so that it matches the cleared
            // form.
            UpdateNextButtonStatus();
        }

        /// <summary>
        ///Validates the empty string.
        /// </summary>
        public void AddValidationRuleToSecurityQuestion(ValidatableObject<string> securityQuestion)
        {
            // Question pickers use only the required rule with the shared selection message;
            // duplicates are handled by SecurityQuestionValidationRule.
            AddIsNullOrEmptyRule(securityQuestion, Constants.SecurityQuestionValidationMessage);
        }

        /// <summary>
        /// Add a validation rule to check whether the text is null or empty.
        /// </summary>
        /// <param name="fieldToBeValidated">Field that needs to be validated against this rule</param>
        /// <param name="validationMessage">Validation message to be attached for this rule</param>
        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            // Appends a rule, so calling this twice on one object gives two rules and two
            // messages; the Validate methods clear the list first to avoid that.
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        /// <summary>
        /// This method is invoked when user selects a value from the Security Question list box.
        /// </summary>
        public void OnSecurityQuestionSelected()
        {
            // Skips when another selection handler or Next is running.
            if (IsTapped)
                return;

            try
            {
                IsTapped = true;
                // A null value (a cleared picker) skips validation and leaves the answer
                // untouched; finally still resets IsTapped.
                if (selectedSecurityQuestion.Value == null)
                {
                    return;
                }

                // All four slots are revalidated because changing slot one can create or remove a
                // duplicate in any of the others, for example slots one and three both hold A, and
                // slot one changes to B, so rebuilding slot three's rule with the list B, two,
                // four clears slot three's error.
                ValidateSecuirtyQuestionOne();
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionTwo();

                // The answer is cleared because it was typed for the previous question.
                SecurityQuestionAnswer.Value = string.Empty;
            }
            catch (System.Exception ex)
            {
                // Errors are logged and not rethrown, so the picker stays usable.
                App.Telemetry.Error(ex, GetType(), "OnSecurityQuestionSelected");
            }
            finally
            {
                // Releases the shared guard whatever path the try took.
                IsTapped = false;
            }
        }

        /// <summary>
        /// This method is invoked when user selects a value from the Security Question list box.
        /// </summary>
        public void OnSecurityQuestionSelectedTwo()
        {
            // Same guard as slot one.
            if(IsTapped)
                return;

            try
            {
                IsTapped = true;
                // A cleared picker for slot two skips all revalidation.
                if (selectedSecurityQuestionTwo.Value == null)
                {
                    return;
                }
               
                // Slot two is validated first, then the other three, so each rule is rebuilt
                // against the current values.
                ValidateSecuirtyQuestionTwo();
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionOne();
                // Clears the slot two answer that went with the old question.
                SecurityQuestionTwoAnswer.Value = string.Empty;
            
            }
            catch (System.Exception ex)
            {
                // Logged under this handler's name to tell it apart from the other slots.
                App.Telemetry.Error(ex, GetType(), "OnSecurityQuestionSelectedTwo");
            }
            finally
            {
                IsTapped = false;
            }
        }

        /// <summary>
        /// This method is invoked when user selects a value from the Security Question list box.
        /// </summary>
        public void OnSecurityQuestionSelectedThree()
        {
            // Guard shared with the other handlers and Next.
            if (IsTapped)
                return;
            try
            {
                IsTapped = true;
                // A null selection in slot three ends the handler here.
                if (selectedSecurityQuestionThree.Value == null)
                {
                    return;
                }
                // All four slots are rebuilt and validated after slot three changes.
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionTwo();
                ValidateSecuirtyQuestionOne();
                // Clears the slot three answer for the newly chosen question.
                SecurityQuestionThreeAnswer.Value = string.Empty;
            }
            catch (System.Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnSecurityQuestionSelectedThree");
            }
            finally
            {
                IsTapped = false;
            }
        }

        /// <summary>
        /// This method is invoked when user selects a value from the Security Question list box.
        /// </summary>
        public void OnSecurityQuestionSelectedFour()
        {
            // Guard shared with the other handlers and Next.
            if (IsTapped)
                return;
            try
            {
                IsTapped = true;
                // A null selection in slot four ends the handler here.
                if (selectedSecurityQuestionFour.Value == null)
                {
                    return;
                }
                // Revalidates from slot four down to slot one.
                ValidateSecuirtyQuestionFour();
                ValidateSecuirtyQuestionThree();
                ValidateSecuirtyQuestionTwo();
                ValidateSecuirtyQuestionOne();
                ValidateSecuirtyQuestionOne();
                // Clears the slot four answer for the newly chosen question.
                SecurityQuestionFourAnswer.Value = string.Empty;
            }
            catch (System.Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnSecurityQuestionSelectedFour");
            }
            finally
            {
                IsTapped = false;
            }
        }

        /// <summary>
        /// Fetches the security questions by using service provider.
        /// </summary>
        public async void LoadSecurityQuestions()
        {
            try
            {
                // Shows the busy indicator while the request runs.
                IsActivityInProgress = true;
                // Both lists are cleared together so that they stay in the same order and a second
                // load does not duplicate entries.
                SecurityQuestions.Clear();
                securityQuestions.Clear();



                // Gets null when offline, on an HTTP error or on any other exception; see
                // FetchSecurityQuestions.
                var response = await FetchSecurityQuestions();
                // The null-conditional chain makes a null response, a null list and an empty list
                // all fail the comparison and fall through to the error dialog.
                if (response?.SecurityQuestions?.Count > 0)
                {
                    foreach (var item in response.SecurityQuestions)
                    {
                        // The description goes to the picker and the full object to the parallel
                        // list, at the same index.
                        SecurityQuestions.Add(item.Description);
                        securityQuestions.Add(item);
                    }
                }
                else
                {
                    //notify user that we need to try again later
                    await dialogService.ShowError("We had a problem loading the security questions. Please try again.", Constants.AlertTitle, AppResources.OKParameter, () => navigationService.GoBackAsync());
                }
                
            }
            catch (System.Exception ex)
            {
                // Exceptions, including those from the dialog, are logged here.
                App.Telemetry.Error(ex, GetType(), "LoadSecurityQuestions");
            }
            // Placed after the try/catch rather than in finally, it still runs after success and
            // after caught exceptions.
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Fetch the security questions by invoking service call
        /// </summary>
        /// <returns>Result of service call.</returns>
        public async Task<SecurityQuestionsLegacyResponse> FetchSecurityQuestions()
        {
            try
            {
                // Maps IsConnected to one of two resource strings and compares it with the
                // not-connected one; when offline the user is alerted and the service is not
                // called.
                if ((networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) ==
                    AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert,
                        AppResources.OKParameter);
                    // Null here makes LoadSecurityQuestions show its own retry dialog as well, so
                    // an offline user sees two dialogs in turn.
                    return null;
                }

                // The only network call in this view model; its result goes straight back to
                // LoadSecurityQuestions.
                var response =  await authenticatedService.GetSecurityQuestionsAsync();
                return response;
            }
            catch (HttpRequestExceptionEx e)
            {
                // HTTP failures show the exception message and return null instead of logging.
                await ShowAlertDialog(e.Message, "", "");
                return null;
            }
            catch (System.Exception ex)
            {
                // Other exceptions are logged and fall through to the final null.
                App.Telemetry.Error(ex, GetType(), "FetchSecurityQuestions");
            }
            return null;
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer is being edited.
        /// </summary>
        public void OnAnswerEditing()
        {
            // Null means the field has not been touched yet, so no message is shown.
            if(securityQuestionAnswer.Value == null)
                return;

            // Validates the raw text while typing; trimming waits until editing is finished.
            securityQuestionAnswer.Validate();
            UpdateNextButtonStatus();
        }   

        /// <summary>
        /// Called when the SecurityQuestion Answer field editing is completed/ Validates the SecurityQuestion Answer
        /// </summary>
        public void OnAnswerEditingCompleted()
        {
            if (securityQuestionAnswer.Value == null)
                return;
            // TrimStart followed by TrimEnd has the effect of Trim, for example "  blue  " becomes
            // "blue"; each assignment sets Value on its own.
            securityQuestionAnswer.Value = securityQuestionAnswer.Value.TrimStart();
            securityQuestionAnswer.Value = securityQuestionAnswer.Value.TrimEnd();
            // Validates the trimmed value, so an answer made only of spaces becomes empty and
            // fails the required rule.
            securityQuestionAnswer.Validate();
            // Keeps the Next button in step with the new validity.
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer is being edited.
        /// </summary>
        public void OnAnswerTwoEditing()
        {
            // Untouched slot two answer, nothing to validate.
            if (securityQuestionTwoAnswer.Value == null)
                return;

            // Live validation for slot two, untrimmed.
            securityQuestionTwoAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer field editing is completed/ Validates the SecurityQuestion Answer
        /// </summary>
        public void OnAnswerTwoEditingCompleted()
        {
            if (securityQuestionTwoAnswer.Value == null)
                return;
            // Trims the slot two answer once editing ends.
            securityQuestionTwoAnswer.Value = securityQuestionTwoAnswer.Value.TrimStart();
            securityQuestionTwoAnswer.Value = securityQuestionTwoAnswer.Value.TrimEnd();
            // Validates the trimmed slot two answer and refreshes the button.
            securityQuestionTwoAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer is being edited.
        /// </summary>
        public void OnAnswerThreeEditing()
        {
            // Untouched slot three answer, nothing to validate.
            if (securityQuestionThreeAnswer.Value == null)
                return;

            // Live validation for slot three, untrimmed.
            securityQuestionThreeAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer field editing is completed/ Validates the SecurityQuestion Answer
        /// </summary>
        public void OnAnswerThreeEditingCompleted()
        {
            if (securityQuestionThreeAnswer.Value == null)
                return;
            // Trims the slot three answer once editing ends.
            securityQuestionThreeAnswer.Value = securityQuestionThreeAnswer.Value.TrimStart();
            securityQuestionThreeAnswer.Value = securityQuestionThreeAnswer.Value.TrimEnd();
            // Validates the trimmed slot three answer and refreshes the button.
            securityQuestionThreeAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer is being edited.
        /// </summary>
        public void OnAnswerFourEditing()
        {
            // Untouched slot four answer, nothing to validate.
            if (securityQuestionFourAnswer.Value == null)
                return;

            // Live validation for slot four, untrimmed.
            securityQuestionFourAnswer.Validate();
            UpdateNextButtonStatus();
        }

        /// <summary>
        /// Called when the SecurityQuestion Answer field editing is completed/ Validates the SecurityQuestion Answer
        /// </summary>
        public void OnAnswerFourEditingCompleted()
        {
            if (securityQuestionFourAnswer.Value == null)
                return;
            // Trims the slot four answer once editing ends.
            securityQuestionFourAnswer.Value = securityQuestionFourAnswer.Value.TrimStart();
            securityQuestionFourAnswer.Value = securityQuestionFourAnswer.Value.TrimEnd();
            // Validates the trimmed slot four answer and refreshes the button.
            securityQuestionFourAnswer.Validate();
            UpdateNextButtonStatus();
        }
        /// <summary>
        /// This method adds the validation rules to Answer fields.
        /// </summary>
        public void AddValidationRulesToAnswerFields()
        {
            // Each answer gets two rules in this order: required, then a length range between the
            // shared minimum and maximum constants, checked on trimmed text.
            helper.AddIsNullOrEmptyRule(securityQuestionAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
            // Slots two to four get the same pair with the same messages.
            helper.AddIsNullOrEmptyRule(securityQuestionTwoAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionTwoAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
            helper.AddIsNullOrEmptyRule(securityQuestionThreeAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionThreeAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);
            helper.AddIsNullOrEmptyRule(securityQuestionFourAnswer, Constants.SecurityQuestionAnswerRequiredValidationMessage);
            helper.AddRangeValidationWithTrimRule(securityQuestionFourAnswer, Constants.AnswerMinimumLength, Constants.AnswerMaxLength, Constants.SelectedAnsweValidationErrorMessage);

        }

        public void AddWhiteSpaceRulesToAnswer()
        {
            // Adds a regex rule to the slot one answer only; other slots are not given it.
            AddRegexPatternMatchRule(securityQuestionAnswer, "Cannot begin with whitespace", @" ^[\S]+");
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestion"/>, if selected question already been chosen from other 3 security questions.
        /// </summary>
        public void AddSecurityQuestionOneValidationRule()
        {
            // The list copies the other three values when the rule is built, so later picker
            // changes are seen only after ValidateSecuirtyQuestionOne rebuilds it; an empty slot
            // puts null in the list.
            SelectedSecurityQuestion.Validations.Add(new SecurityQuestionValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string>()
                {
                    SelectedSecurityQuestionTwo?.Value,
                    SelectedSecurityQuestionThree?.Value,
                    SelectedSecurityQuestionFour?.Value
                },

            });
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestionTwo"/>, if selected question already been chosen from other 3 security questions.
        /// </summary>
        public void AddSecurityQuestionTwoValidationRule()
        {
            // Slot two's rule copies slots one, three and four at build time.
            SelectedSecurityQuestionTwo.Validations.Add(new SecurityQuestionValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string>()
                {
                    SelectedSecurityQuestion?.Value,
                    SelectedSecurityQuestionThree?.Value,
                    SelectedSecurityQuestionFour?.Value
                },


            });
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestionThree"/>, if selected question already been chosen from other 3 security questions.
        /// </summary>
        public void AddSecurityQuestionThreeValidationRule()
        {
            // Slot three's rule copies slots one, two and four at build time.
            SelectedSecurityQuestionThree.Validations.Add(new SecurityQuestionValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string>()
                {
                    SelectedSecurityQuestion?.Value,
                    SelectedSecurityQuestionTwo?.Value,
                    SelectedSecurityQuestionFour?.Value
                }
            });
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestionFour"/>, if selected question already been chosen from other 3 security questions.
        /// </summary>
        public void AddSecurityQuestionFourValidationRule()
        {
            // Slot four's rule copies slots one, three and two at build time.
            SelectedSecurityQuestionFour.Validations.Add(new SecurityQuestionValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmSecurityQuestionOneValidationErrorMessage,
                ValidatableQuestions = new List<string>()
                {
                    SelectedSecurityQuestion?.Value,
                    SelectedSecurityQuestionThree?.Value,
                    SelectedSecurityQuestionTwo?.Value
                },
            }); ;
        }


        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestion"/> value(<see cref="DALSALIN.Mobile.Validations.Common.SecurityQuestionValidationRule{T}"/>), if it conflicts with other 3 security question values.
        /// </summary>
        public void ValidateSecuirtyQuestionOne()
        {
            // Clearing first means each call leaves exactly the required rule and one fresh
            // uniqueness rule, instead of adding more on every selection.
            SelectedSecurityQuestion.Validations.Clear();
            AddValidationRuleToSecurityQuestion(SelectedSecurityQuestion);
            AddSecurityQuestionOneValidationRule();
            // An empty picker is not validated, so an untouched slot shows no required message
            // while the others are checked.
            if (SelectedSecurityQuestion.Value != null)
            {
                SelectedSecurityQuestion.Validate();
            }
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestionTwo"/> value(<see cref="DALSALIN.Mobile.Validations.Common.SecurityQuestionValidationRule{T}"/>), if it conflicts with other 3 security question values.
        /// </summary>
        public void ValidateSecuirtyQuestionTwo()
        {
            // Same rebuild for slot two: clear, then the required and uniqueness rules.
            SelectedSecurityQuestionTwo.Validations.Clear();
            AddValidationRuleToSecurityQuestion(SelectedSecurityQuestionTwo);
            AddSecurityQuestionTwoValidationRule();
            // Validation runs only when slot two has a value.
            if (SelectedSecurityQuestionTwo.Value != null)
            {
                SelectedSecurityQuestionTwo.Validate();
            }
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestionThree"/> value(<see cref="DALSALIN.Mobile.Validations.Common.SecurityQuestionValidationRule{T}"/>), if it conflicts with other 3 security question values.
        /// </summary>
        public void ValidateSecuirtyQuestionThree()
        {
            // Same rebuild for slot three.
            SelectedSecurityQuestionThree.Validations.Clear();
            AddValidationRuleToSecurityQuestion(SelectedSecurityQuestionThree);
            AddSecurityQuestionThreeValidationRule();
            // Validation runs only when slot three has a value.
            if (SelectedSecurityQuestionThree.Value != null)
            {
                SelectedSecurityQuestionThree.Validate();
            }
        }

        /// <summary>
        /// Validates the <see cref="SelectedSecurityQuestionFour"/> value(<see cref="DALSALIN.Mobile.Validations.Common.SecurityQuestionValidationRule{T}"/>), if it conflicts with other 3 security question values.
        /// </summary>
        public void ValidateSecuirtyQuestionFour()
        {
            // Same rebuild for slot four.
            SelectedSecurityQuestionFour.Validations.Clear();
            AddValidationRuleToSecurityQuestion(SelectedSecurityQuestionFour);
            AddSecurityQuestionFourValidationRule();
            // Validation runs only when slot four has a value.
            if (SelectedSecurityQuestionFour.Value != null)
            {
                SelectedSecurityQuestionFour.Validate();
            }
        }

        /// <summary>
        /// Adds the regex pattern match rule.
        /// </summary>
        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            // Appends the rule, so repeated calls stack several regex rules on one field.
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string>
            {
                ValidationMessage = validationMessage,
                RegexPatternTobeMatched = regexPatternToBeMatched
            });
        }

        /// <summary>
        /// This method confirms that all the fields are filled with valid values.
        /// </summary>
        public bool IsAllFieldsValid()
        {
            // Needs all eight fields valid; one invalid question or answer disables Next.
            return selectedSecurityQuestion.IsValid == true && securityQuestionAnswer.IsValid == true
                && selectedSecurityQuestionTwo.IsValid == true && securityQuestionTwoAnswer.IsValid == true
                && selectedSecurityQuestionThree.IsValid == true && securityQuestionThreeAnswer.IsValid == true
                && selectedSecurityQuestionFour.IsValid == true && securityQuestionFourAnswer.IsValid == true;
        }

        /// <summary>
        /// This method updates the Next button status based on the validity of the form fields.
        /// </summary>
        public void UpdateNextButtonStatus()
        {
            // Changes the property only on a mismatch, for example stored false while the form is
            // now valid sets it to true, and equal values cause no change.
            if (canEnableNextButton != IsAllFieldsValid())
            {
                CanEnableNextButton = !canEnableNextButton;
            }
        }

        /// <summary>
        /// This method is invoked when Next button is being clicked.
        /// </summary>
        public async Task OnNextClickedAsync()
        {
            // The list is rebuilt from the current fields on each press.
            UpdateSecurityModels.Clear();
            if (IsTapped)
                return;
            try
            {
                // The form is checked again here and not only through the button state.
                if (IsAllFieldsValid())
                {
                    // Set only on the valid path, which blocks selection handlers and a second
                    // Next until navigation returns.
                    IsTapped = true;
                    // A pair is added only when both question and answer are present; the answer
                    // is trimmed again on submit.
                    if (SelectedSecurityQuestion.Value != null && SecurityQuestionAnswer.Value != null)
                    {
                        var responseObject = new UpdateSecurityModel()
                        {
                            sequence = 1,
                            question = SelectedSecurityQuestion.Value,
                            answer = SecurityQuestionAnswer.Value.Trim()
                        };
                        UpdateSecurityModels.Add(responseObject);
                    }

                    // Slot two is added with sequence 2.
                    if (SelectedSecurityQuestionTwo.Value != null && SecurityQuestionTwoAnswer.Value != null)
                    {
                        var responseObject = new UpdateSecurityModel()
                        {
                            sequence = 2,
                            question = SelectedSecurityQuestionTwo.Value,
                            answer = SecurityQuestionTwoAnswer.Value.Trim()
                        };
                        UpdateSecurityModels.Add(responseObject);
                    }

                    // Slot three is added with sequence 3.
                    if (SelectedSecurityQuestionThree.Value != null && SecurityQuestionThreeAnswer.Value != null)
                    {
                        var responseObject = new UpdateSecurityModel()
                        {
                            sequence = 3,
                            question = SelectedSecurityQuestionThree.Value,
                            answer = SecurityQuestionThreeAnswer.Value.Trim()
                        };
                        UpdateSecurityModels.Add(responseObject);
                    }

                    // Slot four is added with sequence 4.
                    if (SelectedSecurityQuestionFour.Value != null && SecurityQuestionFourAnswer.Value != null)
                    {
                        var responseObject = new UpdateSecurityModel()
                        {
                            sequence = 4,
                            question = SelectedSecurityQuestionFour.Value,
                            answer = SecurityQuestionFourAnswer.Value.Trim()
                        };
                        UpdateSecurityModels.Add(responseObject);
                    }
                    // A new list each time, so pressing Next again does not add the pairs twice to
                    // AccountInfo.
                    AccountInfo.SecurityModel = new List<UpdateSecurityModel>();
                    AccountInfo.SecurityModel.AddRange(UpdateSecurityModels);


                    // DestinationPage is copied into AccountInfo only when set; either way the
                    // same credentials page is opened with AccountInfo.
                    if (DestinationPage != null)
                    {
                        AccountInfo.DestinationNavigationPage = DestinationPage;
                        await navigationService.NavigateToAsync("CreateAccountCredentialsPage", AccountInfo);
                    }
                    else
                        await navigationService.NavigateToAsync("CreateAccountCredentialsPage", AccountInfo);
                }
                else
                {
                    // On an invalid form all eight fields are validated so that each shows its
                    // message, including untouched ones skipped earlier.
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
            catch (System.Exception ex)
            {
                // Navigation or model errors are logged, and the user stays on this page.
                App.Telemetry.Error(ex, GetType(), "OnNextClickedAsync");
            }
            finally
            {
                // Releases the guard after navigation completes or fails.
                IsTapped = false;
            }
        }
        #endregion

    }
}
