/*
 * Runs the account security page. It shows the customer's name and the chosen contract account,
 * and lets the user change the username, the password, and each of four security questions with
 * its answer. OnAppearingAsync and OnRefreshed both call OnLoadInitializer. That method resets the
 * view flags, loads the question catalogue and the four chosen questions, takes the customer name
 * from Settings or from the customer service, and fetches the accounts; setting SelectedAccount
 * then starts ContractAccountSelectionChangedAsync. Every editor follows one path: an edit command
 * opens it and adds validation rules, the editing commands validate fields and flip the update
 * button, and an update command sends the change and closes the editor. The CanOpen flags, the
 * CanStopValidating flags and the Settings values are state shared by all of these steps.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using Microsoft.AppCenter.Analytics;
    using DALSALIN.Mobile.Exceptions;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations;
    using DALSALIN.Mobile.Validations.Common;
    using DALSALIN.Mobile.Validations.CreateAccount;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DALSALIN.Mobile.Resx;
    using Plugin.Settings;
    using System.Net;

    /// <summary>
    /// Account Security Page ViewModel Class
    /// </summary>
    public class AccountSecurityViewModel : ExtendedViewModelBase
    {
        #region Variable Declaration

        /// <summary>
        /// One sequence value per slot. LoadSelectedSecurityQuestionAsync fills a slot only when
        /// the sequence equals that slot's number, so a slot never returned by the server keeps the
        /// int default of 0. That 0 is then what its update handler sends.
        /// </summary>
        private int sequenceNumberOne;
        private int sequenceNumberTwo;
        private int sequenceNumberThree;
        private int sequenceNumberFour;
        /// <summary>
        /// Full customer name, taken from Settings.UserFullName or from the customer service.
        /// AccountFirstName is split from it, and the full reset in ResetPage empties it.
        /// </summary>
        private string accountName;
        private string accountNumber;
        private string accountFirstName;
        private string address;
        /// <summary>
        /// The account now shown. Assigning it through the public property always starts a
        /// selection change.
        /// </summary>
        private AccountInfo selectedAccount;
        /// <summary>
        /// Within this class the balance is only ever written as null, by ResetPage in both of its
        /// branches.
        /// </summary>
        private double? paymentBalance;
        /// <summary>
        /// Backs the picker icon flag. OnLoadInitializer raises it only for more than one account,
        /// and the full reset in ResetPage lowers it.
        /// </summary>
        private bool isAccountsPickerIconVisible;
        /// <summary>
        /// Account list for the picker. OnLoadInitializer replaces the whole collection rather than
        /// adding to this first instance.
        /// </summary>
        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        /// <summary>
        /// The service fields are set only in the constructor and are read later by the load and
        /// update methods.
        /// </summary>
        private IAccountService accountService;
        private IAppManager appManager;
        private IAuthenticationService authenticateService;
        private ICustomerService customerService;
        private ICredentialsService credentialsService;
        private IHelper helper;
        /// <summary>
        /// View flags that bind to the visibility of the default panels and edit panels on the
        /// page. The commands, cancel handlers and update handlers flip them in pairs.
        /// </summary>
        private bool canOpenUserNameEditView;
        private bool canOpenDefaultView;
        private bool canOpenEditableCredentialsView;
        private bool canOpenDefaultQuestionOneView;
        private bool canOpenDefaultQuestionTwoView;
        private bool canOpenDefaultQuestionThreeView;
        private bool canOpenDefaultQuestionFourView;
        private bool canOpenQuestionOneEditView;
        private bool canOpenQuestionTwoEditView;
        private bool canOpenQuestionThreeEditView;
        private bool canOpenQuestionFourEditView;
        /// <summary>
        /// Backing fields for the update buttons. The UpdateStatusOf methods read these raw fields
        /// to decide whether a property write is needed.
        /// </summary>
        private bool canEnableUpdateUsernameButton;
        private bool canEnableUpdateQuestionOneButton;
        private bool canEnableUpdateQuestionTwoButton;
        private bool canEnableUpdateQuestionThreeButton;
        private bool canEnableUpdateQuestionFourButton;
        private bool canEnableUpdatePasswordButton;
        /// <summary>
        /// The fetch methods use this injected manager. OnLoadInitializer instead resolves
        /// INetworkStateManager again through App.Locator.DependencyService.
        /// </summary>
        private INetworkStateManager networkStateManager;
        /// <summary>
        /// Per-slot picker sources. They start empty, LoadSecurityQuestionsAsync appends every
        /// description to them, and each edit command rebuilds its own one before the picker opens.
        /// </summary>
        private ObservableCollection<string> templistQuestionForOne = new ObservableCollection<string>();
        private ObservableCollection<string> templistQuestionForTwo = new ObservableCollection<string>();
        private ObservableCollection<string> templistQuestionForThree = new ObservableCollection<string>();
        private ObservableCollection<string> templistQuestionForFour = new ObservableCollection<string>();

        public List<string> OtherQuestionSelectedForOne = new List<string>();
        public List<string> OtherQuestionSelectedForTwo = new List<string>();
        public List<string> OtherQuestionSelectedForThree = new List<string>();
        public List<string> OtherQuestionSelectedForFour = new List<string>();
        /// <summary>
        /// Full catalogue records, refilled by LoadSecurityQuestionsAsync. As a public field rather
        /// than a property, it raises no change notification.
        /// </summary>
        public List<CreateAccountLegacySecurityQuestionInfo> securityQuestions = new List<CreateAccountLegacySecurityQuestionInfo>();

        /// <summary>
        /// Backs the SecurityQuestions property. It holds only the description text of every
        /// catalogue question, and each edit command filters it into its slot's picker list.
        /// </summary>
        private ObservableCollection<string> securityQuestionsDescription = new ObservableCollection<string>();
        /// <summary>
        /// Raw entries from the server's selected-question response.
        /// LoadSelectedSecurityQuestionAsync replaces the list as a whole on each successful fetch.
        /// </summary>
        private List<SelectedSecurityQuestion> selectedQuestionList = new List<SelectedSecurityQuestion>();

        /// <summary>
        /// Picker selection for each slot. Its Value is the question text that the slot's update
        /// handler sends, and the edit command presets it to the slot's saved question.
        /// </summary>
        private ValidatableObject<string> selectedSecurityQuestionOne = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestionTwo = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestionThree = new ValidatableObject<string>();
        private ValidatableObject<string> selectedSecurityQuestionFour = new ValidatableObject<string>();

        private string username = string.Empty;
        /// <summary>
        /// Saved question text for each slot. The edit commands compare picker entries against the
        /// other three, so these values must be current when an editor opens.
        /// </summary>
        private string questionOne = string.Empty;
        private string questionTwo = string.Empty;
        private string questionThree = string.Empty;
        private string questionFour = string.Empty;

        /// <summary>
        /// Hint fields carry their hint text at creation. The validation rules are added separately
        /// when editing starts.
        /// </summary>
        private ValidatableObjectForHintFields<string> currentuserName = new ValidatableObjectForHintFields<string>(new List<string>() { "At least 6 characters are required" });
        /// <summary>
        /// currentPassword is shared by the username form and the password form. A clear or rule
        /// change made by one form is therefore seen by the other, and ClearUsernameFields removes
        /// its rules entirely.
        /// </summary>
        private ValidatableObjectForHintFields<string> currentPassword = new ValidatableObjectForHintFields<string>(new List<string>() { "Password must be at least 8 characters long." }); private ValidatableObjectForHintFields<string> newPassword = new ValidatableObjectForHintFields<string>(new List<string>() { "Password must be at least 8 characters long." });
        /// <summary>
        /// Has no hint text. Its confirm rule keeps the new-password value that was current when
        /// the rule was built or last refreshed.
        /// </summary>
        private ValidatableObject<string> confirmPassword = new ValidatableObject<string>();

        /// <summary>
        /// Answer entry for each slot. The edit command and the answer handler append the range
        /// rules, and the update handler sends the value trimmed.
        /// </summary>
        private ValidatableObject<string> answerQuestionOne = new ValidatableObject<string>();
        private ValidatableObject<string> answerQuestionTwo = new ValidatableObject<string>();
        private ValidatableObject<string> answerQuestionThree = new ValidatableObject<string>();
        private ValidatableObject<string> answerQuestionFour = new ValidatableObject<string>();
        #endregion Variable Declaration

        #region Public Properties
        /// <summary>
        /// A plain auto-property, so writing it raises no change notification for bindings.
        /// </summary>
        public bool IsMakePaymentBalanceControlContentVisible { get; set; }

        /// <summary>
        /// This property and those below store through the inherited Set. Bindings are told of the
        /// new value, and the backing field is what the handlers read.
        /// </summary>
        public ValidatableObject<string> AnswerQuestionOne
        {
            get => answerQuestionOne;
            set => Set(ref answerQuestionOne, value);
        }

        public ValidatableObject<string> AnswerQuestionTwo
        {
            get => answerQuestionTwo;
            set => Set(ref answerQuestionTwo, value);
        }

        public ValidatableObject<string> AnswerQuestionThree
        {
            get => answerQuestionThree;
            set => Set(ref answerQuestionThree, value);
        }

        public ValidatableObject<string> AnswerQuestionFour
        {
            get => answerQuestionFour;
            set => Set(ref answerQuestionFour, value);
        }

        /// <summary>
        /// The username under edit. OnLoadInitializer and ClearUsernameFields set it from
        /// Settings.UserName, and a successful update writes it back there.
        /// </summary>
        public ValidatableObjectForHintFields<string> CurrentUserName
        {
            get => currentuserName;
            set => Set(ref currentuserName, value);
        }

        /// <summary>
        /// Current password for both forms. The username update and the password reset each send
        /// this value as proof of identity.
        /// </summary>
        public ValidatableObjectForHintFields<string> CurrentPassword
        {
            get => currentPassword;
            set => Set(ref currentPassword, value);
        }

        public ValidatableObjectForHintFields<string> NewPassword
        {
            get => newPassword;
            set => Set(ref newPassword, value);
        }

        /// <summary>
        /// Holds the repeated new password. Its confirm rule is compared against the reference
        /// value held inside that rule, not against NewPassword directly.
        /// </summary>
        public ValidatableObject<string> ConfirmPassword
        {
            get => confirmPassword;
            set => Set(ref confirmPassword, value);
        }

        /// <summary>
        /// Exposed as SecurityQuestions but backed by securityQuestionsDescription. This is the
        /// list of description strings, not the list of full records kept in the securityQuestions
        /// field.
        /// </summary>
        public ObservableCollection<string> SecurityQuestions
        {
            get => securityQuestionsDescription;
            set => Set(ref securityQuestionsDescription, value);
        }

        /// <summary>
        /// Picker source for slot one. The load fills it with every description, and
        /// QuestionOneEditCommand later rebuilds it without the questions saved in the other slots.
        /// </summary>
        public ObservableCollection<string> TemplistQuestionForOne
        {
            get => templistQuestionForOne;
            set => Set(ref templistQuestionForOne, value);
        }

        public ObservableCollection<string> TemplistQuestionForTwo
        {
            get => templistQuestionForTwo;
            set => Set(ref templistQuestionForTwo, value);
        }
        public ObservableCollection<string> TemplistQuestionForThree
        {
            get => templistQuestionForThree;
            set => Set(ref templistQuestionForThree, value);
        }
        public ObservableCollection<string> TemplistQuestionForFour
        {
            get => templistQuestionForFour;
            set => Set(ref templistQuestionForFour, value);
        }

        /// <summary>
        /// Set from the fetched response. Each entry's sequence and question text decide which slot
        /// it fills.
        /// </summary>
        public List<SelectedSecurityQuestion> SelectedQuestionList
        {
            get => selectedQuestionList;
            set => Set(ref selectedQuestionList, value);
        }

        /// <summary>
        /// Slot one's selection. Its setter raises notification twice: once through Set and once
        /// through this class's own event.
        /// </summary>
        public ValidatableObject<string> SelectedSecurityQuestionOne
        {
            get => selectedSecurityQuestionOne;
            set
            {
                Set(ref selectedSecurityQuestionOne, value);
                // Set has already raised its notification. This raises the PropertyChanged event
                // declared in this class as well.
                NotifyPropertyChanged("SelectedSecurityQuestionOne");
            }
        }

        /// <summary>
        /// Slots two to four notify through Set alone.
        /// </summary>
        public ValidatableObject<string> SelectedSecurityQuestionTwo
        {
            get => selectedSecurityQuestionTwo;
            set => Set(ref selectedSecurityQuestionTwo, value);
        }
        public ValidatableObject<string> SelectedSecurityQuestionThree
        {
            get => selectedSecurityQuestionThree;
            set => Set(ref selectedSecurityQuestionThree, value);
        }

        public ValidatableObject<string> SelectedSecurityQuestionFour
        {
            get => selectedSecurityQuestionFour;
            set => Set(ref selectedSecurityQuestionFour, value);
        }

        /// <summary>
        /// Written only by LoadSelectedSecurityQuestionAsync. Read by the matching update handler
        /// as the slot identifier it sends.
        /// </summary>
        public int SequenceNumberOne
        {
            get => sequenceNumberOne;
            set => Set(ref sequenceNumberOne, value);
        }

        public int SequenceNumberTwo
        {
            get => sequenceNumberTwo;
            set => Set(ref sequenceNumberTwo, value);
        }

        public int SequenceNumberThree
        {
            get => sequenceNumberThree;
            set => Set(ref sequenceNumberThree, value);
        }

        public int SequenceNumberFour
        {
            get => sequenceNumberFour;
            set => Set(ref sequenceNumberFour, value);
        }

        /// <summary>
        /// Shown name. OnLoadInitializer copies it into Settings.UserFullName whenever it was
        /// fetched from the service.
        /// </summary>
        public string AccountName
        {
            get => accountName;
            set => Set(ref accountName, value);
        }

        /// <summary>
        /// Trimmed account number of the selected account. ResetPage empties it before a new one is
        /// set.
        /// </summary>
        public string AccountNumber
        {
            get => accountNumber;
            set => Set(ref accountNumber, value);
        }

        /// <summary>
        /// First word of AccountName, set only when AccountName is not null or empty.
        /// </summary>
        public string AccountFirstName
        {
            get => accountFirstName;
            set => Set(ref accountFirstName, value);
        }

        /// <summary>
        /// First address line of the selected account. It becomes null when the account has no
        /// unformatted address or no first line.
        /// </summary>
        public string Address
        {
            get => address;
            set => Set(ref address, value);
        }

        public double? PaymentBalance
        {
            get => paymentBalance;
            set => Set(ref paymentBalance, value);
        }

        /// <summary>
        /// Bound to the drop-down icon visibility, so the picker can only be opened by tap when
        /// several accounts exist.
        /// </summary>
        public bool IsAccountsPickerIconVisible
        {
            get => isAccountsPickerIconVisible;
            set => Set(ref isAccountsPickerIconVisible, value);
        }

        /// <summary>
        /// Logic to show the username edit view
        /// </summary>
        public bool CanOpenUserNameEditView
        {
            // Lowered by UserNameEditCommand, raised by OnLoadInitializer when it resets the page,
            // and lowered again by cancel, by a successful username update, or after the new
            // sign-in.
            get => canOpenUserNameEditView;
            set => Set(ref canOpenUserNameEditView, value);
        }

        /// <summary>
        /// A single default flag covers both the username and password areas. Opening either editor
        /// changes it, and cancelling either one raises it.
        /// </summary>
        public bool CanOpenDefaultView
        {
            get => canOpenDefaultView;
            set => Set(ref canOpenDefaultView, value);
        }

        /// <summary>
        /// Visibility of the password editor. PasswordEditCommand toggles it, while the cancel
        /// handlers and the post-update steps set it to false.
        /// </summary>
        public bool CanOpenEditableCredentialsView
        {
            get => canOpenEditableCredentialsView;
            set => Set(ref canOpenEditableCredentialsView, value);
        }

        /// <summary>
        /// Each slot has a default flag and an edit flag. The edit command, the cancel handler, a
        /// successful update and OnLoadInitializer always set them opposite to each other.
        /// </summary>
        public bool CanOpenDefaultQuestionOneView
        {
            get => canOpenDefaultQuestionOneView;
            set => Set(ref canOpenDefaultQuestionOneView, value);
        }
        public bool CanOpenDefaultQuestionTwoView
        {
            get => canOpenDefaultQuestionTwoView;
            set => Set(ref canOpenDefaultQuestionTwoView, value);
        }
        public bool CanOpenDefaultQuestionThreeView
        {
            get => canOpenDefaultQuestionThreeView;
            set => Set(ref canOpenDefaultQuestionThreeView, value);
        }
        public bool CanOpenDefaultQuestionFourView
        {
            get => canOpenDefaultQuestionFourView;
            set => Set(ref canOpenDefaultQuestionFourView, value);
        }

        /// <summary>
        /// Opened only by the slot's edit command. Closed by cancel, by a successful update, or by
        /// OnLoadInitializer.
        /// </summary>
        public bool CanOpenQuestionOneEditView
        {
            get => canOpenQuestionOneEditView;
            set => Set(ref canOpenQuestionOneEditView, value);
        }

        public bool CanOpenQuestionTwoEditView
        {
            get => canOpenQuestionTwoEditView;
            set => Set(ref canOpenQuestionTwoEditView, value);
        }

        public bool CanOpenQuestionThreeEditView
        {
            get => canOpenQuestionThreeEditView;
            set => Set(ref canOpenQuestionThreeEditView, value);
        }

        public bool CanOpenQuestionFourEditView
        {
            get => canOpenQuestionFourEditView;
            set => Set(ref canOpenQuestionFourEditView, value);
        }

        /// <summary>
        /// Logic to enable the password update button
        /// </summary>
        public bool CanEnableUpdatePasswordButton
        {
            get => canEnableUpdatePasswordButton;
            set => Set(ref canEnableUpdatePasswordButton, value);
        }

        /// <summary>
        /// Logic to enable the username  update button
        /// </summary>
        public bool CanEnableUpdateUsernameButton
        {
            get => canEnableUpdateUsernameButton;
            set => Set(ref canEnableUpdateUsernameButton, value);
        }

        /// <summary>
        /// Bound to the enabled state of slot one's update button. The edit command lowers it, and
        /// UpdateStatusOfQuestionOneButton raises or lowers it from the answer's validity.
        /// </summary>
        public bool CanEnableUpdateQuestionOneButton
        {
            get => canEnableUpdateQuestionOneButton;
            set => Set(ref canEnableUpdateQuestionOneButton, value);
        }

        public bool CanEnableUpdateQuestionTwoButton
        {
            get => canEnableUpdateQuestionTwoButton;
            set => Set(ref canEnableUpdateQuestionTwoButton, value);
        }

        public bool CanEnableUpdateQuestionThreeButton
        {
            get => canEnableUpdateQuestionThreeButton;
            set => Set(ref canEnableUpdateQuestionThreeButton, value);
        }

        public bool CanEnableUpdateQuestionFourButton
        {
            get => canEnableUpdateQuestionFourButton;
            set => Set(ref canEnableUpdateQuestionFourButton, value);
        }

        /// <summary>
        /// Replacing the collection notifies bindings through Set. Clearing first also empties the
        /// old instance for any view still holding it.
        /// </summary>
        public ObservableCollection<AccountInfo> Accounts
        {
            get => accounts;
            set => Set(ref accounts, value);
        }

        /// <summary>
        /// Progresses and changes the contract account whenever new account is selected by the user from the selection
        /// </summary>
        public AccountInfo SelectedAccount
        {
            get => selectedAccount;
            set
            {
                Set(ref selectedAccount, value);
                // The task is started without awaiting it, so the setter returns before the
                // account change finishes. Errors are caught inside
                // ContractAccountSelectionChangedAsync.
                ContractAccountSelectionChangedAsync(value).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Raises this class's own PropertyChanged event instead of the inherited one. propertyName
        /// defaults to the calling member's name.
        /// </summary>
        protected void SetObservableProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Equal values cause no assignment and no notification.
            if (EqualityComparer<T>.Default.Equals(field, value)) { return; }
            field = value;
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Only NotifyPropertyChanged raises this event, because an event can only be invoked
        /// inside the class that declares it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first. With no handler attached the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reentry guard that ContractAccountSelectionChangedAsync raises at its start and lowers
        /// in its finally block.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; }
        /// <summary>
        /// Plain auto-properties that mute the editing handlers while fields are written in code.
        /// Toggling them notifies no view.
        /// </summary>
        public bool CanStopValidatingPasswordfields { get; set; }
        public bool CanStopValidatingUsernamefields { get; set; }
        public bool CanStopValidatingQuestionOnefields { get; set; }
        public bool CanStopValidatingQuestionTwofields { get; set; }
        public bool CanStopValidatingQuestionThreefields { get; set; }
        public bool CanStopValidatingQuestionFourfields { get; set; }

        /// <summary>
        /// Saved question text per slot, filled from the selected-question fetch and reloaded after
        /// each successful update.
        /// </summary>
        public string QuestionOne
        {
            get => questionOne;
            set => Set(ref questionOne, value);
        }

        public string QuestionTwo
        {
            get => questionTwo;
            set => Set(ref questionTwo, value);
        }

        public string QuestionThree
        {
            get => questionThree;
            set => Set(ref questionThree, value);
        }

        public string QuestionFour
        {
            get => questionFour;
            set => Set(ref questionFour, value);
        }

        /// <summary>
        /// Takes the tapped view as its parameter and hands it to ExecuteTapAccountsDropDownIcon.
        /// </summary>
        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }

        /// <summary>
        /// The commands below are assigned in InitializerCommand during construction. The page
        /// binds them to taps and entry events.
        /// </summary>
        public ICommand ValidateCurrentPasswordEditingCommand { get; set; }
        public ICommand ValidateCurrentPasswordUserNameEditingCommand { get; set; }
        public ICommand ValidateCurrentUserNameEditingCommand { get; set; }
        public ICommand ValidateNewUserNameEditingCompletedCommand { get; set; }
        public ICommand ValidateNewPasswordEditingCommand { get; set; }
        public ICommand ValidateNewPasswordEditingCompletedCommand { get; set; }
        public ICommand ValidateConfirmPasswordCommand { get; set; }
        public ICommand ValidateSecurityQuestionFourSelection { get; set; }
        public ICommand QuestionOneEditCommand { get; set; }
        public ICommand QuestionOneCancelButtonCommand { get; set; }
        public ICommand UpdateQuestionOneButtonCommand { get; set; }
        public ICommand QuestionTwoEditCommand { get; set; }
        public ICommand QuestionTwoCancelButtonCommand { get; set; }
        public ICommand UpdateQuestionTwoButtonCommand { get; set; }
        public ICommand QuestionThreeEditCommand { get; set; }
        public ICommand QuestionThreeCancelButtonCommand { get; set; }
        public ICommand UpdateQuestionThreeButtonCommand { get; set; }
        public ICommand QuestionFourEditCommand { get; set; }
        public ICommand QuestionFourCancelButtonCommand { get; set; }
        public ICommand UpdateQuestionFourButtonCommand { get; set; }
        public ICommand ValidateAnswerOneCommand { get; set; }
        public ICommand ValidateAnswerTwoCommand { get; set; }
        public ICommand ValidateAnswerThreeCommand { get; set; }

        public ICommand ValidateAnswerFourCommand { get; set; }

        public ICommand UserNameEditCommand { get; set; }
        public ICommand UserNameCancelButtonCommand { get; set; }
        public ICommand UpdateUserNameButtonCommand { get; set; }
        public ICommand PasswordEditCommand { get; set; }
        public ICommand PasswordUpdateCancelButtonCommand { get; set; }
        public ICommand UpdatePasswordButtonCommand { get; set; }

        #endregion Public Properties

        #region Constructor
        /// <summary>
        /// The constructor stores the services and builds the commands, but loads no data. Loading
        /// waits for OnAppearingAsync.
        /// </summary>
        public AccountSecurityViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, IAuthenticationService authenticateService,  INetworkStateManager networkStateManager, IHelper helper, IAppManager appManager, ICredentialsService credentialsService, ICustomerService customerService)
            : base(navigationService, dialogService)
        {
            // The fields are assigned before InitializerCommand runs. The command lambdas read
            // them only when invoked, which is after construction.
            this.helper = helper;
            this.accountService = accountService;
            this.customerService = customerService;
            this.authenticateService = authenticateService;
            this.appManager = appManager;
            this.networkStateManager = networkStateManager;
            this.credentialsService = credentialsService;
            // Each new view model starts with the flag lowered, so the first load uses the cached
            // name when one exists.
            Settings.IsUserNameUpdated = false;
            InitializerCommand();
        }
        #endregion Constructor

        /// <summary>
        /// The base appearing logic runs first, then a full load with useCache left at false.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            await OnLoadInitializer();
        }

        /// <summary>
        /// Adds nothing beyond the base class's disappearing behaviour.
        /// </summary>
        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
        }

        /// <summary>
        /// Wires every bound command to its handler. Async handlers are wrapped in async lambdas
        /// that RelayCommand starts without awaiting, and each of those handlers has its own
        /// catch-all.
        /// </summary>
        private void InitializerCommand()
        {
            // Unlike PasswordEditCommand, this sets the flags outright instead of toggling them,
            // so a repeated tap keeps the editor open.
            UserNameEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultView = false;
                CanOpenUserNameEditView = true;
                // Fields are cleared before the rules are added, so putting back the stored
                // username is not checked against the new rules.
                ClearUsernameFields();
                AddCurrentUserNameRangeValidationRule();
            });

            // The password editor shares CanOpenDefaultView with the username editor, so a toggle
            // here can also change what the username area shows.
            PasswordEditCommand = new RelayCommand(() =>
            {
                // Both flags toggle, so a second tap returns to the default view. Every open also
                // clears the fields and rebuilds their rules.
                CanOpenDefaultView = !CanOpenDefaultView;
                CanOpenEditableCredentialsView = !CanOpenEditableCredentialsView;
                EditingCredentialsSetup();
            });

            // Opening lowers the update button, so a fresh answer has to pass validation before it
            // can be sent.
            QuestionOneEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultQuestionOneView = false;
                CanOpenQuestionOneEditView = true;
                CanEnableUpdateQuestionOneButton = false;
                // When the list is null it is replaced by the SecurityQuestions collection itself,
                // not by a filtered copy.
                if (TemplistQuestionForOne == null)
                {
                    TemplistQuestionForOne = new ObservableCollection<string>();
                    TemplistQuestionForOne = SecurityQuestions;
                }
                else if (TemplistQuestionForOne != null)
                {
                    // Cleared in place, so a picker already bound to this collection sees the
                    // removals and the additions.
                    TemplistQuestionForOne.Clear();
                    for (int i = 0; i < SecurityQuestions.Count; i++)
                    {
                        // Leaves out the questions now held by the other three slots, so one
                        // question can't be picked twice. Example: with questions A to F and slots
                        // two to four holding B, C and D, slot one may pick from A, E and F.
                        if (SecurityQuestions[i] != QuestionTwo && SecurityQuestions[i] != QuestionThree && SecurityQuestions[i] != QuestionFour)
                        {
                            TemplistQuestionForOne.Add(SecurityQuestions[i]);
                            // Preselects the slot's current question. It only runs when at least
                            // one entry passes the filter.
                            SelectedSecurityQuestionOne.Value = QuestionOne;
                        }
                    }
                }
                // Appends the trimming range rule every time the editor opens. The answer handler
                // adds one only when none is found.
                AddAnswerOneRangeValidationRule();
            });

            // Same steps as slot one, but the list for slot two leaves out QuestionOne,
            // QuestionThree and QuestionFour.
            QuestionTwoEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultQuestionTwoView = false;
                CanOpenQuestionTwoEditView = true;
                CanEnableUpdateQuestionTwoButton = false;
                if (TemplistQuestionForTwo == null)
                {
                    TemplistQuestionForTwo = new ObservableCollection<string>();
                    TemplistQuestionForTwo = SecurityQuestions;
                }
                else if (TemplistQuestionForTwo != null)
                {
                    TemplistQuestionForTwo.Clear();
                    for (int i = 0; i < SecurityQuestions.Count; i++)
                    {
                        // Example: with QuestionOne A, QuestionThree C and QuestionFour D, and a
                        // catalogue of A to F, slot two may pick from B, E and F.
                        if (SecurityQuestions[i] != QuestionOne && SecurityQuestions[i] != QuestionThree && SecurityQuestions[i] != QuestionFour)
                        {
                            TemplistQuestionForTwo.Add(SecurityQuestions[i]);
                            SelectedSecurityQuestionTwo.Value = QuestionTwo;
                        }
                    }
                }
                AddAnswerTwoRangeValidationRule();
            });

            // Same steps as slot one. Slot three's list leaves out the questions saved in slots
            // one, two and four.
            QuestionThreeEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultQuestionThreeView = false;
                CanOpenQuestionThreeEditView = true;
                CanEnableUpdateQuestionThreeButton = false;
                if (TemplistQuestionForThree == null)
                {
                    TemplistQuestionForThree = new ObservableCollection<string>();
                    TemplistQuestionForThree = SecurityQuestions;
                }
                else if (TemplistQuestionForThree != null)
                {
                    TemplistQuestionForThree.Clear();
                    for (int i = 0; i < SecurityQuestions.Count; i++)
                    {
                        // Example: with slots one, two and four holding A, B and D, and a
                        // catalogue of A to F, slot three may pick from C, E and F.
                        if (SecurityQuestions[i] != QuestionOne && SecurityQuestions[i] != QuestionTwo && SecurityQuestions[i] != QuestionFour)
                        {
                            TemplistQuestionForThree.Add(SecurityQuestions[i]);
                            SelectedSecurityQuestionThree.Value = QuestionThree;
                        }
                    }
                }
                AddAnswerThreeRangeValidationRule();
            });

            // Same steps as slot one. Slot four's list leaves out the questions saved in slots
            // one, two and three.
            QuestionFourEditCommand = new RelayCommand(() =>
            {
                CanOpenDefaultQuestionFourView = false;
                CanOpenQuestionFourEditView = true;
                CanEnableUpdateQuestionFourButton = false;
                if (TemplistQuestionForFour == null)
                {
                    TemplistQuestionForFour = new ObservableCollection<string>();
                    TemplistQuestionForFour = SecurityQuestions;
                }
                else if (TemplistQuestionForFour != null)
                {
                    TemplistQuestionForFour.Clear();
                    for (int i = 0; i < SecurityQuestions.Count; i++)
                    {
                        // Example: with slots one to three holding A, B and C, and a catalogue of
                        // A to F, slot four may pick from D, E and F.
                        if (SecurityQuestions[i] != QuestionOne && SecurityQuestions[i] != QuestionTwo && SecurityQuestions[i] != QuestionThree)
                        {
                            TemplistQuestionForFour.Add(SecurityQuestions[i]);
                            SelectedSecurityQuestionFour.Value = QuestionFour;
                        }
                    }
                }
                AddAnswerFourRangeValidationRule();
            });

            // Focusing the picker passed as the parameter opens its list.
            TapAccountsDropDownIcon = new RelayCommand<object>((obj) =>
            {
                ExecuteTapAccountsDropDownIcon(obj);
            });

            UserNameCancelButtonCommand = new RelayCommand(OnUserNameCancelUpdateClicked);
            // Awaits the username update inside the lambda, so the handler's own try and catch
            // deal with service errors.
            UpdateUserNameButtonCommand = new RelayCommand(async () =>
            {
                await OnUserNameUpdateClickedAsync();
            });
            PasswordUpdateCancelButtonCommand = new RelayCommand(OnPasswordUpdateCancelClicked);
            QuestionOneCancelButtonCommand = new RelayCommand(OnQuestionOneCancelClicked);
            QuestionTwoCancelButtonCommand = new RelayCommand(OnQuestionTwoCancelClicked);
            QuestionThreeCancelButtonCommand = new RelayCommand(OnQuestionThreeCancelClicked);
            QuestionFourCancelButtonCommand = new RelayCommand(OnQuestionFourCancelClicked);
            UpdateQuestionOneButtonCommand = new RelayCommand(async () =>
            {
                await OnQuestionOneUpdateClickedAsync();
            });
            UpdateQuestionTwoButtonCommand = new RelayCommand(async () =>
            {
                await OnQuestionTwoUpdateClickedAsync();
            });
            UpdateQuestionThreeButtonCommand = new RelayCommand(async () =>
            {
                await OnQuestionThreeUpdateClickedAsync();
            });
            // The handler for slot four is OnQuestionOneFourUpdateClickedAsync, which sends slot
            // four's sequence, question and answer.
            UpdateQuestionFourButtonCommand = new RelayCommand(async () =>
            {
                await OnQuestionOneFourUpdateClickedAsync();
            });
            UpdatePasswordButtonCommand = new RelayCommand(async () =>
            {
                await OnUpdateCredentialsClickedAsync();
            });

            // The username handlers validate without touching the username button.
            // ValidateCurrentPassword is the handler that refreshes that button, and the password
            // and answer handlers refresh their own buttons.
            ValidateCurrentUserNameEditingCommand = new RelayCommand(OnCurrentUserNameEditing);
            ValidateCurrentPasswordEditingCommand = new RelayCommand(OnCurrentPasswordEditing);
            ValidateCurrentPasswordUserNameEditingCommand = new RelayCommand(ValidateCurrentPassword);
            ValidateNewPasswordEditingCommand = new RelayCommand(OnNewPasswordEditing);
            ValidateNewPasswordEditingCompletedCommand = new RelayCommand(OnNewPasswordEditCompleted);
            ValidateConfirmPasswordCommand = new RelayCommand(OnConfirmPasswordEditing);
            ValidateAnswerOneCommand = new RelayCommand(OnQuestionOneAnswerUpdateClicked);
            ValidateAnswerTwoCommand = new RelayCommand(OnQuestionTwoAnswerUpdateClicked);
            ValidateAnswerThreeCommand = new RelayCommand(OnQuestionThreeAnswerUpdateClicked);
            ValidateAnswerFourCommand = new RelayCommand(OnQuestionFourAnswerUpdateClicked);
            ValidateNewUserNameEditingCompletedCommand = new RelayCommand(OnNewUserNameEditingCompleted);
        }

        #region Overrides
        /// <summary>
        /// useCache goes to the selected-question, customer-name and account requests, while the
        /// catalogue fetch takes no cache flag. The outer try exists so that its finally lowers the
        /// busy flag on every path, including the early return when offline.
        /// </summary>
        public async Task OnLoadInitializer(bool useCache = false)
        {
            try
            {
                try
                {
                    // Every appearance closes all edit views and shows the default ones, so an
                    // unfinished edit is dropped.
                    CanOpenDefaultView = true;
                    CanOpenUserNameEditView = false;
                    CanOpenQuestionOneEditView = false;
                    CanOpenQuestionTwoEditView = false;
                    CanOpenQuestionThreeEditView = false;
                    CanOpenQuestionFourEditView = false;
                    CanOpenDefaultQuestionOneView = true;
                    CanOpenDefaultQuestionTwoView = true;
                    CanOpenDefaultQuestionThreeView = true;
                    CanOpenDefaultQuestionFourView = true;
                    CanOpenQuestionOneEditView = false;
                    CanOpenQuestionTwoEditView = false;
                    CanOpenQuestionThreeEditView = false;
                    CanOpenQuestionFourEditView = false;

                    // When offline, a dialog is shown and nothing is loaded. The edit views above
                    // have already been reset by then.
                    if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                    {
                        await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                        return;
                    }

                    // LoadSecurityQuestionsAsync lowers this flag when it ends, and
                    // LoadSelectedSecurityQuestionAsync raises it again. The outer finally lowers
                    // it at the end.
                    IsActivityInProgress = true;

                    // LoadSecurityQuestionsAsync and LoadSelectedSecurityQuestionAsync each handle
                    // their own failures. An error in one does not stop the rest of the load.
                    await LoadSecurityQuestionsAsync();
                    await LoadSelectedSecurityQuestionAsync(useCache);

                    try
                    {
                        // The name is fetched from the service only when none is cached or the
                        // username was just changed. Otherwise the name comes from Settings. The
                        // username always comes from Settings.
                        if (string.IsNullOrEmpty(Settings.UserFullName) || Settings.IsUserNameUpdated)
                        {
                            // A failure in this request is caught by the inner catch below. The
                            // error is shown there, and the account request still runs.
                            var customerName =  await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                            // A null response leaves AccountName null, and that null is written
                            // into Settings.UserFullName, so the next load fetches the name again.
                            AccountName = customerName?.FullName;
                            Settings.UserFullName = AccountName;
                            // The username shown for editing always comes from Settings, whichever
                            // branch supplies the full name.
                            CurrentUserName.Value = Settings.UserName;
                        }
                        else
                        {
                            AccountName = Settings.UserFullName;
                            CurrentUserName.Value = Settings.UserName;
                        }
                        if (!string.IsNullOrEmpty(AccountName))
                        {
                        // First name is the text before the first space. Example: "Jane Q Doe"
                        // gives "Jane".
                        AccountFirstName = AccountName.Split(' ')[0]; // GET FIRST NAME                    
                        }
                    }
                    catch (Exception ex)
                    {
                        IsActivityInProgress = false;
                        // Reports the name failure without rethrowing, so the method goes on to
                        // the account request.
                        await ShowAlertDialog(default, AppResources.Error);
                        App.Telemetry.Error(ex, GetType(), "OnLoadInitializer");
                    }

                    // Errors here reach the outer catches. HttpRequestExceptionEx shows the server
                    // message, and any other exception shows a generic alert and is logged.
                    AccountsResponse acountsResponse = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);
                    // Stored in AppSession before the count check, so an empty account list is
                    // stored as well.
                    AppSession.Accounts = acountsResponse.Accounts;
                    // The null-conditional call leaves ServiceNotification null when the response
                    // carries no notification.
                    AppSession.ServiceNotification = acountsResponse.Notification?.ToString();

                    if (acountsResponse?.Accounts?.Count > 0)
                    {
                        // The account picker icon shows only when there is more than one account
                        // to choose from.
                        if (acountsResponse.Accounts.Count > 1)
                        {
                            IsAccountsPickerIconVisible = true;
                        }
                        else
                        {
                            IsAccountsPickerIconVisible = false;
                        }

                        // Emptying the old collection before replacing it means any view still
                        // holding the old instance shows no stale accounts.
                        Accounts.Clear();
                        Accounts = new ObservableCollection<AccountInfo>(acountsResponse.Accounts);

                        // The last account the user viewed is restored from the local database,
                        // but only if the new list still contains its number.
                        var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                        var IsAccountNumberAvailable = false;
                        if (lastViewedAccount != null)
                        {
                            // Account numbers from the list are trimmed before comparing. The
                            // saved last-viewed number is compared as stored.
                            if (accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                            {
                                IsAccountNumberAvailable = true;
                            }
                        }
                        // Falls back to the first account, and saves it, when no account was saved
                        // or the saved one is no longer returned.
                        if (lastViewedAccount == null || !IsAccountNumberAvailable)
                        {
                            lastViewedAccount = Accounts.FirstOrDefault();
                            appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                        }

                        // Setting SelectedAccount also starts ContractAccountSelectionChangedAsync
                        // through the property setter.
                        SelectedAccount = lastViewedAccount;
                        // Also raised here because ContractAccountSelectionChangedAsync returns
                        // early, without setting it, when a change is already in progress.
                        appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    }
                    else
                    {
                        // Shown when the account list is empty. The page keeps whatever account
                        // fields it had before.
                        await ShowAlertDialog("We're having trouble retrieving your account number. Please try again later or call Customer Service for assistance.", AppResources.Error);
                    }
                }
                catch (HttpRequestExceptionEx exception)
                {
                    // The server's ErrorDetails message is shown when present, otherwise a fixed
                    // message. This path is not logged.
                    IsActivityInProgress = false;
                    await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.", AppResources.Error);
                }
                catch (Exception error)
                {
                    IsActivityInProgress = false;
                    await ShowAlertDialog(default, AppResources.Error);
                    App.Telemetry.Error(error, GetType(), "OnLoadInitializer");
                }
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// useCache is passed straight to the fetch. The update handlers call this method with the
        /// default false so they read current data. A slot missing from the response keeps its
        /// earlier question and sequence.
        /// </summary>
        public async Task LoadSelectedSecurityQuestionAsync(bool useCache = false)
        {
            try
            {
                IsActivityInProgress = true;

                // If the fetch returns null, reading .securityQuestions throws
                // NullReferenceException. The catch below logs it, and the four slots keep their
                // previous questions.
                SelectedQuestionList = (await FetchSelectedSecurityQuestionsAsync(useCache)).securityQuestions;
                // When two entries share a sequence, the later one overwrites the earlier one.
                foreach (var questions in SelectedQuestionList)
                {
                    // Only sequences 1 to 4 fill a slot; any other sequence is ignored. The
                    // sequence number is stored so that updates go back to the same slot.
                    if (questions.sequence == 1)
                    {
                        QuestionOne = questions.question;
                        SequenceNumberOne = questions.sequence;
                    }
                    else if (questions.sequence == 2)
                    {
                        QuestionTwo = questions.question;
                        SequenceNumberTwo = questions.sequence;
                    }
                    else if (questions.sequence == 3)
                    {
                        QuestionThree = questions.question;
                        SequenceNumberThree = questions.sequence;
                    }
                    else if (questions.sequence == 4)
                    {
                        QuestionFour = questions.question;
                        SequenceNumberFour = questions.sequence;
                    }

                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "LoadSelectedSecurityQuestionAsync");
            }
        }

        /// <summary>
        /// Both question lists are emptied before the fetch, so a failed fetch leaves them empty.
        /// The busy flag is lowered after the try, even when an exception was caught.
        /// </summary>
        public async Task LoadSecurityQuestionsAsync()
        {
            try
            {
                IsActivityInProgress = true;
                SecurityQuestions.Clear();
                securityQuestions.Clear();
                var securityQuestionResponse = await FetchSecurityQuestionsAsync();
                // A null response and an empty list both take the else branch. When offline, the
                // user first sees the connectivity alert from FetchSecurityQuestionsAsync and then
                // this error.
                if (securityQuestionResponse?.SecurityQuestions?.Count > 0)
                {
                    foreach (var item in securityQuestionResponse.SecurityQuestions)
                    {
                        // The description list and securityQuestions are filled in the same order,
                        // so index i refers to the same question in both.
                        SecurityQuestions.Add(item.Description);
                        this.securityQuestions.Add(item);

                    }
                        // These lists are appended to here, not cleared. Each edit command clears
                        // and rebuilds its own list before showing it.
                        foreach (var item in SecurityQuestions)
                        {
                            TemplistQuestionForOne.Add(item);
                            TemplistQuestionForTwo.Add(item);
                            TemplistQuestionForThree.Add(item);
                            TemplistQuestionForFour.Add(item);
                        }
                }
                else
                {
                    // Pressing OK on the error navigates back from the page.
                    await dialogService.ShowError("We had a problem loading the security questions. Please try again.", Constants.AlertTitle, AppResources.OKParameter, () =>
                    {
                        navigationService.GoBackAsync();
                    });
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "LoadSecurityQuestionsAsync");
            }

            IsActivityInProgress = false;
        }

        /// <summary>
        /// Returns null when offline or on any failure. An HttpRequestExceptionEx shows its Message
        /// with an empty title; any other exception is only logged.
        /// </summary>
        public async Task<SecurityQuestionsLegacyResponse> FetchSecurityQuestionsAsync()
        {
            try
            {
                // Returns null when offline or on failure. Callers treat null as no data.
                if ((networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return null;
                }
                var result = await authenticateService.GetSecurityQuestionsAsync();
                return result;
            }
            catch (HttpRequestExceptionEx refitEx)
            {
                // After the alert, control reaches the final return null.
                await ShowAlertDialog(refitEx.Message, "");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "FetchSecurityQuestionsAsync");
            }
            return null;
        }

        /// <summary>
        /// Same pattern as FetchSecurityQuestionsAsync. Null means offline or failed, and
        /// LoadSelectedSecurityQuestionAsync relies on its catch for the null case.
        /// </summary>
        public async Task<SelectedSecurityQuestionResponse> FetchSelectedSecurityQuestionsAsync(bool useCache)
        {
            try
            {
                if ((networkStateManager.IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return null;
                }
                // useCache is forwarded unchanged to the service call.
                var result = await authenticateService.GetSelectedSecurityQuestion_Micro(useCache);
                return result;
            }
            catch (HttpRequestExceptionEx refitEx)
            {
                await ShowAlertDialog(refitEx.Message, "");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "FetchSelectedSecurityQuestionsAsync");
            }
            return null;
        }

        /// <summary>
        /// Only moves focus to the picker. The choice itself comes back through SelectedAccount.
        /// </summary>
        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            try
            {
                // obj is expected to be the Picker. For any other object picker is null, and the
                // exception is caught and logged.
                Xamarin.Forms.Picker picker = obj as Xamarin.Forms.Picker;
                picker.Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ExecuteTapAccountsDropDownIcon");
            }
        }

        /// <summary>
        /// Changing the contract account value in Appsession and restating the bottom page content with selected account value and receiving payment amount
        /// </summary>
        public async Task ContractAccountSelectionChangedAsync(AccountInfo value)
        {
            // Stops a second selection change from running while one is in progress. That call
            // returns at once and does nothing.
            if (IsContractAccountChangedInProgress)
            {
                return;
            }

            try
            {
                // Raised inside the try, so the finally lowers it again even when a step fails.
                IsContractAccountChangedInProgress = true;

                if (value != null)
                {
                    // The busy flag is raised only for a non-null account, which matches the check
                    // in the finally block.
                    IsActivityInProgress = true;
                    // Account details are cleared before the new ones are filled, so values from
                    // the previous account are not shown alongside the new one.
                    ResetPage("AccountsSelectionChange");
                    // Saving the choice lets the next OnLoadInitializer restore it as the last
                    // viewed account.
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = value.AccountNumber.Trim();
                    // Only the first address line is shown.
                    Address = value.unFormattedAddress?.line_1?.Trim(); // Retrieving address line first part since nothing has been mentioned from the backend                    
                }
            }
            catch (HttpRequestExceptionEx exception)
            {
                // This catch lowers the busy flag and alerts, but logs nothing. The general catch
                // below also sends telemetry.
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);

            }
            catch (Exception error)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", AppResources.Error);
                App.Telemetry.Error(error, GetType(), "ContractAccountSelectionChangedAsync");
            }
            finally
            {
                IsContractAccountChangedInProgress = false;
                // The busy flag is left alone when value is null, because this method never set it
                // in that case.
                if (value != null)
                {
                    IsActivityInProgress = false;
                }
            }
        }

        /// <summary>
        /// Restating the page by removing all data received from the backend to avoid data confusion (and does help user in case he/she check with another contract account)
        /// </summary>
        public void ResetPage(string type)
        {
            try
            {
                // Any type other than "AccountsSelectionChange" does a full reset, which also
                // empties Accounts and the customer name.
                if (string.Equals(type.Trim(), "AccountsSelectionChange"))
                {
                    // The partial reset keeps Accounts and the customer name, so the picker keeps
                    // its list during a switch. A null type makes Trim throw, and the catch logs
                    // it with nothing reset.
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    PaymentBalance = null;
                }
                else
                {
                    // Full reset: it also empties the account list, hides the picker icon and
                    // clears the name.
                    AccountNumber = string.Empty;
                    Address = string.Empty;
                    Accounts.Clear();
                    PaymentBalance = null;
                    IsAccountsPickerIconVisible = false;
                    AccountName = string.Empty;


                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "ResetPage");
            }
        }

        /// <summary>
        /// Marks the refresh while the load runs. OnLoadInitializer catches its own errors, so this
        /// catch handles whatever escapes it, such as a failing dialog.
        /// </summary>
        public override async Task OnRefreshed()
        {
            IsUserRefreshing = true;
            try
            {
                // Passes false so a refresh always bypasses any cache.
                await OnLoadInitializer(false);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnRefreshed");
                await ShowAlertDialog("We had a problem fetching the data. Please try again.");
            }
            // Lowered after the try on every path, so the refreshing state always ends.
            IsUserRefreshing = false;
        }
        #endregion Overrides

        #region Command Helpers

        /// <summary>
        /// Also closes the password editor and puts the username back to Settings.UserName through
        /// ClearUsernameFields.
        /// </summary>
        public void OnUserNameCancelUpdateClicked()
        {
            CanOpenDefaultView = true;
            CanOpenUserNameEditView = false;
            CanOpenEditableCredentialsView = false;
            ClearUsernameFields();
        }

        /// <summary>
        /// Closes only the password editor. The username editor flag is left as it is.
        /// </summary>
        public void OnPasswordUpdateCancelClicked()
        {
            CanOpenDefaultView = true;
            CanOpenEditableCredentialsView = false;
            ClearPasswordFields();
        }

        /// <summary>
        /// Only the answer is cleared. The picker selection keeps its value until the next open
        /// resets it to QuestionFour.
        /// </summary>
        public void OnQuestionFourCancelClicked()
        {
            CanOpenQuestionFourEditView = false;
            CanOpenDefaultQuestionFourView = true;
            AnswerQuestionFour.Value = string.Empty;

        }
        public void OnQuestionThreeCancelClicked()
        {
            CanOpenQuestionThreeEditView = false;
            CanOpenDefaultQuestionThreeView = true;
            AnswerQuestionThree.Value = string.Empty;

        }
        public void OnQuestionTwoCancelClicked()
        {
            CanOpenQuestionTwoEditView = false;
            CanOpenDefaultQuestionTwoView = true;
            AnswerQuestionTwo.Value = string.Empty;

        }
        public void OnQuestionOneCancelClicked()
        {
            CanOpenQuestionOneEditView = false;
            CanOpenDefaultQuestionOneView = true;
            AnswerQuestionOne.Value = string.Empty;
        }

        /// <summary>
        /// The fields are cleared before the rules are rebuilt, so emptying them does not meet the
        /// new rules. The confirm rule is built last and takes the just-emptied new password as its
        /// reference.
        /// </summary>
        public void EditingCredentialsSetup()
        {
            ClearPasswordFields();
            AddValidationRulesToCurrentPassword();
            AddValidationRulesToNewPassword();
            AddValidationRuleToConfirmPassword();

        }

        private void AddValidationRulesToCurrentPassword()
        {
            // Rules are cleared first, so opening the editor again does not stack duplicate rules.
            currentPassword.Validations.Clear();
            // Only the required rule is added here. The length rule comes once the typed value
            // reaches the minimum, through ValidateCurrentPassword or OnCurrentPasswordEditing.
            helper.AddIsNullOrEmptyRule(CurrentPassword, Constants.PasswordRequiredMessage);
        }

        private void AddValidationRulesToNewPassword()
        {
            // Unlike the current password, the new password gets its 8 to 64 range rule right
            // away.
            newPassword.Validations.Clear();
            helper.AddIsNullOrEmptyRule(NewPassword, Constants.PasswordRequiredMessage);
            helper.AddRangeValidationRule(NewPassword, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        /// <summary>
        /// Rebuilt on each editor open. Clearing first drops the old confirm rule and the reference
        /// value it held.
        /// </summary>
        private void AddValidationRuleToConfirmPassword()
        {
            confirmPassword.Validations.Clear();
            helper.AddIsNullOrEmptyRule(ConfirmPassword, Constants.ConfirmPasswordRequiredMessage);
            // ReferenceFieldValue takes newPassword.Value as it is now. OnNewPasswordEditCompleted
            // updates it later each time the new password becomes valid.
            confirmPassword.Validations.Add(new ConfirmFieldValidationRule<string>
            {
                ValidationMessage = Constants.ConfirmPasswordValidationErrorMessage,
                ReferenceFieldValue = newPassword.Value
            });
        }
        /// <summary>
        /// After one call, IsUserNameLengthValidationRuleAdded returns true: this method adds the
        /// range rule, and AddValidationRulesToUserName adds the required and pattern rules.
        /// </summary>
        public void AddCurrentUserNameRangeValidationRule()
        {
            // Appends to the existing list without clearing it first. Length is 6 to 50.
            currentuserName.Validations.Add(new RangeValidationRule<string>()
            {
                MinimumLength = Constants.UserNameMinimumLength,
                MaxLength = Constants.UserNameMaxLength,
                ValidationMessage = Constants.UserNameRangeValidationErrorMessage
            });
            AddValidationRulesToUserName();
        }

        public void AddAnswerOneRangeValidationRule()
        {
            // Answers are checked after trimming and must be 5 to 50 characters. The update
            // handlers also send the trimmed answer.
            answerQuestionOne.Validations.Add(new RangeValidationRuleWithTrim<string>()
            {
                MinimumLength = Constants.AnswerMinimumLength,
                MaxLength = Constants.AnswerMaxLength,
                ValidationMessage = Constants.SelectedAnsweValidationErrorMessage
            });

        }
        /// <summary>
        /// Same trimming range rule as slot one, here for slot two's answer. Slots three and four
        /// follow.
        /// </summary>
        public void AddAnswerTwoRangeValidationRule()
        {
            answerQuestionTwo.Validations.Add(new RangeValidationRuleWithTrim<string>()
            {
                MinimumLength = Constants.AnswerMinimumLength,
                MaxLength = Constants.AnswerMaxLength,
                ValidationMessage = Constants.SelectedAnsweValidationErrorMessage
            });
        }

        public void AddAnswerThreeRangeValidationRule()
        {
            answerQuestionThree.Validations.Add(new RangeValidationRuleWithTrim<string>()
            {
                MinimumLength = Constants.AnswerMinimumLength,
                MaxLength = Constants.AnswerMaxLength,
                ValidationMessage = Constants.SelectedAnsweValidationErrorMessage
            });
        }

        public void AddAnswerFourRangeValidationRule()
        {
            answerQuestionFour.Validations.Add(new RangeValidationRuleWithTrim<string>()
            {
                MinimumLength = Constants.AnswerMinimumLength,
                MaxLength = Constants.AnswerMaxLength,
                ValidationMessage = Constants.SelectedAnsweValidationErrorMessage
            });
        }

        public void AddValidationRulesToUserName()
        {
            // Uses this class's AddIsNullOrEmptyRule rather than the helper version the password
            // fields use, and adds it before the pattern rule.
            AddIsNullOrEmptyRule(currentuserName, Constants.UserNameRequiredMessage);
            // Accepts 6 to 50 characters from letters, digits and #%$^&@!_.- only. Example:
            // "jane.doe1" matches; "jane doe" fails because of the space.
            AddRegexPatternMatchRule(currentuserName, Constants.UserNameValidationErrorMessage, "^(?=.{6,50}$)([A-Za-z0-9#%$^&@!_.-]+)$");
        }

        /// <summary>
        /// Appends without checking, so calling it twice on one field leaves two identical required
        /// rules.
        /// </summary>
        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string>()
            {
                ValidationMessage = validationMessage
            });
        }

        /// <summary>
        /// Appends a pattern rule carrying the given message and regular expression.
        /// </summary>
        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string>()
            {
                ValidationMessage = validationMessage,
                RegexPatternTobeMatched = regexPatternToBeMatched,
            });
        }

        public bool IsCurrentPasswordRangeValidationRuleAdded()
        {
            // Looks for the range rule by its exact type, so a rule of a derived type is not
            // counted.
            var rule = currentPassword.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>));
            return rule != null;
        }

        /// <summary>
        /// Uses the same limits and message constants as the new-password range rule.
        /// </summary>
        public void AddCurrentPasswordRangeValidationRule()
        {
            helper.AddRangeValidationRule(CurrentPassword, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        /// <summary>
        /// A null value returns without validating. Example, taking UserNameMinimumLength as 6:
        /// "janed" is checked only against rules already present, and the sixth character adds the
        /// full set if any is missing.
        /// </summary>
        public void OnCurrentUserNameEditing()
        {
            if (currentuserName.Value == null)
            {
                return;
            }

            // The username rules are added once the entry reaches 6 characters and the range,
            // required and pattern rules are not all present yet.
            if (currentuserName.Value.Length >= Constants.UserNameMinimumLength && !IsUserNameLengthValidationRuleAdded())
            {
                AddCurrentUserNameRangeValidationRule();
            }
            // Skipped while ClearUsernameFields writes the field, so putting back
            // Settings.UserName shows no error.
            if (!CanStopValidatingUsernamefields)
            {
                currentuserName.Validate();
            }
        }

        /// <summary>
        /// Runs when the entry is completed. It makes sure the rules exist and validates whatever
        /// the stop flag says, so leaving the field always shows its state.
        /// </summary>
        public void OnNewUserNameEditingCompleted()
        {
            if (!IsUserNameLengthValidationRuleAdded())
            {
                AddCurrentUserNameRangeValidationRule();
            }
            currentuserName.Validate();
        }

        /// <summary>
        /// Example, with PasswordMinimumLength 8: "abc" is checked only for being present, and
        /// typing the eighth character adds the range rule. Deleting back to seven keeps that rule,
        /// so the length error now shows.
        /// </summary>
        public void ValidateCurrentPassword()
        {
            if (currentPassword.Value == null)
            {
                return;
            }

            // The range rule is added when the typed length is exactly 8. Until then only the
            // required-field rule is checked, so a short, half-typed password shows no length
            // error.
            if (currentPassword.Value.Length == Constants.PasswordMinimumLength && !IsCurrentPasswordRangeValidationRuleAdded())
            {
                AddCurrentPasswordRangeValidationRule();
            }

            // This handler serves the username form, so it refreshes the username button.
            // OnCurrentPasswordEditing does the same for the password form.
            if (!CanStopValidatingUsernamefields)
            {
                currentPassword.Validate();
                if (string.IsNullOrEmpty(CurrentUserName.Value))
                {
                    CanStopValidatingUsernamefields = false;
                }
            }
            UpdateStatusOfUpdateCurrentUserButton();
        }

        /// <summary>
        /// Bound to ValidateAnswerOneCommand and fired as the answer changes. A null answer returns
        /// at once.
        /// </summary>
        public void OnQuestionOneAnswerUpdateClicked()
        {
            if (AnswerQuestionOne.Value == null)
            {
                return;
            }

            // The length here counts spaces, but the rule trims them: "  ab  " has length 6 here
            // and is validated as length 2.
            if (answerQuestionOne.Value.Length >= Constants.AnswerMinimumLength && !IsAnswerLengthValidationRuleAdded(answerQuestionOne))
            {
                AddAnswerOneRangeValidationRule();
            }

            // While the stop flag is set, validation is skipped. An empty answer lowers the flag
            // again, so validation resumes for the next entry.
            if (!CanStopValidatingQuestionOnefields)
            {
                AnswerQuestionOne.Validate();
            }
            if (string.IsNullOrEmpty(AnswerQuestionOne.Value))
            {
                CanStopValidatingQuestionOnefields = false;
            }

            // Runs even when validation was skipped, so the button follows the most recently
            // computed IsValid.
            UpdateStatusOfQuestionOneButton();
        }
        public void OnQuestionTwoAnswerUpdateClicked()
        {
            if (AnswerQuestionTwo.Value == null)
            {
                return;
            }

            if (answerQuestionTwo.Value.Length >= Constants.AnswerMinimumLength && !IsAnswerLengthValidationRuleAdded(answerQuestionTwo))
            {
                AddAnswerTwoRangeValidationRule();
            }

            if (!CanStopValidatingQuestionTwofields)
            {
                AnswerQuestionTwo.Validate();
            }
            if (string.IsNullOrEmpty(AnswerQuestionTwo.Value))
            {
                CanStopValidatingQuestionTwofields = false;
            }
            UpdateStatusOfQuestionTwoButton();
        }

        public void OnQuestionThreeAnswerUpdateClicked()
        {
            if (AnswerQuestionThree.Value == null)
            {
                return;
            }

            if (answerQuestionThree.Value.Length >= Constants.AnswerMinimumLength && !IsAnswerLengthValidationRuleAdded(answerQuestionThree))
            {
                AddAnswerThreeRangeValidationRule();
            }

            if (!CanStopValidatingQuestionThreefields)
            {
                AnswerQuestionThree.Validate();
            }
            if (string.IsNullOrEmpty(AnswerQuestionThree.Value))
            {
                CanStopValidatingQuestionThreefields = false;
            }
            UpdateStatusOfQuestionThreeButton();
        }

        public void OnQuestionFourAnswerUpdateClicked()
        {
            if (AnswerQuestionFour.Value == null)
            {
                return;
            }

            if (answerQuestionFour.Value.Length >= Constants.AnswerMinimumLength && !IsAnswerLengthValidationRuleAdded(answerQuestionFour))
            {
                AddAnswerFourRangeValidationRule();
            }

            if (!CanStopValidatingQuestionFourfields)
            {
                AnswerQuestionFour.Validate();
            }
            if (string.IsNullOrEmpty(AnswerQuestionFour.Value))
            {
                CanStopValidatingQuestionFourfields = false;
            }
            UpdateStatusOfQuestionFourButton();
        }

        public void OnCurrentPasswordEditing()
        {
            if (currentPassword.Value == null)
            {
                return;
            }

            // Same deferred range rule as in ValidateCurrentPassword. This handler belongs to the
            // password form.
            if (currentPassword.Value.Length == Constants.PasswordMinimumLength && !IsCurrentPasswordRangeValidationRuleAdded())
            {
                AddCurrentPasswordRangeValidationRule();
            }

            if (!CanStopValidatingPasswordfields)
            {
                currentPassword.Validate();
                if (string.IsNullOrEmpty(NewPassword.Value))
                {
                    CanStopValidatingPasswordfields = false;
                }
            }
            // The password button depends on all three fields, so every field handler refreshes
            // it.
            UpdateStatusOfUpdatePasswordButton();

        }

        /// <summary>
        /// Matches the exact type RangeValidationRule&lt;string&gt;, the same test used for the
        /// current password.
        /// </summary>
        public bool IsNewPasswordRangeValidationRuleAdded()
        {
            var rule = newPassword.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>));
            return rule != null;
        }

        public bool IsUserNameLengthValidationRuleAdded()
        {
            var rule = currentuserName.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRule<string>));
            var AnotherRule = currentuserName.Validations.ToList().Find(q => q.GetType() == typeof(IsNotNullOrEmptyRule<string>));
            var thirdRule = currentuserName.Validations.ToList().Find(q => q.GetType() == typeof(RegexPatternMatchRule<string>));
            // True only when the range, required and pattern rules are all present.
            return rule != null && AnotherRule != null && thirdRule != null;
        }

        /// <summary>
        /// Looks for the trimming range rule that the answer Add methods append, by exact type.
        /// </summary>
        public bool IsAnswerLengthValidationRuleAdded(ValidatableObject<string> answer)
        {
            var rule = answer.Validations.ToList().Find(q => q.GetType() == typeof(RangeValidationRuleWithTrim<string>));
            return rule != null;
        }
        public void AddNewPasswordRangeValidationRule()
        {

            helper.AddRangeValidationRule(NewPassword, Constants.PasswordMinimumLength, Constants.PasswordMaxLength, Constants.PasswordRangeValidationErrorMessage);
        }

        /// <summary>
        /// A null value returns at once. Reaching exactly PasswordMinimumLength adds the range rule
        /// if it is missing; a value pasted in at greater length skips it until
        /// OnNewPasswordEditCompleted adds it.
        /// </summary>
        public void OnNewPasswordEditing()
        {
            if (newPassword.Value == null)
            {
                return;
            }

            if (newPassword.Value.Length == Constants.PasswordMinimumLength && !IsNewPasswordRangeValidationRuleAdded())
            {
                AddNewPasswordRangeValidationRule();
            }

            // Validation is skipped while the fields are being cleared programmatically.
            if (!CanStopValidatingPasswordfields)
            {
                newPassword.Validate();
                if (string.IsNullOrEmpty(ConfirmPassword.Value))
                {
                    CanStopValidatingPasswordfields = false;
                }
            }

            UpdateStatusOfUpdatePasswordButton();
        }

        /// <summary>
        /// Requires EditingCredentialsSetup to have run first, because the confirm rule it builds
        /// is looked up and updated here.
        /// </summary>
        public void OnNewPasswordEditCompleted()
        {
            if (newPassword.Value == null)
            {
                return;
            }

            if (!IsNewPasswordRangeValidationRuleAdded())
            {
                AddNewPasswordRangeValidationRule();
            }

            newPassword.Validate();
            // Only a valid new password is copied into the confirm rule. An invalid one leaves the
            // old reference, and the confirm field is not checked again.
            if (newPassword.IsValid == true)
            {
                ((ConfirmFieldValidationRule<string>)confirmPassword.Validations.FirstOrDefault(q => q.GetType() == typeof(ConfirmFieldValidationRule<string>))).ReferenceFieldValue = NewPassword.Value;
                confirmPassword.Validate();
            }

            UpdateStatusOfUpdatePasswordButton();
        }

        /// <summary>
        /// Compares against the reference held in the confirm rule, which is the new password as of
        /// its last valid completion.
        /// </summary>
        public void OnConfirmPasswordEditing()
        {
            if (confirmPassword.Value == null)
            {
                return;
            }

            if (!CanStopValidatingPasswordfields)
            {
                confirmPassword.Validate();
            }
            // Always lowers the flag, so validation resumes for every field after the confirm
            // field has been edited.
            CanStopValidatingPasswordfields = false;

            // Refreshed last, after the field's IsValid has been updated.
            UpdateStatusOfUpdatePasswordButton();
        }

        public bool IsCurrentUsernameFieldsValid()
        {
            // Both fields must be valid because the username change is sent together with the
            // current password. IsValid is nullable; null, meaning not yet validated, counts as
            // invalid.
            return (currentuserName.IsValid == true && currentPassword.IsValid == true) ? true : false;
        }

        /// <summary>
        /// After ClearPasswordFields sets all three IsValid values to null, this returns false
        /// until each field has been validated.
        /// </summary>
        public bool IsPasswordFieldsValid()
        {
            return (currentPassword.IsValid == true && newPassword.IsValid == true && confirmPassword.IsValid == true) ? true : false;
        }

        /// <summary>
        /// Null IsValid, meaning not yet validated, counts as invalid, just as in the password
        /// checks.
        /// </summary>
        public bool IAnswerOneFieldsValid()
        {
            return (answerQuestionOne.IsValid == true) ? true : false;
        }

        public bool IAnswerTwoFieldsValid()
        {
            return (answerQuestionTwo.IsValid == true) ? true : false;
        }
        public bool IAnswerFourFieldsValid()
        {
            return (answerQuestionFour.IsValid == true) ? true : false;
        }
        public bool IAnswerThreeFieldsValid()
        {
            return (answerQuestionThree.IsValid == true) ? true : false;
        }

        public void UpdateStatusOfUpdateCurrentUserButton()
        {
            // The button property is written only when its value would change, which avoids
            // raising change notifications that carry no change.
            if (canEnableUpdateUsernameButton != IsCurrentUsernameFieldsValid())
            {
                CanEnableUpdateUsernameButton = !canEnableUpdateUsernameButton;
            }
        }

        /// <summary>
        /// Same pattern as the username button: the property is written only when the answer's
        /// validity differs from the button state.
        /// </summary>
        public void UpdateStatusOfQuestionOneButton()
        {
            if (canEnableUpdateQuestionOneButton != IAnswerOneFieldsValid())
            {
                CanEnableUpdateQuestionOneButton = !canEnableUpdateQuestionOneButton;
            }
        }

        public void UpdateStatusOfQuestionTwoButton()
        {
            if (canEnableUpdateQuestionTwoButton != IAnswerTwoFieldsValid())
            {
                CanEnableUpdateQuestionTwoButton = !canEnableUpdateQuestionTwoButton;
            }
        }

        public void UpdateStatusOfQuestionFourButton()
        {
            if (canEnableUpdateQuestionFourButton != IAnswerFourFieldsValid())
            {
                CanEnableUpdateQuestionFourButton = !canEnableUpdateQuestionFourButton;
            }
        }
        public void UpdateStatusOfQuestionThreeButton()
        {
            if (canEnableUpdateQuestionThreeButton != IAnswerThreeFieldsValid())
            {
                CanEnableUpdateQuestionThreeButton = !canEnableUpdateQuestionThreeButton;
            }
        }
        public void UpdateStatusOfUpdatePasswordButton()
        {
            if (canEnableUpdatePasswordButton != IsPasswordFieldsValid())
            {
                CanEnableUpdatePasswordButton = !canEnableUpdatePasswordButton;
            }
        }

        /// <summary>
        /// When the fields are not valid, nothing is sent and no dialog appears. Only the busy flag
        /// is written at the end.
        /// </summary>
        public async Task OnUserNameUpdateClickedAsync()
        {
            try
            {
                if (IsCurrentUsernameFieldsValid())
                {
                    IsActivityInProgress = true;

                    // The new username and the current password travel in one request, and only
                    // the success flag of the response is read.
                    if ((await authenticateService.UpdateUsername_Micro(CurrentUserName.Value, CurrentPassword.Value)).success)
                    {
                        Settings.UserName = CurrentUserName.Value;
                        CanOpenEditableCredentialsView = false;
                        CanOpenDefaultView = true;
                        CanOpenUserNameEditView = false;
                        // Lowered before the awaited dialog, so the busy indicator is off while
                        // the message shows.
                        IsActivityInProgress = false;
                        // Makes the next OnLoadInitializer fetch the customer name from the
                        // service instead of using the cached Settings.UserFullName.
                        Settings.IsUserNameUpdated = true;
                        await ShowAlertDialog("Your username has been updated", "Success!");
                    }
                    else
                    {
                        // A failed update keeps the flag false, so the next load uses the cached
                        // full name.
                        Settings.IsUserNameUpdated = false;
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your username update failed. Please try again.", "We're sorry.");
                    }
                }
            }
            catch (ServiceAuthenticationException exception)
            {
                // Shows the ErrorResponse message when present, otherwise a fixed message.
                await ShowAlertDialog(exception?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx exception)
            {
                // For this request a 401 is shown as a wrong current password. Any other HTTP
                // failure uses the server's message when one is present.
                if (exception.HttpCode == HttpStatusCode.Unauthorized)
                {
                    await ShowAlertDialog("Sorry, the password you entered does not match our records. Please try again.");
                }
                else
                {
                    await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                }
            }
            catch (Exception error)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(error, GetType(), "OnUserNameUpdateClickedAsync");
            }

            // Lowered after any catch, since the catch blocks do not lower it themselves.
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Sends the current and new passwords with the stored auth token. A false result shows a
        /// failure dialog and leaves the editor open.
        /// </summary>
        public async Task OnUpdateCredentialsClickedAsync()
        {
            try
            {
                if (IsPasswordFieldsValid())
                {
                    IsActivityInProgress = true;

                    // ResetPassword returns a bool. Exceptions go to the catches below by type.
                    if (await authenticateService.ResetPassword(CurrentPassword.Value, NewPassword.Value, App.Locator.CredentialsService.AuthToken))
                    {
                        IsActivityInProgress = false;

                        await ShowAlertDialog("Your password has been updated", "Success!", default, async () =>
                        {
                            // The new sign-in only starts after the success dialog is dismissed.
                            await GetNewAuthtokenAfterPasswordUpdateAsync();
                        });
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your password update failed. Please try again.", "We're sorry.");
                    }
                }
                else
                {
                    // Nothing is sent while any field is invalid. Validating all three fields here
                    // makes each error show, including fields the user never touched.
                    currentPassword.Validate();
                    newPassword.Validate();
                    confirmPassword.Validate();
                }
            }
            catch (ServiceAuthenticationException exception)
            {
                await ShowAlertDialog(exception?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx exception)
            {
                await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception)
            {
                // Unlike the username handler, this catch-all sends no telemetry.
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Signing in again to get new authtoken to avoid further authtoken expiration errors
        /// </summary>
        public async Task GetNewAuthtokenAfterPasswordUpdateAsync()
        {
            try
            {
                // Must run while NewPassword still holds the new value, because the sign-in reads
                // it. The success path does not clear the password fields before this runs.
                IsActivityInProgress = true;
                // Performing signin to get newly updated authToken
                credentialsService.DeleteCredentials();
                // Sign in the user with the new credentials
                if (!await authenticateService.MainSignIn(Settings.UserName, NewPassword.Value))
                {
                    // If the new sign-in fails or throws, the user is signed out rather than left
                    // with deleted credentials.
                    await OnGetNewAuthTokenFailedAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and then leads to sign-out, the same as a failed
                // sign-in.
                App.Telemetry.Error(ex, GetType(), "GetNewAuthtokenAfterPasswordUpdateAsync");
                await OnGetNewAuthTokenFailedAsync();
            }
            finally
            {
                IsActivityInProgress = false;
            }
            // Runs whether the sign-in succeeded or not, so the edit view always closes.
            CanOpenEditableCredentialsView = false;
            CanOpenDefaultView = true;
            CanOpenUserNameEditView = false;
        }

        /// <summary>
        /// Called only from GetNewAuthtokenAfterPasswordUpdateAsync, when the sign-in with the new
        /// password fails or throws.
        /// </summary>
        private async Task OnGetNewAuthTokenFailedAsync()
        {
            IsActivityInProgress = true;

            // Signs out and names this page as the source.
            await helper.PerformSignoutAsync(ViewModelLocator.AccountSecurityPageKey);

            IsActivityInProgress = true;
        }

        public void ClearPasswordFields()
        {
            // IsValid is reset to null, the not-yet-validated state, so the update button stays
            // disabled until the fields are checked again.
            CurrentPassword.IsValid = NewPassword.IsValid = ConfirmPassword.IsValid = null;
            CurrentPassword.CanShowHiddenErrorMessage = NewPassword.CanShowHiddenErrorMessage = false;
            // The chained assignment gives all three fields the same new empty list instance.
            CurrentPassword.Errors = NewPassword.Errors = ConfirmPassword.Errors = new List<string>();

            // When all three values are already null or empty, nothing is written and the stop
            // flag is not touched.
            if (!string.IsNullOrEmpty(ConfirmPassword.Value) || !string.IsNullOrEmpty(NewPassword.Value) || !string.IsNullOrEmpty(CurrentPassword.Value))
            {
                // While this flag is true, the editing handlers skip Validate. Any handler fired
                // by emptying these fields therefore leaves them without required-field errors.
                // The flag is lowered again straight after.
                CanStopValidatingPasswordfields = true;
                ConfirmPassword.Value = NewPassword.Value = CurrentPassword.Value = string.Empty;
                CanStopValidatingPasswordfields = false;
            }
        }

        /// <summary>
        /// Clears the current password rules and resets both fields' errors and IsValid, so the
        /// username button stays disabled until both fields validate again.
        /// </summary>
        public void ClearUsernameFields()
        {
            CurrentUserName.CanShowHiddenErrorMessage = false;
            CurrentPassword.CanShowHiddenErrorMessage = false;
            // Removing the current password rules here means the password form's setup must add
            // them again. EditingCredentialsSetup does this through
            // AddValidationRulesToCurrentPassword.
            CurrentPassword.Validations.Clear();
            CurrentPassword.IsValid = null;
            CurrentPassword.Errors = new List<string>();
            CurrentUserName.IsValid = null;
            CurrentUserName.Errors = new List<string>();
            // When both fields are already empty, CurrentUserName is not set back to
            // Settings.UserName.
            if (!string.IsNullOrEmpty(CurrentUserName.Value) || !string.IsNullOrEmpty(CurrentPassword.Value))
            {
                // Same guard as for the password fields. The username is put back to the stored
                // Settings.UserName rather than emptied, so cancelling shows the saved name.
                CanStopValidatingUsernamefields = true;
                CurrentPassword.Value = string.Empty;
                CurrentUserName.Value = Settings.UserName;
                CanStopValidatingUsernamefields = false;
            }
        }

        /// <summary>
        /// Sends slot one's stored sequence with the picked question text. On success it closes the
        /// editor and reloads, so the other slots' filters see the new question.
        /// </summary>
        public async Task OnQuestionOneUpdateClickedAsync()
        {
            try
            {
                // Nothing is sent while the answer is invalid or not yet validated.
                if (IAnswerOneFieldsValid())
                {
                    IsActivityInProgress = true;

                    // The answer is trimmed before sending, and a null result counts as failure.
                    // The selected questions are then reloaded so QuestionOne to QuestionFour,
                    // which the edit lists filter on, match the server.
                    if (await authenticateService.UpdateSelectedSecurityQuestion_Micro(SequenceNumberOne, SelectedSecurityQuestionOne.Value, (AnswerQuestionOne.Value)?.Trim()) != null)
                    {
                        CanOpenQuestionOneEditView = false;
                        CanOpenDefaultQuestionOneView = true;
                        // Called while the answer still holds its valid value. Slot one clears the
                        // answer before the reload, whereas slots two to four clear it after.
                        UpdateStatusOfQuestionOneButton();
                        AnswerQuestionOne.Value = string.Empty;

                        // Reloads with the default useCache of false, so the saved questions come
                        // from the service.
                        await LoadSelectedSecurityQuestionAsync();
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your selected Security Question has been updated", "Success!");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your Security Question update has failed", "We're sorry.");
                    }
                }
            }
            catch (ServiceAuthenticationException exception)
            {
                await ShowAlertDialog(exception?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx exception)
            {
                await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
            IsActivityInProgress = false;
        }
        /// <summary>
        /// Same flow as slot one, using SequenceNumberTwo and SelectedSecurityQuestionTwo.
        /// </summary>
        public async Task OnQuestionTwoUpdateClickedAsync()
        {
            try
            {
                if (IAnswerTwoFieldsValid())
                {
                    IsActivityInProgress = true;

                    // A null result counts as failure. On success the selected questions are
                    // reloaded so the exclusion filter of the other slots stays current.
                    if (await authenticateService.UpdateSelectedSecurityQuestion_Micro(SequenceNumberTwo, SelectedSecurityQuestionTwo.Value, (AnswerQuestionTwo.Value)?.Trim()) != null)
                    {
                        CanOpenQuestionTwoEditView = false;
                        CanOpenDefaultQuestionTwoView = true;
                        UpdateStatusOfQuestionTwoButton();
                        await LoadSelectedSecurityQuestionAsync();
                        AnswerQuestionTwo.Value = string.Empty;
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your selected Security Question has been updated", "Success!");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your Security Question update has failed", "We're sorry.");
                    }
                }
            }
            catch (ServiceAuthenticationException exception)
            {
                await ShowAlertDialog(exception?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx exception)
            {
                await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
            IsActivityInProgress = false;
        }
        /// <summary>
        /// Same flow as slot one, using SequenceNumberThree and SelectedSecurityQuestionThree.
        /// </summary>
        public async Task OnQuestionThreeUpdateClickedAsync()
        {
            try
            {
                if (IAnswerThreeFieldsValid())
                {
                    IsActivityInProgress = true;

                    // A null result counts as failure. On success the selected questions are
                    // reloaded so the exclusion filter of the other slots stays current.
                    if (await authenticateService.UpdateSelectedSecurityQuestion_Micro(SequenceNumberThree, SelectedSecurityQuestionThree.Value, (AnswerQuestionThree.Value)?.Trim()) != null)
                    {
                        CanOpenQuestionThreeEditView = false;
                        CanOpenDefaultQuestionThreeView = true;
                        UpdateStatusOfQuestionThreeButton();
                        await LoadSelectedSecurityQuestionAsync();
                        AnswerQuestionThree.Value = string.Empty;
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your selected Security Question has been updated", "Success!");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your Security Question update has failed", "We're sorry.");
                    }
                }
            }
            catch (ServiceAuthenticationException exception)
            {
                await ShowAlertDialog(exception?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx exception)
            {
                await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Handles slot four: it sends SequenceNumberFour, SelectedSecurityQuestionFour and the
        /// trimmed fourth answer.
        /// </summary>
        public async Task OnQuestionOneFourUpdateClickedAsync()
        {
            try
            {
                if (IAnswerFourFieldsValid())
                {
                    IsActivityInProgress = true;

                    // A null result counts as failure. On success the selected questions are
                    // reloaded so the exclusion filter of the other slots stays current.
                    if (await authenticateService.UpdateSelectedSecurityQuestion_Micro(SequenceNumberFour, SelectedSecurityQuestionFour.Value, (AnswerQuestionFour.Value)?.Trim()) != null)
                    {
                        CanOpenQuestionFourEditView = false;
                        CanOpenDefaultQuestionFourView = true;
                        UpdateStatusOfQuestionFourButton();
                        await LoadSelectedSecurityQuestionAsync();
                        AnswerQuestionFour.Value = string.Empty;
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your selected Security Question has been updated", "Success!");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                        await ShowAlertDialog("Your Security Question update has failed", "We're sorry.");
                    }
                }
            }
            catch (ServiceAuthenticationException exception)
            {
                await ShowAlertDialog(exception?.ErrorResponse?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (HttpRequestExceptionEx exception)
            {
                await ShowAlertDialog(exception?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
            }
            catch (Exception error)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                // Of the four question handlers, this is the only one whose catch-all sends
                // telemetry.
                App.Telemetry.Error(error, GetType(), "OnQuestionOneFourUpdateClickedAsync");
            }
            IsActivityInProgress = false;
        }

        #endregion Command Helpers
    }
}
