/*
 * Backs a notification-preferences screen. It loads the customer's name, profile phone numbers and
 * accounts, picks an account, fetches that account's preferences from the notification service and
 * maps each preference type and channel onto bindable toggles. Toggle setters send user changes
 * back through UpdatePreferencesAsync, which clones the cached preference, adjusts it, posts it
 * and records an interaction record for user-driven changes. Two flags gate that write path:
 * ShouldSkipUpdatingToService is raised while values load from the service, and isResetToggles is
 * raised while ResetToggels clears the toggles. A threshold amount is checked against a
 * server-supplied range before it is saved, and an apply-all command copies the current account's
 * non-USGALT preferences to all accounts.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System.Net.Http;
using System;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Models;
using System.Collections.ObjectModel;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.UserPreference;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Validations;
using System.Collections.Generic;
using DALSALIN.Mobile.Validations.Common;
using System.Linq;
using Polly;
using System.Net;
using DALSALIN.Mobile.Services.DTO.Request;
using Newtonsoft.Json;
using System.Text;
using DALSALIN.Mobile.Services.DTO.Response;
using DALSALIN.Mobile.FeatureToggle;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Many setters share state here. Every toggle setter writes its preference type into
    /// CurrentPreferenceType before it checks for a change, so that property names the type of
    /// whichever toggle was set last, whether the user or a load set it.
    /// </summary>
    public class NotificationsViewModel : ExtendedViewModelBase
    {
        private readonly IAccountService accountService;
        private readonly IAppManager appManager;
        private readonly IOutagesNotificationTimerActivity outagesNotificationTimerActivity;
        private readonly ICustomerService customerService;
        /// <summary>
        /// Handles both reads (GetPreferencesAsync, GetUsageAlertPreferenceAsync,
        /// GetAllPreferencesForAllAccountpdateAsync) and writes (UpdatePreferenceAsync,
        /// UpdatePreferenceForAllAccountsAsync). Every posted toggle change ends in a call on it.
        /// </summary>
        private readonly Services.UserPreference.INotificationService notificationService;
        /// <summary>
        /// Receives an AccountInteractionRecord after a successful user-driven update whose
        /// subscription, DND or threshold differs from the cached entry.
        /// AddInteractionrecordbasedOnPreferenceChangeAsync builds the record.
        /// </summary>
        private readonly IInteractionRecord interactionRecord;
        private ObservableCollection<LegacyPhoneNumberInfo> phoneNumbers = new ObservableCollection<LegacyPhoneNumberInfo>();

        private bool isApplyAllPopUpVisible;

        public bool IsApplyAllPopUpVisible
        {
            get { return isApplyAllPopUpVisible; }
            set { Set(ref isApplyAllPopUpVisible, value); }
        }

        /// <summary>
        /// Numeric form of the selected account number, set in ContractAccountSelectionChanged.
        /// UpdateAllPreferenceAccountsAsync passes it to fetch the preference sets it copies, so it
        /// holds the default 0 until an account has been selected through that method.
        /// </summary>
        private long acconntNmberForServiceCall;

        public long AcconntNmberForServiceCall
        {
            get { return acconntNmberForServiceCall; }
            set { Set(ref acconntNmberForServiceCall, value); }
        }

        private bool isConfirmationPopUpVisible;

        public bool IsConfirmationPopUpVisible
        {
            get { return isConfirmationPopUpVisible; }
            set { Set(ref isConfirmationPopUpVisible, value); }
        }

        public ProfileInfo CurrentProfile { get; set; }
        public ObservableCollection<LegacyPhoneNumberInfo> PhoneNumbers
        {
            get { return phoneNumbers; }
            set { Set(ref phoneNumbers, value); }
        }

        /// <summary>
        /// True only while OnLoadInitializerAsync runs; its finally clears it. While it is set,
        /// picking a phone number does not call HandlePhoneNumberChange, and a USGALT email change
        /// does not open the amount editor.
        /// </summary>
        bool isScreenInitializing = false;

        /// <summary>
        /// When true, toggle setters still update their backing field and dependent enabled flags
        /// but skip their own posts. GetPreferenceAsync holds it true while it maps fetched values,
        /// so loading does not send them back. ResetPage sets it and leaves it set.
        /// </summary>
        public bool ShouldSkipUpdatingToService { get; set; }

        public RelayCommand<object> TapAccountsDropDownIcon { get; set; }
        public RelayCommand TapContactInfoCommand { get; set; }
        public RelayCommand ApplyChangesToAllAccountCommand { get; set; }
        public RelayCommand OkApplyAllCommand { get; set; }
        public RelayCommand CancelApplyAllCommand { get; set; }
        public RelayCommand ConfirmationOkCommand { get; set; }
        public RelayCommand EditAmountCommand { get; set; }
        public RelayCommand AmountUpdateCancelButtonClicked { get; set; }
        public RelayCommand AmountUpdateSubmitButtonClicked { get; set; }
        public RelayCommand ValidateAmountEditingCommand { get; set; }

        /// <summary>
        /// Local timestamp taken when an SMS or call-me toggle is turned on with updates enabled.
        /// The next UpdatePreferencesAsync that finds a cached entry copies it into
        /// termsAcceptedDate with the accepted status and then sets it back to null, so one
        /// acceptance goes out with one update.
        /// </summary>
        string AcceptedTermsAndConditionsTime;
        const int TermsAndConditionsStatusAccepted = 3;
        /// <summary>
        /// Raised only inside ResetToggels, so clearing every toggle does not post an unsubscribe
        /// per toggle. ResetToggels can run while ShouldSkipUpdatingToService is false, for example
        /// from the empty-cache path of UpdatePreferencesAsync, so that flag alone would not hold
        /// the posts back.
        /// </summary>
        bool isResetToggles;
        public IOutageNotificationsViewModel OutageNotificationsViewModel;

        bool isUnEmailToggled;
        public bool IsUnEmailToggled
        {
            get
            {
                return isUnEmailToggled;
            }
            set
            {
                // Assigned before the equality check, so CurrentPreferenceType changes even when
                // the toggle value does not.
                CurrentPreferenceType = "UOUTAGE";
                // Set returns true only when the value really changes, so setting the same value
                // again neither notifies nor posts. PreferenceUpdateCount = 1 marks the post as
                // user-driven, so a successful update may create an interaction record. The update
                // task is started but not awaited, so the setter returns before the post
                // completes.
                if (Set(ref isUnEmailToggled, value))
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;

                        if (!isResetToggles)
                            UpdatePreferencesAsync(value, "EMAIL", "UOUTAGE", false).ConfigureAwait(false);
                    }
            }
        }

        bool isUnDndEnabled;
        public bool IsUnDndEnabled
        {
            get
            {
                return isUnDndEnabled;
            }
            set
            {
                Set(ref isUnDndEnabled, value);
            }
        }

        bool isUnSmsToggled;
        public bool IsUnSmsToggled
        {
            get
            {
                return isUnSmsToggled;
            }
            set
            {
                CurrentPreferenceType = "UOUTAGE";
                if (Set(ref isUnSmsToggled, value))
                {
                    // Turning SMS on first enables the DND checkbox. When the profile has a cell
                    // number, a user change only raises the SMS terms panel and stamps the
                    // acceptance time. Nothing is posted from this branch; the stamp waits for the
                    // next UpdatePreferencesAsync.
                    if (value)
                    {
                        IsUnDndEnabled = true;
                        if (IsMobileNumberExists())
                        {
                            if (!ShouldSkipUpdatingToService)
                            {
                                SetTermsAndConditions(TermsAndConditionsType.NotificationSMS);
                                updateAcceptedTermsAndConditionsTime();
                            }
                        }
                        else
                        {
                            // No cell number. During a service load the subscribed state is
                            // reverted: the nested assignment re-enters this setter through the
                            // off branch with posts suppressed, and then the off state is posted
                            // here directly so the server matches. For a user change, the
                            // missing-number popup opens instead, and its callback turns this
                            // toggle back off.
                            if (ShouldSkipUpdatingToService)
                            {
                                IsUnSmsToggled = false;
                                if (!IsUnCallToggled)
                                    IsUnDndEnabled = false;

                                PreferenceUpdateCount = 1;
                                if (!isResetToggles)
                                    UpdatePreferencesAsync(false, "SMS", "UOUTAGE", false).ConfigureAwait(false);
                            }
                            else
                            {
                                DisplayMobileNumberNeededPopupAsync(true).ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        // DND is shared by SMS and call-me, so turning SMS off clears and disables
                        // DND only when call-me is also off. The post reads IsUnDndToggled after
                        // that step, so it sends false whenever call-me is off.
                        if (!IsUnCallToggled)
                        {
                            IsUnDndToggled = false;
                            IsUnDndEnabled = false;
                        }

                        if (!ShouldSkipUpdatingToService)
                        {
                            PreferenceUpdateCount = 1;
                            if (!isResetToggles)
                                UpdatePreferencesAsync(value, "SMS", "UOUTAGE", IsUnDndToggled).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        bool isUnPushToggled;
        public bool IsUnPushToggled
        {
            get { return isUnPushToggled; }
            set
            {
                CurrentPreferenceType = "UOUTAGE";
                if (Set(ref isUnPushToggled, value))
                {
                    // Sends the push subscription together with the current UOUTAGE DND value.
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(IsUnPushToggled, "PUSH", "UOUTAGE", IsUnDndToggled).ConfigureAwait(false);
                    }
                }
            }
        }

        bool isUnCallToggled;
        public bool IsUnCallToggled
        {
            get
            {
                return isUnCallToggled;
            }
            set
            {
                CurrentPreferenceType = "UOUTAGE";
                if (Set(ref isUnCallToggled, value))
                {
                    // Unlike the SMS setter, this has no cell-number check. For UOUTAGE call-me
                    // posts, UpdatePreferencesAsync uses whatever SelectedPhonenumber holds as the
                    // contact value. Turning it on only shows the call-me terms and stamps the
                    // time.
                    if (value)
                    {
                        IsUnDndEnabled = true;
                        if (!ShouldSkipUpdatingToService)
                        {
                            SetTermsAndConditions(TermsAndConditionsType.NotificationCallMe);
                            updateAcceptedTermsAndConditionsTime();
                        }
                    }
                    else
                    {
                        // DND is cleared and disabled only when SMS is off too, because either
                        // channel keeps it in use.
                        if (!IsUnSmsToggled)
                        {
                            IsUnDndEnabled = false;
                            IsUnDndToggled = false;
                        }

                        if (!ShouldSkipUpdatingToService)
                        {
                            PreferenceUpdateCount = 1;
                            if (!isResetToggles)
                                UpdatePreferencesAsync(value, "CALLME", "UOUTAGE", IsUnDndToggled).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        bool isUnDndToggled;
        public bool IsUnDndToggled
        {
            get
            {
                return isUnDndToggled;
            }
            set
            {
                CurrentPreferenceType = "UOUTAGE";
                if (Set(ref isUnDndToggled, value))
                {
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        // DND has no preference entry of its own. It travels as doNotDisturb on
                        // both the CALLME and SMS entries, so one change posts two updates, each
                        // with that channel's current subscription. Neither post is awaited, so
                        // they can complete in either order.
                        if (!isResetToggles)
                        {
                            UpdatePreferencesAsync(IsUnCallToggled, "CALLME", "UOUTAGE", value).ConfigureAwait(false);
                            UpdatePreferencesAsync(IsUnSmsToggled, "SMS", "UOUTAGE", value).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        bool isAccDndEnabled;
        public bool IsAccDndEnabled
        {
            get
            {
                return isAccDndEnabled;
            }
            set
            {
                Set(ref isAccDndEnabled, value);
            }
        }

        bool isAccSmsToggled;
        public bool IsAccSmsToggled
        {
            get
            {
                return isAccSmsToggled;
            }

            set
            {
                CurrentPreferenceType = "ACCTSERV";
                if (Set(ref isAccSmsToggled, value))
                {
                    // Same flow as the UOUTAGE SMS setter. With a cell number a user change shows
                    // the SMS terms; without one, a load reverts and posts the off state, and a
                    // user change opens the missing-number popup.
                    if (value)
                    {
                        IsAccDndEnabled = true;
                        if (IsMobileNumberExists())
                        {
                            if (!ShouldSkipUpdatingToService)
                            {
                                SetTermsAndConditions(TermsAndConditionsType.NotificationSMS);
                                updateAcceptedTermsAndConditionsTime();
                            }
                        }
                        else
                        {
                            if (ShouldSkipUpdatingToService)
                            {
                                IsAccSmsToggled = false;
                                PreferenceUpdateCount = 1;
                                if (!isResetToggles)
                                    UpdatePreferencesAsync(false, "SMS", "ACCTSERV", false).ConfigureAwait(false);
                            }
                            else
                            {
                                DisplayMobileNumberNeededPopupAsync(false).ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        // The unsubscribe is posted before DND is cleared. IsAccDndToggled's own
                        // setter then posts again only if its value changes while updates are not
                        // skipped.
                        if (!ShouldSkipUpdatingToService)
                        {
                            PreferenceUpdateCount = 1;
                            if (!isResetToggles)
                                UpdatePreferencesAsync(false, "SMS", "ACCTSERV", false).ConfigureAwait(false);
                        }
                        IsAccDndToggled = false;
                        IsAccDndEnabled = false;
                    }
                }
            }
        }

        bool isAccPushToggled;
        public bool IsAccPushToggled
        {
            get { return isAccPushToggled; }
            set
            {
                CurrentPreferenceType = "ACCTSERV";
                if (Set(ref isAccPushToggled, value))
                {
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(IsAccPushToggled, "PUSH", "ACCTSERV", false).ConfigureAwait(false);
                    }
                }
            }
        }

        bool isAccDndToggled;
        public bool IsAccDndToggled
        {
            get { return isAccDndToggled; }
            set
            {
                CurrentPreferenceType = "ACCTSERV";
                if (Set(ref isAccDndToggled, value))
                {
                    // DND is carried on the ACCTSERV SMS entry, so the post repeats the current
                    // SMS subscription with the new DND value.
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(IsAccSmsToggled, "SMS", "ACCTSERV", value).ConfigureAwait(false);
                    }
                }
            }
        }

        bool isPromoEmailToggled;
        public bool IsPromoEmailToggled
        {
            get
            {
                return isPromoEmailToggled;
            }

            set
            {
                CurrentPreferenceType = "PROMO";
                if (Set(ref isPromoEmailToggled, value))
                {
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(value, "EMAIL", "PROMO", false).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Cache of the selected account's preferences from the last GetPreferenceAsync.
        /// UpdatePreferencesAsync looks entries up by type and channel and swaps in the posted copy
        /// on success. If the cache is empty, UpdatePreferencesAsync resets the toggles and shows
        /// an error instead of posting.
        /// </summary>
        public List<NotificationPreference> preferenceInfos;
        /// <summary>
        /// Holds eligibility, the suggested threshold and the min/max range for USGALT. If the
        /// latest fetch throws, or the UsageAlerts feature is off, it keeps whatever the previous
        /// fetch stored.
        /// </summary>
        public UsageAlertPreferences usageAlertPreferences;

        bool isUsgDndEnabled;
        public bool IsUsgDndEnabled
        {
            get
            {
                return isUsgDndEnabled;
            }
            set
            {
                Set(ref isUsgDndEnabled, value);
            }
        }

        bool isUsgSmsToggled;
        public bool IsUsgSmsToggled
        {
            get
            {
                return isUsgSmsToggled;
            }
            set
            {
                CurrentPreferenceType = "USGALT";
                if (Set(ref isUsgSmsToggled, value))
                {
                    // Turning SMS on enables DND and follows the same cell-number rules as the
                    // other SMS setters. A reverted load posts the off state with the current
                    // IsUsgDndToggled.
                    if (value)
                    {
                        IsUsgDndEnabled = true;
                        if (IsMobileNumberExists())
                        {
                            if (!ShouldSkipUpdatingToService)
                            {
                                SetTermsAndConditions(TermsAndConditionsType.NotificationSMS);
                                updateAcceptedTermsAndConditionsTime();
                            }
                        }
                        else
                        {
                            if (ShouldSkipUpdatingToService)
                            {
                                IsUsgSmsToggled = false;
                                PreferenceUpdateCount = 1;
                                if (!isResetToggles)
                                    UpdatePreferencesAsync(false, "SMS", "USGALT", IsUsgDndToggled).ConfigureAwait(false);
                            }
                            else
                            {
                                DisplayMobileNumberNeededPopupAsync(false).ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        // Turning off posts the unsubscribe, then clears DND with posts suppressed
                        // so no second update goes out, and afterwards sets the flag to false. If
                        // email is off as well, no USGALT channel remains, so the amount is
                        // cleared and ThresholdWithDollarSign falls back to its prompt.
                        if (!ShouldSkipUpdatingToService)
                        {
                            PreferenceUpdateCount = 1;
                            if (!isResetToggles)
                                UpdatePreferencesAsync(false, "SMS", "USGALT", false).ConfigureAwait(false);
                        }
                        ShouldSkipUpdatingToService = true;
                        IsUsgDndToggled = false;
                        IsUsgDndEnabled = false;
                        ShouldSkipUpdatingToService = false;

                        if (!IsUsgEmailToggled)
                        {
                            ThresholdAmount.Value = String.Empty;
                            RaisePropertyChanged(() => ThresholdAmount);
                            RaisePropertyChanged(() => ThresholdWithDollarSign);
                        }
                    }

                    // Both properties are computed from this toggle, so their change is raised by
                    // hand.
                    RaisePropertyChanged(() => CanAmountBeFocused);
                    RaisePropertyChanged(() => CanEnableUpdateAmountButton);
                }
            }
        }

        bool isUsgDndToggled;
        public bool IsUsgDndToggled
        {
            get
            {
                return isUsgDndToggled;
            }
            set
            {
                CurrentPreferenceType = "USGALT";
                if (Set(ref isUsgDndToggled, value))
                {
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(IsUsgSmsToggled, "SMS", "USGALT", value).ConfigureAwait(false);
                    }
                }
            }
        }

        bool isUsgEmailToggled;
        public bool IsUsgEmailToggled
        {
            get
            {
                return isUsgEmailToggled;
            }
            set
            {
                CurrentPreferenceType = "USGALT";

                if (Set(ref isUsgEmailToggled, value))
                {
                    // Validate runs the range rule added in UsageAlertPreferenceAsync. The email
                    // post is sent only when the amount passes, because UpdatePreferencesAsync
                    // writes a non-empty ThresholdAmount into the USGALT threshold attribute.
                    ThresholdAmount.Validate();

                    if (!ShouldSkipUpdatingToService && ThresholdAmount.IsValid.HasValue && ThresholdAmount.IsValid.Value)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(value, "EMAIL", "USGALT", false).ConfigureAwait(false);
                    }
                    else if (!isScreenInitializing && !IsContractAccountChangedInProgress)
                    {
                        // Reached when updates are skipped or the amount fails its rules. The
                        // editor opens when email turns on and closes when it turns off, except
                        // during screen initialization or an account change, when the value came
                        // from the service. Example: a user turns email on with an amount the rule
                        // rejects; nothing is posted and IsEditingAmount becomes true.
                        IsEditingAmount = value;
                        RaisePropertyChanged(() => IsEditingAmount);
                    }

                    // With both USGALT channels off there is nothing to alert on, so the amount
                    // text is cleared.
                    if (!value && !IsUsgSmsToggled)
                    {
                        ThresholdAmount.Value = String.Empty;
                        RaisePropertyChanged(() => ThresholdAmount);
                        RaisePropertyChanged(() => ThresholdWithDollarSign);
                    }
                }

                // Raised after the change check, so these fire even when Set reports no change.
                RaisePropertyChanged(() => CanAmountBeFocused);
                RaisePropertyChanged(() => CanEnableUpdateAmountButton);
            }
        }

        bool isBdrnEmailToggled;
        public bool IsBdrnEmailToggled
        {
            get
            {
                return isBdrnEmailToggled;
            }
            set
            {
                CurrentPreferenceType = "BILLING";
                if (Set(ref isBdrnEmailToggled, value))
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(value, "EMAIL", "BILLING", false).ConfigureAwait(false);
                    }
            }
        }

        bool isBdrnDndEnabled;
        public bool IsBdrnDndEnabled
        {
            get
            {
                return isBdrnDndEnabled;
            }
            set
            {
                Set(ref isBdrnDndEnabled, value);
            }
        }

        bool isBdrnSmsToggled;
        public bool IsBdrnSmsToggled
        {
            get
            {
                return isBdrnSmsToggled;
            }
            set
            {
                CurrentPreferenceType = "BILLING";
                if (Set(ref isBdrnSmsToggled, value))
                {
                    if (value)
                    {
                        IsBdrnDndEnabled = true;
                        if (IsMobileNumberExists())
                        {
                            if (!ShouldSkipUpdatingToService)
                            {
                                SetTermsAndConditions(TermsAndConditionsType.NotificationSMS);
                                updateAcceptedTermsAndConditionsTime();
                            }
                        }
                        else
                        {
                            // These BILLING SMS posts do not check isResetToggles, so whether they
                            // run depends only on ShouldSkipUpdatingToService.
                            if (ShouldSkipUpdatingToService)
                            {
                                IsBdrnSmsToggled = false;
                                PreferenceUpdateCount = 1;
                                UpdatePreferencesAsync(false, "SMS", "BILLING", false).ConfigureAwait(false);
                            }
                            else
                            {
                                DisplayMobileNumberNeededPopupAsync(false).ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        if (!ShouldSkipUpdatingToService)
                        {
                            PreferenceUpdateCount = 1;
                            UpdatePreferencesAsync(false, "SMS", "BILLING", false).ConfigureAwait(false);
                        }
                        // DND is cleared with posts suppressed, so turning SMS off sends one
                        // update, not two.
                        ShouldSkipUpdatingToService = true;
                        IsBdrnDndToggled = false;
                        IsBdrnDndEnabled = false;
                        ShouldSkipUpdatingToService = false;
                    }
                }
            }
        }

        bool isBdrnDndToggled;
        public bool IsBdrnDndToggled
        {
            get
            {
                return isBdrnDndToggled;
            }
            set
            {
                CurrentPreferenceType = "BILLING";
                if (Set(ref isBdrnDndToggled, value))
                {
                    if (!ShouldSkipUpdatingToService)
                    {
                        PreferenceUpdateCount = 1;
                        if (!isResetToggles)
                            UpdatePreferencesAsync(IsBdrnSmsToggled, "SMS", "BILLING", value).ConfigureAwait(false);
                    }
                }
            }
        }

        bool isMobileNumberAvailable;
        public bool IsMobileNumberAvailable
        {
            get
            {
                return isMobileNumberAvailable;
            }
            set
            {
                Set(ref isMobileNumberAvailable, value);
            }
        }

        bool isHomeNumberAvailable;
        public bool IsHomeNumberAvailable
        {
            get
            {
                return isHomeNumberAvailable;
            }
            set
            {
                Set(ref isHomeNumberAvailable, value);
            }
        }

        bool isWorkNumberAvailable;
        public bool IsWorkNumberAvailable
        {
            get
            {
                return isWorkNumberAvailable;
            }
            set
            {
                Set(ref isWorkNumberAvailable, value);
            }
        }

        /// <summary>
        /// Starts true, so the threshold controls show until a fetch says otherwise. Its setter
        /// raises both row heights, which swap the controls row and the ineligibility-message row.
        /// </summary>
        bool isBillingAlertEligible = true;
        public bool IsBillingAlertEligible
        {
            get
            {
                return isBillingAlertEligible;
            }
            set
            {
                Set(ref isBillingAlertEligible, value);
                RaisePropertyChanged(() => IsBillingAlertEligible);
                RaisePropertyChanged(() => BillingAlertControlsRowHeight);
                RaisePropertyChanged(() => BillingAlertEligibilityRowHeight);
            }
        }

        /// <summary>
        /// Set after UsageAlertPreferenceAsync unsubscribes both USGALT channels because the
        /// account is no longer eligible. While it is set, a later ineligible USGALT entry without
        /// a saved threshold keeps the unenrolment message instead of replacing it. It is cleared
        /// on disappearing and by ResetPage.
        /// </summary>
        bool wasBillingAlertUnsubscribed;
        public bool WasBillingAlertUnsubscribed
        {
            get
            {
                return wasBillingAlertUnsubscribed;
            }
            set
            {
                Set(ref wasBillingAlertUnsubscribed, value);
            }
        }

        /// <summary>
        /// The threshold known to be on the server. It is filled from the fetched attribute and
        /// after each successful USGALT post, and cancelling an edit restores ThresholdAmount from
        /// it.
        /// </summary>
        string savedThresholdAmount = String.Empty;
        public string SavedThresholdAmount
        {
            get
            {
                return savedThresholdAmount;
            }
            set
            {
                Set(ref savedThresholdAmount, value);
            }
        }

        /// <summary>
        /// Editable amount text. GetPreferenceAsync clears its Value at the start of each load, and
        /// UsageAlertPreferenceAsync rebuilds its Validations for each eligible USGALT entry.
        /// </summary>
        ValidatableObject<string> thresholdAmount = new ValidatableObject<string>();
        public ValidatableObject<string> ThresholdAmount
        {
            get
            {
                return thresholdAmount;
            }
            set
            {
                Set(ref thresholdAmount, value);
                RaisePropertyChanged(() => ThresholdAmount);
                RaisePropertyChanged(() => ThresholdWithDollarSign);
            }
        }

        public string ThresholdWithDollarSign
        {
            get
            {
                // Example: Value "75" shows "$75"; a blank or whitespace Value shows the edit
                // prompt. It is computed, so every place that changes the amount raises it by
                // hand.
                if (!String.IsNullOrWhiteSpace(ThresholdAmount.Value))
                    return "$" + ThresholdAmount.Value;
                else
                    return "Click \'Edit\' to enter an Amount";
            }
        }

        string suggestedThresholdAmount = String.Empty;
        public string SuggestedThresholdAmount
        {
            get
            {
                return suggestedThresholdAmount;
            }
            set
            {
                // The message, row height and visibility are derived from the amount, so this
                // setter raises them together.
                Set(ref suggestedThresholdAmount, value);
                RaisePropertyChanged(() => SuggestedThresholdAmount);
                RaisePropertyChanged(() => SuggestedThresholdMessage);
                RaisePropertyChanged(() => SuggestedThresholdRowHeight);
                RaisePropertyChanged(() => IsSuggestedThresholdVisible);
            }
        }

        string suggestedThresholdMessage = String.Empty;
        public string SuggestedThresholdMessage
        {
            get
            {
                return suggestedThresholdMessage;
            }
            set
            {
                Set(ref suggestedThresholdMessage, value);
            }
        }

        string billingAlertIneligibleReason = String.Empty;
        public string BillingAlertIneligibleReason
        {
            get
            {
                return billingAlertIneligibleReason;
            }
            set
            {
                Set(ref billingAlertIneligibleReason, value);
                RaisePropertyChanged(() => BillingAlertIneligibleReason);
            }
        }

        public bool IsSuggestedThresholdVisible
        {
            get
            {
                // Visible only when a suggested amount was set; UsageAlertPreferenceAsync sets one
                // only when the server's suggestion is above zero.
                if (!String.IsNullOrEmpty(suggestedThresholdAmount))
                    return true;
                return false;
            }
        }

        public GridLength SuggestedThresholdRowHeight
        {
            get
            {
                // An absolute row of height 0 collapses the suggestion line, and Auto sizes it to
                // its content.
                if (!String.IsNullOrEmpty(suggestedThresholdAmount))
                    return GridLength.Auto;
                return new GridLength(0, GridUnitType.Absolute);
            }
        }

        public GridLength BillingAlertControlsRowHeight
        {
            get
            {
                // This row and BillingAlertEligibilityRowHeight are complementary: exactly one has
                // Auto height, so either the controls or the ineligibility reason shows.
                if (!isBillingAlertEligible)
                    return new GridLength(0, GridUnitType.Absolute);
                return GridLength.Auto;
            }
        }

        public GridLength BillingAlertEligibilityRowHeight
        {
            get
            {
                if (!isBillingAlertEligible)
                    return GridLength.Auto;
                return new GridLength(0, GridUnitType.Absolute);
            }
        }

        /// <summary>
        /// Range message built from the server's min and max in UsageAlertPreferenceAsync and given
        /// to the range rule.
        /// </summary>
        public string BillingAlertsAmountValidationMessage { get; set; }

        bool isEditingAmount;
        public bool IsEditingAmount
        {
            get
            {
                return isEditingAmount;
            }
            set
            {
                Set(ref isEditingAmount, value);
            }
        }

        public bool CanAmountBeFocused
        {
            get
            {
                // The amount entry can take focus only while editing and while at least one USGALT
                // channel is on.
                return (IsEditingAmount && (IsUsgEmailToggled || IsUsgSmsToggled));
            }
        }

        public bool CanEnableUpdateAmountButton
        {
            get
            {
                // A null IsValid, meaning Validate has not run, counts as invalid, so the button
                // stays disabled until a non-blank amount has passed validation and a channel is
                // on.
                if (!String.IsNullOrWhiteSpace(ThresholdAmount.Value) && ThresholdAmount.IsValid.HasValue && ThresholdAmount.IsValid.Value)
                    return (IsUsgEmailToggled || IsUsgSmsToggled);
                else
                    return false;
            }
        }

        public bool IsMakePaymentBalanceControlContentVisible { get; set; }

        private ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>();
        public ObservableCollection<AccountInfo> Accounts {
            get => accounts;
            set => Set(ref accounts, value);
        }

        private bool isTermsAndConditionsVisibleAccepted;
        public bool CanShowTermsAndConditions
        {
            get { return isTermsAndConditionsVisibleAccepted; }
            set
            {
                Set(ref isTermsAndConditionsVisibleAccepted, value);
            }
        }

        /// <summary>
        /// Tells the view which terms text is shown; Default means none. OnDisappearingAsync and
        /// ResetPage set it back to Default.
        /// </summary>
        TermsAndConditionsType whichTermsAndConditions;
        public TermsAndConditionsType WhichTermsAndConditions
        {
            get { return whichTermsAndConditions; }
            set
            {
                Set(ref whichTermsAndConditions, value);
            }
        }

        string currentPreferenceType = String.Empty;
        public string CurrentPreferenceType
        {
            get { return currentPreferenceType; }
            set { Set(ref currentPreferenceType, value); }
        }

        string accountName;
        public string AccountName
        {
            get { return accountName; }
            set
            {
                Set(ref accountName, value);
            }
        }

        string accountFirstName;
        public string AccountFirstName
        {
            get { return accountFirstName; }
            set
            {
                Set(ref accountFirstName, value);
            }
        }

        string dueDate;
        public string DueDate
        {
            get { return dueDate; }
            set
            {
                Set(ref dueDate, value);
            }
        }

        string accountNumber;
        public string AccountNumber
        {
            get { return accountNumber; }
            set
            {
                Set(ref accountNumber, value);
            }
        }

        string address;
        public string Address
        {
            get { return address; }
            set
            {
                Set(ref address, value); ;
            }
        }

        string unitNumber;
        public string UnitNumber
        {
            get { return unitNumber; }
            set
            {
                Set(ref unitNumber, value); ;
            }
        }

        double? paymentBalance;
        public double? PaymentBalance
        {
            get { return paymentBalance; }
            set
            {
                Set(ref paymentBalance, value);
            }
        }

        string phoneTypePickerTitle;
        public string PhoneTypePickerTitle
        {
            get { return phoneTypePickerTitle; }
            set
            {
                Set(ref phoneTypePickerTitle, value);
            }
        }

        LegacyPhoneNumberInfo selectedPhonenumber;
        public LegacyPhoneNumberInfo SelectedPhonenumber
        {
            get { return selectedPhonenumber; }
            set
            {
                // The picker title follows the chosen number. A user pick outside initialization
                // calls HandlePhoneNumberChange, which turns UOUTAGE call-me off. A null value
                // changes neither the title nor call-me.
                if (Set(ref selectedPhonenumber, value))
                {
                    if (value != null)
                    {
                        PhoneTypePickerTitle = SelectedPhonenumber.Number;
                        if (!isScreenInitializing)
                        {
                            HandlePhoneNumberChange();
                        }
                    }
                }
            }
        }

        bool isAccountsPickerIconVisible;
        public bool IsAccountsPickerIconVisible
        {
            get
            {
                return isAccountsPickerIconVisible;
            }
            set
            {
                Set(ref isAccountsPickerIconVisible, value);
            }
        }

        AccountInfo selectedAccount;
        public AccountInfo SelectedAccount
        {
            get
            {
                return selectedAccount;
            }
            set
            {
                // A changed account starts ContractAccountSelectionChanged without awaiting it, so
                // the setter returns before preferences load. Both the MessagingCenter
                // subscription and OnLoadInitializerAsync reach the load through this setter.
                if (Set(ref selectedAccount, value))
                {
                    ContractAccountSelectionChanged(value).ConfigureAwait(false);
                }
            }
        }

        string emailId;
        public string EmailId
        {
            get { return emailId; }
            set
            {
                Set(ref emailId, value);
            }
        }

        string mobileNumber;
        public string MobileNumber
        {
            get
            {
                return mobileNumber;
            }
            set
            {
                Set(ref mobileNumber, value);
            }
        }

        string homeNumber;
        public string HomeNumber
        {
            get
            {
                return homeNumber;
            }
            set
            {
                Set(ref homeNumber, value);
            }
        }

        string businessNumber;
        public string BusinessNumber
        {
            get
            {
                return businessNumber;
            }
            set
            {
                Set(ref businessNumber, value);
            }
        }

        bool isSMSEnabled;
        /// <summary>
        /// Tracks whether the profile has any phone number with text; OnLoadInitializerAsync sets
        /// it.
        /// </summary>
        public bool IsPhonenumberAvailable
        {
            get
            {
                return isSMSEnabled;
            }
            set
            {
                Set(ref isSMSEnabled, value);
            }
        }

        /// <summary>
        /// Queried from the platform service on every read rather than cached. No change
        /// notification is raised for it here.
        /// </summary>
        public bool IsPushNotificationEnabled { get { return Xamarin.Forms.DependencyService.Get<IDeviceNotifications>().AreNotificationsEnabled(); } }

        /// <summary>
        /// Re-entrancy guard for ContractAccountSelectionChanged. IsUsgEmailToggled also reads it
        /// so that values set during an account change do not open the amount editor.
        /// </summary>
        public bool IsContractAccountChangedInProgress { get; set; } = false;

        bool isMakePaymentEnabled;
        public bool IsMakePaymentEnabled
        {
            get
            {
                return isMakePaymentEnabled;
            }
            set
            {
                Set(ref isMakePaymentEnabled, value);
            }
        }

        /// <summary>
        /// A value above zero marks the next successful UpdatePreferencesAsync as user-driven; that
        /// call may create an interaction record and then sets this to 0. The amount-submit and
        /// ineligibility paths store 2 before two awaited posts, but the first success already
        /// resets it, so the second post of the pair creates no record.
        /// </summary>
        int preferenceUpdateCount;
        public int PreferenceUpdateCount
        {
            get { return preferenceUpdateCount; }
            set
            {
                Set(ref preferenceUpdateCount, value);
            }
        }

        List<NotificationPreference> updatedPreferences = new List<NotificationPreference>();
        public List<NotificationPreference> UpdatedPreferences
        {
            get { return updatedPreferences; }
            set { Set(ref updatedPreferences, value); }
        }

        List<NotificationPreference> currentPreferences = new List<NotificationPreference>();
        public List<NotificationPreference> CurrentPreferences
        {
            get { return currentPreferences; }
            set { Set(ref currentPreferences, value); }
        }

        TermsAndConditionsType tcType;
        public TermsAndConditionsType TCType
        {
            get { return tcType; }
            set
            {
                Set(ref tcType, value);
            }
        }

        string termsAndConditionsTitle;
        public string TermsAndConditionsTitle
        {
            get { return termsAndConditionsTitle; }
            set
            {
                Set(ref termsAndConditionsTitle, value);
            }
        }

        string termsAndConditionsMessage;
        public string TermsAndConditionsMessage
        {
            get { return termsAndConditionsMessage; }
            set
            {
                Set(ref termsAndConditionsMessage, value);
            }
        }

        /// <summary>
        /// Wires each command to a handler and subscribes to "SelectedAccountChanged". In that
        /// message the sender is the AccountInfo itself, and assigning it to SelectedAccount starts
        /// the preference load for it.
        /// </summary>
        public NotificationsViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, ICustomerService customerService, Services.UserPreference.INotificationService notificationService
            , IOutageNotificationsViewModel outageNotificationsViewModel, IAppManager appManager, IOutagesNotificationTimerActivity outagesNotificationTimerActivity, IInteractionRecord interactionRecord) : base(navigationService, dialogService)
        {
            this.accountService = accountService;
            this.customerService = customerService;
            this.appManager = appManager;
            this.outagesNotificationTimerActivity = outagesNotificationTimerActivity;
            this.notificationService = notificationService;
            this.interactionRecord = interactionRecord;

            PhoneNumbers = new ObservableCollection<LegacyPhoneNumberInfo>();
            preferenceInfos = new List<NotificationPreference>();

            TapAccountsDropDownIcon = new RelayCommand<object> ((object obj) =>
            {
                ExecuteTapAccountsDropDownIcon(obj);
            }, false);

            TapContactInfoCommand = new RelayCommand(async () =>
            {
                await NavigateToAccountInfoPageAsync();
            }, false);

            ApplyChangesToAllAccountCommand = new RelayCommand(() =>
            {                
               ShowPopUp();
            }, false);

            CancelApplyAllCommand = new RelayCommand(() =>
            {
                GoBackToPreferencePage();
            }, false);

            OkApplyAllCommand = new RelayCommand(async () =>
             {
                 await UpdateAllPreferenceAccountsAsync();
             }, false
           );
            ConfirmationOkCommand = new RelayCommand(() =>
            {
                ConfirmationPopUpExecute();
            }, false);

            EditAmountCommand = new RelayCommand(() =>
            {
                IsEditingAmount = true;
            }, false);

            AmountUpdateCancelButtonClicked = new RelayCommand(() =>
            {
                OnAmountUpdateCancelButtonClicked();
            }, false);

            AmountUpdateSubmitButtonClicked = new RelayCommand(async () =>
            {
                await OnAmountUpdateSubmitButtonClickedAsync();
            }, false);

            ValidateAmountEditingCommand = new RelayCommand(() =>
            {
                OnValidateAmountEditingCommand();
            }, false);

            MessagingCenter.Subscribe<AccountInfo>(this, "SelectedAccountChanged", account =>
            {
                SelectedAccount = account;
            });
        }

        /// <summary>
        /// Leaves ShouldSkipUpdatingToService true. The finally in the next GetPreferenceAsync
        /// clears it, and until then toggle changes update only the screen.
        /// </summary>
        public void ResetPage()
        {
            ShouldSkipUpdatingToService = true;
            CanShowTermsAndConditions = false;
            WhichTermsAndConditions = TermsAndConditionsType.Default;
            WasBillingAlertUnsubscribed = false;
            ResetToggels();
        }

        /// <summary>
        /// Each toggle goes through its setter, so the DND-enabled flags and threshold clearing
        /// still run. isResetToggles holds back the posts of the setters that check it. The flag is
        /// set back to false at the end, so this must not be left half-run.
        /// </summary>
        public void ResetToggels()
        {
            isResetToggles = true;
            IsUnCallToggled = false;
            IsUnSmsToggled = false;
            IsUnDndToggled = false;
            IsUnEmailToggled = false;
            IsAccDndToggled = false;
            IsAccSmsToggled = false;
            IsPromoEmailToggled = false;
            IsUsgSmsToggled = false;
            IsUsgEmailToggled = false;
            IsUsgDndToggled = false;
            IsBdrnEmailToggled = false;
            IsBdrnSmsToggled = false;
            IsBdrnDndToggled = false;
            IsUnPushToggled = false;
            IsAccPushToggled = false;
            isResetToggles = false;
        }

        /// <summary>
        /// Loads in this order: network check, customer name, profile and phone numbers, accounts,
        /// then the account to show. useCache goes to the name, profile and account reads, but not
        /// to the preference fetch.
        /// </summary>
        public async Task OnLoadInitializerAsync(bool useCache = false)
        {
            isScreenInitializing = true;
            IsPhonenumberAvailable = true;

            PhoneNumbers = new ObservableCollection<LegacyPhoneNumberInfo>();

            try
            {
                // The connection state is mapped to a resource string and compared with the "not
                // connected" text; when offline, only an alert is shown and nothing loads.
                var networkStatus = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                if (networkStatus == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                }
                else
                {
                    IsActivityInProgress = true;
                    try
                    {
                        // The name is cached in Settings after the first fetch. A failure here is
                        // logged and shown, but loading goes on with the profile.
                        if (string.IsNullOrEmpty(Settings.UserFullName))
                        {
                            var customerName = await customerService.GetCustomerNameAsync(App.Locator.CredentialsService.AuthToken, useCache);
                            AccountName = customerName?.FullName;
                            Settings.UserFullName = AccountName;
                        }
                        else
                        {
                            AccountName = Settings.UserFullName;
                        }

                        if (!string.IsNullOrEmpty(AccountName))
                        {
                            // The first name is the text before the first space; a name without
                            // spaces is used whole.
                            AccountFirstName = AccountName.Split(' ')[0];
                        }
                    }
                    catch (Exception error)
                    {
                        await ShowAlertDialog("", AppResources.Error, "");
                        App.Telemetry.Error(error, GetType(), "OnLoadInitializerAsync");
                    };

                    CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, useCache);
                    if (CurrentProfile != null)
                    {
                        EmailId = CurrentProfile.EmailAddress;

                        // With no phone number that has text, PhoneNumbers stays the empty
                        // collection created above and IsPhonenumberAvailable is false.
                        if (CurrentProfile.PhoneNumbers == null || !CurrentProfile.PhoneNumbers.Any(q => !string.IsNullOrEmpty(q.Number)))
                        {
                            IsPhonenumberAvailable = false;
                        }
                        else
                        {
                            // Only numbers with text go into the picker list.
                            PhoneNumbers = new ObservableCollection<LegacyPhoneNumberInfo>(CurrentProfile.PhoneNumbers.FindAll(q => !string.IsNullOrEmpty(q.Number)));

                            // Default selection order is cell, then home, then work. A later type
                            // is selected only if SelectedPhonenumber is still null. The type is
                            // upper-cased before the comparison, so "cell" and "Cell" both match
                            // CELL.
                            var mobile = CurrentProfile.PhoneNumbers.Find(q => q.Type.ToUpper() == PhoneType.CELL.ToString());
                            if (mobile != null && !string.IsNullOrEmpty(mobile.Number))
                            {
                                IsMobileNumberAvailable = true;
                                MobileNumber = mobile.Number;
                                SelectedPhonenumber = mobile;
                            }
                            else
                            {
                                IsMobileNumberAvailable = false;
                            }

                            var home = CurrentProfile.PhoneNumbers.Find(q => q.Type.ToUpper() == PhoneType.HOME.ToString());
                            if (home != null && !string.IsNullOrEmpty(home.Number))
                            {
                                IsHomeNumberAvailable = true;
                                HomeNumber = home.Number;
                                if (SelectedPhonenumber == null)
                                    SelectedPhonenumber = home;

                            }
                            else
                            {
                                IsHomeNumberAvailable = false;
                            }

                            var work = CurrentProfile.PhoneNumbers.Find(q => q.Type.ToUpper() == PhoneType.WORK.ToString());
                            if (work != null && !string.IsNullOrEmpty(work.Number))
                            {
                                IsWorkNumberAvailable = true;
                                BusinessNumber = work.Number;
                                if (SelectedPhonenumber == null)
                                    SelectedPhonenumber = work;

                            }
                            else
                            {
                                IsWorkNumberAvailable = false;
                            }
                        }
                    }

                    var accountInfos = await accountService.GetAcountsAsync(App.Locator.CredentialsService.AuthToken, useCache);

                    // The session copies are updated before the count check, so an empty account
                    // list is stored too.
                    AppSession.Accounts = accountInfos.Accounts;
                    AppSession.ServiceNotification = accountInfos.Notification?.ToString();

                    if (accountInfos?.Accounts?.Count > 0)
                    {
                        if (accountInfos.Accounts.Count > 1)
                        {
                            IsAccountsPickerIconVisible = true;
                        }
                        else
                        {
                            IsAccountsPickerIconVisible = false;
                        }

                        var exists = new ObservableCollection<AccountInfo>();
                        foreach (var s in accountInfos.Accounts)
                        {
                            exists.Add(s);
                        }


                        // The collection is replaced only when the account set differs by count or
                        // account number, so an unchanged list keeps the same bound instance.
                        // Example: bound [1001, 1002] and fetched [1001, 1003] gives a
                        // replacement; fetched [1002, 1001] keeps it.
                        if (exists.Count != Accounts.Count || exists.Any(q => !Accounts.Any(p => p.AccountNumber == q.AccountNumber)))
                        {
                            Accounts = exists;
                        }


                        // The stored last-viewed account is reused only if its trimmed number
                        // matches a fetched account. Otherwise the first account is chosen and
                        // stored.
                        var lastViewedAccount = appManager.GetLastViewedAccountFromLocalDB();
                        bool isExist = false;

                        if (lastViewedAccount != null)
                        {
                            if (accounts.Where(x => x.AccountNumber.Trim() == lastViewedAccount.AccountNumber?.Trim()).ToList().Count > 0)
                            {
                                isExist = true;
                            }
                        }
                        if (lastViewedAccount == null || !isExist)
                        {
                            lastViewedAccount = Accounts.FirstOrDefault();
                            appManager.SaveLastViewedAccountToLocalDB(lastViewedAccount);
                        }

                        // A different account goes through the SelectedAccount setter, which
                        // starts ContractAccountSelectionChanged without awaiting it. For the same
                        // account the setter would see no change, so preferences are fetched
                        // directly here.
                        if (SelectedAccount?.AccountNumber != lastViewedAccount?.AccountNumber)
                        {
                            SelectedAccount = lastViewedAccount;
                        }
                        else if (SelectedAccount?.AccountNumber != null)
                        {
                            long selectedAccountNumber = Convert.ToInt64(SelectedAccount?.AccountNumber);
                            await GetPreferenceAsync(selectedAccountNumber, App.Locator.CredentialsService.AuthToken);
                        }

                        appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                        IsActivityInProgress = false;
                        // AccountsChanged is sent with this view model as the sender. A preference
                        // load started through the setter may still be running at that point.
                        MessagingCenter.Send(this, "AccountsChanged");
                    }
                    else
                    {
                        IsActivityInProgress = false;
                    }
                }
            }
            catch (HttpRequestExceptionEx ex)
            {
                IsActivityInProgress = false;
                // Shows the service's error message when the exception carries one, otherwise a
                // fixed message.
                await ShowAlertDialog(ex?.ErrorDetails?.Message ?? @"We’re experiencing system issues. Please try again later.", AppResources.Error, "");
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", AppResources.Error, "");
                App.Telemetry.Error(error, GetType(), "OnLoadInitializerAsync");
            }
            finally
            {
                // Cleared in every outcome, so later phone picks and USGALT email changes act as
                // user actions.
                isScreenInitializing = false;
            }

        }

        public void ExecuteTapAccountsDropDownIcon(object obj)
        {
            // The command parameter is expected to be the Picker, and focusing it opens its list.
            // Any other object fails the cast, and the error is logged.
            try
            {
                ((Picker)obj).Focus();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ExecuteTapAccountsDropDownIcon");
            }
        }

        public async Task ContractAccountSelectionChanged(AccountInfo value)
        {
            // Returns at once while another change is in progress. An account picked during a load
            // is stored in SelectedAccount, but its preferences are not fetched by this call.
            if (IsContractAccountChangedInProgress)
                return;
            
            try
            {
                IsContractAccountChangedInProgress = true;

                if (value != null)
                {
                    IsActivityInProgress = true;
                    // The account is stored as last viewed before its preferences load, so a
                    // reload lands on it even if the fetch fails.
                    appManager.SaveLastViewedAccountToLocalDB(value);
                    appManager.IsUserNavigatingThroughSpecificContractAccount = true;
                    AccountNumber = value.AccountNumber?.Trim();
                    Address = value.unFormattedAddress?.line_1?.Trim();
                    UnitNumber = value.UnitNumberDescription;

                    // The trimmed number is parsed with Convert.ToInt64. A non-numeric value
                    // throws, reaches the general catch and is logged.
                    long contractAccountId = Convert.ToInt64(AccountNumber);
                    AcconntNmberForServiceCall = contractAccountId;
                    await GetPreferenceAsync(contractAccountId, App.Locator.CredentialsService.AuthToken);
                }
            }
            catch (HttpRequestExceptionEx)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", AppResources.Error, "");
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("", AppResources.Error, "");
                App.Telemetry.Error(error, GetType(), "ContractAccountSelectionChanged");
            }
            finally
            {
                // The guard is released whatever happens. Activity is cleared only for a non-null
                // account, the only case that set it.
                IsContractAccountChangedInProgress = false;

                if (value != null)
                {
                    IsActivityInProgress = false;                    
                }
            }
        }

        public async Task ResetContentAsync()
        {
            try
            {
                // Setting null still calls ContractAccountSelectionChanged, which does nothing for
                // a null account.
                SelectedAccount = null;
                AccountName = string.Empty;
                AccountFirstName = string.Empty;
                AccountNumber = string.Empty;
                PaymentBalance = null;
                Address = string.Empty;
                UnitNumber = string.Empty;
            }
            catch (Exception error)
            {
                App.Telemetry.Error(error, GetType(), "ResetContentAsync");
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
            }
        }

        public override async Task OnRefreshed()
        {
            // IsUserRefreshing wraps a full reload; useCache keeps its false default, so the
            // services are asked for fresh data.
            IsUserRefreshing = true;
            try
            {
                await OnLoadInitializerAsync();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnRefreshed");
                await ShowAlertDialog("We had a problem fetching the data. Please try again.", "", "");
            }
            IsUserRefreshing = false;
        }
        public override Task OnDisappearingAsync()
        {
            // Hides any open terms panel and forgets the unenrolment notice, so they do not show
            // again when the page returns.
            if (CanShowTermsAndConditions)
            {
                CanShowTermsAndConditions = false;
                WhichTermsAndConditions = TermsAndConditionsType.Default;
            }

            WasBillingAlertUnsubscribed = false;
            BillingAlertIneligibleReason = string.Empty;

            return base.OnDisappearingAsync();
        }

        public async Task GetPreferenceAsync(long contractAccountId, string authToken,bool useCache = false)
        {            
            // Held true until the finally, so mapping fetched values onto the toggles posts
            // nothing back. The exception is paths that call UpdatePreferencesAsync directly, such
            // as a load that reverts SMS without a cell number.
            ShouldSkipUpdatingToService = true;
            ThresholdAmount.Value = String.Empty;
            RaisePropertyChanged(() => ThresholdAmount);
            RaisePropertyChanged(() => ThresholdWithDollarSign);

            // Usage-alert data is fetched only with the feature on. A failed fetch is logged and
            // the earlier value stays in place.
            if (Features.UsageAlerts.Enabled)
            {
                try
                {
                    usageAlertPreferences = await notificationService.GetUsageAlertPreferenceAsync(contractAccountId, App.Locator.CredentialsService.AuthToken, useCache);
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error("There was a problem getting usage alert preferences", ex, GetType(), "GetPreferenceAsync");
                }
            }

            try
            {
                // Toggles are cleared before the fetch, so any type or channel missing from the
                // response stays off.
                ResetToggels();
                preferenceInfos = await notificationService.GetPreferencesAsync(contractAccountId,App.Locator.CredentialsService.AuthToken, useCache);
                // A non-empty list without a USGALT entry marks bill alerts ineligible. An empty
                // list leaves eligibility as it was.
                if (preferenceInfos.Count > 0)
                {
                    if (!preferenceInfos.Any(p => p.preferenceType == "USGALT"))
                    {
                        IsBillingAlertEligible = false;
                        BillingAlertIneligibleReason = "Unable to show bill notification preferences right now.";
                    }
                }

                foreach (var preferenceInfo in preferenceInfos)
                {
                    // Dispatches on the upper-cased type, and unknown types are ignored. USGALT is
                    // awaited because its handler may post unsubscribes.
                    switch (preferenceInfo.preferenceType.ToUpper())
                    {
                        case "UOUTAGE":
                            UnplannedOutagePreference(preferenceInfo);
                            break;
                        case "ACCTSERV":
                            AccountServicePreference(preferenceInfo);
                            break;
                        case "PROMO":
                            PromotionalPreference(preferenceInfo);
                            break;
                        case "USGALT":
                            await UsageAlertPreferenceAsync(preferenceInfo, usageAlertPreferences);
                            break;
                        case "BILLING":
                            BillDueReminderPreference(preferenceInfo);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "GetPreferenceAsync");
            }
            finally
            {
                // Posting is switched back on whether or not the fetch succeeded.
                ShouldSkipUpdatingToService = false;
            }
        }

        public void UnplannedOutagePreference(NotificationPreference preferenceInfo)
        {
            try
            {
                // SMS and CALLME both drive the shared DND state, so the outcome depends on list
                // order. DND stays enabled while either channel is on, and the last entry
                // processed decides the DND value.
                switch (preferenceInfo.channel.ToUpper())
                {
                    case "EMAIL":
                        IsUnEmailToggled = preferenceInfo.isSubscribed;
                        break;
                    case "SMS":
                        IsUnSmsToggled = preferenceInfo.isSubscribed;
                        if (IsUnSmsToggled)
                        {
                            IsUnDndToggled = preferenceInfo.doNotDisturb;
                            IsUnDndEnabled = true;
                        }
                        else if (!IsUnCallToggled)
                        {
                            IsUnDndEnabled = false;
                            IsUnDndToggled = false;
                        }
                        else
                        {
                            IsUnDndToggled = preferenceInfo.doNotDisturb;
                            IsUnDndEnabled = true;
                        }
                        break;
                    case "CALLME":
                        IsUnCallToggled = preferenceInfo.isSubscribed;
                        if (IsUnCallToggled)
                        {
                            IsUnDndToggled = preferenceInfo.doNotDisturb;
                            IsUnDndEnabled = true;
                        }
                        else if (IsUnSmsToggled)
                        {
                            if (IsUnSmsToggled)
                            {
                                IsUnDndToggled = preferenceInfo.doNotDisturb;
                                IsUnDndEnabled = true;
                            }
                        }
                        else
                        {
                            IsUnDndEnabled = false;
                            IsUnDndToggled = false;
                        }
                        // Selects the first picker number equal to the call-me contact value; if
                        // none matches, the selection stays as it is.
                        var mobileNumberList = PhoneNumbers.Where(a => a.Number == preferenceInfo.contactValue).ToList();
                        if (mobileNumberList != null && mobileNumberList.Count > 0)
                        {
                            SelectedPhonenumber = mobileNumberList[0];
                        }
                        break;
                    case "PUSH":
                        // A subscribed push entry counts only when this device's token is among
                        // mobileDeviceTokens. Example: tokens [A, B] and device token B gives on;
                        // device token C gives off.
                        if (preferenceInfo.isSubscribed)
                            IsUnPushToggled = preferenceInfo.mobileDeviceTokens.Contains(GlobalSetting.Instance.DeviceTokenForPush);
                        else
                            IsUnPushToggled = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UnplannedOutagePreference");
            }
        }

        public void AccountServicePreference(NotificationPreference preferenceInfo)
        {
            try
            {
                // Only SMS and PUSH entries are mapped; other channels of this type are ignored.
                switch (preferenceInfo.channel.ToUpper())
                {
                    case "SMS":
                        IsAccSmsToggled = preferenceInfo.isSubscribed;
                        if (IsAccSmsToggled)
                        {
                            IsAccDndToggled = preferenceInfo.doNotDisturb;
                            IsAccDndEnabled = true;
                        }
                        else
                        {
                            IsAccDndEnabled = false;
                            IsAccDndToggled = false;
                        }
                        break;
                    case "PUSH":
                        if (preferenceInfo.isSubscribed)
                            IsAccPushToggled = preferenceInfo.mobileDeviceTokens.Contains(GlobalSetting.Instance.DeviceTokenForPush);
                        else
                            IsAccPushToggled = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "AccountServicePreference");
            }
        }

        public void PromotionalPreference(NotificationPreference preferenceInfo)
        {
            try
            {
                // The channel is not checked, so each PROMO entry sets the email toggle and the
                // last one processed wins.
                IsPromoEmailToggled = preferenceInfo.isSubscribed;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "PromotionalPreference");
            }
        }

        public async Task UsageAlertPreferenceAsync(NotificationPreference preferenceInfo, UsageAlertPreferences usageAlertPreferences)
        {
            // With the feature off, USGALT entries are not mapped at all and their toggles stay
            // off from the reset.
            if (!Features.UsageAlerts.Enabled)
                return;
            
            try
            {
                // A saved threshold must be subscribed, non-blank, parse as a float and be above
                // zero. Example: subscribed with "50" is saved; "0", "abc" or an unsubscribed
                // entry is not.
                var suggestedThreshold = preferenceInfo.attributes?.FirstOrDefault(p => p.Key == "threshold");
                var savedThreshold = suggestedThreshold?.Value;
                var hasSavedThreshold = (preferenceInfo.isSubscribed && !string.IsNullOrWhiteSpace(savedThreshold) && float.TryParse(savedThreshold, out var thresholdValue) && thresholdValue > 0);

                // Ineligible account. If it still has a saved threshold, both channels are
                // unsubscribed and the user is told why; otherwise only the reason is shown.
                if (usageAlertPreferences.isEligible == false)
                {
                    IsBillingAlertEligible = false;
                    if (hasSavedThreshold)
                    {
                        // The two posts run one after the other. PreferenceUpdateCount 2 lets the
                        // first success create an interaction record.
                        PreferenceUpdateCount = 2;
                        await UpdatePreferencesAsync(false, "SMS", "USGALT", false);
                        await UpdatePreferencesAsync(false, "EMAIL", "USGALT", false);
                        WasBillingAlertUnsubscribed = true;
                        BillingAlertIneligibleReason = $"You have been unenrolled from bill notifications\n{usageAlertPreferences.ineligibleReason}";
                    }
                    else
                    {
                        // When the server gives no reason, a fixed text is used. An earlier
                        // unenrolment message is kept while WasBillingAlertUnsubscribed is set.
                        if (!WasBillingAlertUnsubscribed)
                            BillingAlertIneligibleReason = String.IsNullOrWhiteSpace(usageAlertPreferences.ineligibleReason) ? "These notifications are not available for this account." : usageAlertPreferences.ineligibleReason;
                    }
                    RaisePropertyChanged(() => BillingAlertIneligibleReason);
                }
                else
                {
                    IsBillingAlertEligible = true;
                    BillingAlertIneligibleReason = String.Empty;

                    // A saved amount fills the field and SavedThresholdAmount. Without one, a
                    // positive suggestion is offered instead.
                    if (hasSavedThreshold)
                    {
                        ThresholdAmount.Value = savedThreshold;
                        SavedThresholdAmount = savedThreshold;
                        RaisePropertyChanged(() => ThresholdWithDollarSign);
                    }
                    else if (usageAlertPreferences.suggestedThreshold.HasValue)
                    {
                        if (usageAlertPreferences.suggestedThreshold.Value > 0)
                        {
                            // Example: a suggested threshold of 120 replaces {recommendedVal} in
                            // the resource text with "120" and sets the suggested amount to "120".
                            SuggestedThresholdMessage = AppResources.SuggestedThresholdMessage.Replace("{recommendedVal}", usageAlertPreferences.suggestedThreshold.ToString());
                            SuggestedThresholdAmount = usageAlertPreferences.suggestedThreshold.Value.ToString();
                        }
                    }

                    // The message uses the raw min and max, and a missing one formats as empty
                    // text. The rule falls back to 1 and 1000. Example: min missing and max 500
                    // gives a range of 1 to 500.
                    BillingAlertsAmountValidationMessage = AppResources.BillingAlertsAmountValidationMessage.Replace("{min}", usageAlertPreferences.minThreshold.ToString()).Replace("{max}", usageAlertPreferences.maxThreshold.ToString());
                    var minimumAmount = usageAlertPreferences.minThreshold.HasValue ? usageAlertPreferences.minThreshold.Value : 1;
                    var maximumAmount = usageAlertPreferences.maxThreshold.HasValue ? usageAlertPreferences.maxThreshold.Value : 1000;

                    // Cleared first because each USGALT entry comes through here, so rules would
                    // otherwise pile up.
                    ThresholdAmount.Validations.Clear();
                    AddNumericalRangeRule(ThresholdAmount, BillingAlertsAmountValidationMessage, minimumAmount, maximumAmount);
                    
                    // Once the range rule exists, setting email validates against it. A user-level
                    // change then opens the editor only outside loads.
                    switch (preferenceInfo.channel.ToUpper())
                    {
                        case "EMAIL":
                            IsUsgEmailToggled = preferenceInfo.isSubscribed;
                            break;
                        case "SMS":
                            IsUsgSmsToggled = preferenceInfo.isSubscribed;
                            if (IsUsgSmsToggled)
                            {
                                IsUsgDndToggled = preferenceInfo.doNotDisturb;
                                IsUsgDndEnabled = true;
                            }
                            else
                            {
                                IsUsgDndToggled = false;
                                IsUsgDndEnabled = false;
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UsageAlertPreferenceAsync");
            }
        }

        public void BillDueReminderPreference(NotificationPreference preferenceInfo)
        {
            try
            {
                // DND is taken from the entry only while SMS is subscribed; otherwise it is
                // cleared and disabled.
                switch (preferenceInfo.channel.ToUpper())
                {
                    case "EMAIL":
                        IsBdrnEmailToggled = preferenceInfo.isSubscribed;
                        break;
                    case "SMS":
                        IsBdrnSmsToggled = preferenceInfo.isSubscribed;
                        if (!IsBdrnSmsToggled)
                        {
                            IsBdrnDndToggled = false;
                            IsBdrnDndEnabled = false;
                        }
                        else
                        {
                            IsBdrnDndToggled = preferenceInfo.doNotDisturb;
                            IsBdrnDndEnabled = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "BillDueReminderPreference");
            }
        }

        /// <summary>
        /// Builds an updated copy of the cached entry for this type and channel, posts it and
        /// replaces the cached entry on success. A successful user-driven post also records an
        /// interaction record. A post that reports failure reloads the account's preferences, so
        /// the toggles return to the server's state.
        /// </summary>
        public async Task UpdatePreferencesAsync(bool isSubscribed, string channel, string preferenceType, bool isDnd)
        {
            if (preferenceInfos.Count > 0)
            {
                var updatePreference = new NotificationPreference();
                // Type and channel are matched case-insensitively.
                NotificationPreference currentPreference = preferenceInfos.Where(p => p.preferenceType.Equals(preferenceType, StringComparison.OrdinalIgnoreCase)
                                                                          && p.channel.Equals(channel, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (currentPreference != null)
                {
                    // The JSON round trip gives an independent copy, so the cached entry stays
                    // unchanged until the post succeeds and can still be compared with the copy
                    // for the interaction record.
                    updatePreference = JsonConvert.DeserializeObject<NotificationPreference>(JsonConvert.SerializeObject(currentPreference));

                    if (isDnd)
                    {
                        // The DND window runs from 22:00 today to 07:00 the next day in local
                        // time. The zzz format adds the local UTC offset.
                        DateTime dnDStart = DateTime.Today.AddHours(22);
                        DateTime dnDEnd = DateTime.Today.AddDays(1).AddHours(7);
                        updatePreference.doNotDisturbStart = dnDStart.ToString("yyyy-MM-ddTHH:mm:sszzz");
                        updatePreference.doNotDisturbEnd = dnDEnd.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    }

                    // These fields are overwritten on every post; contactFrequency is always sent
                    // as 0.
                    updatePreference.doNotDisturb = isDnd;
                    updatePreference.isSubscribed = isSubscribed;
                    updatePreference.sourceSystem = "Mobile";
                    updatePreference.lastUpdated = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    updatePreference.contactFrequency = 0;

                    // A pending terms acceptance is attached once and then cleared, so the next
                    // post does not repeat it.
                    if (AcceptedTermsAndConditionsTime != null)
                    {
                        updatePreference.termsAcceptedDate = AcceptedTermsAndConditionsTime;
                        AcceptedTermsAndConditionsTime = null;
                        updatePreference.termsAcceptedStatus = TermsAndConditionsStatusAccepted;
                    }

                    if (updatePreference.channel.Equals("EMAIL", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(updatePreference.contactValue) && !string.IsNullOrEmpty(EmailId))
                    {
                        // There appears to be an issue where contact value is empty, until this is corrected then inject the email address.
                        updatePreference.contactValue = EmailId;
                    }

                    // UOUTAGE SMS and call-me use the number picked in SelectedPhonenumber, which
                    // can be null when nothing is picked.
                    if (updatePreference.preferenceType.Equals("UOUTAGE", StringComparison.OrdinalIgnoreCase))
                    {
                        if (updatePreference.channel.Equals("SMS", StringComparison.OrdinalIgnoreCase)
                            || updatePreference.channel.Equals("CALLME", StringComparison.OrdinalIgnoreCase))
                        {
                            // Additional check for users with an empty mobile number.
                            updatePreference.contactValue = SelectedPhonenumber?.Number;
                        }
                    }

                    // SMS for the other types always uses the profile's cell number in
                    // MobileNumber.
                    if (updatePreference.preferenceType.Equals("ACCTSERV", StringComparison.OrdinalIgnoreCase)
                        || updatePreference.preferenceType.Equals("USGALT", StringComparison.OrdinalIgnoreCase)
                        || updatePreference.preferenceType.Equals("BILLING", StringComparison.OrdinalIgnoreCase))
                    {
                        if (updatePreference.channel.Equals("SMS", StringComparison.OrdinalIgnoreCase))
                        {
                            // Additional check for users with an empty mobile number.
                            updatePreference.contactValue = MobileNumber;
                        }
                    }

                    // The push contact is this device's token when subscribed and null otherwise.
                    // The token list is set to this device only.
                    if (updatePreference.channel.Equals("PUSH", StringComparison.OrdinalIgnoreCase))
                    {
                        // Processing Push Provider Token
                        if (updatePreference.isSubscribed)
                        {
                            updatePreference.contactValue = GlobalSetting.Instance.DeviceTokenForPush;
                        }
                        else
                        {
                            updatePreference.contactValue = null;
                        }
                        updatePreference.mobileDeviceTokens = new List<string> { GlobalSetting.Instance.DeviceTokenForPush };
                    }

                    // The current amount is written to the threshold attribute, adding the key if
                    // it is missing; a blank amount leaves the attribute as it was.
                    if (updatePreference.preferenceType.Equals("USGALT", StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(ThresholdAmount.Value))
                    {
                        if (updatePreference.attributes == null)
                            updatePreference.attributes = new Dictionary<string, string>();

                        if(!updatePreference.attributes.ContainsKey("threshold"))
                            updatePreference.attributes.Add("threshold", ThresholdAmount.Value);
                        else
                            updatePreference.attributes["threshold"] = ThresholdAmount.Value;
                    }
                }

                // The account id comes from the copied entry, not from AccountNumber.
                long selectedAccount = Convert.ToInt64(updatePreference.contractAccountId);

                try
                {
                    if (await notificationService.UpdatePreferenceAsync(updatePreference, selectedAccount, App.Locator.CredentialsService.AuthToken, false))
                    {
                        // The cache swap keeps later lookups and comparisons in line with the
                        // server.
                        preferenceInfos.Remove(currentPreference);
                        preferenceInfos.Add(updatePreference);

                        // Check to see if this is a genuine user interaction record intended to be create.
                        if (PreferenceUpdateCount > 0)
                        {
                            // Creating IR for preference change.
                            try
                            {
                                // A failed interaction record is only logged; the preference
                                // update still counts as done.
                                await AddInteractionrecordbasedOnPreferenceChangeAsync(currentPreference, updatePreference);
                            }
                            catch (Exception ex)
                            {
                                App.Telemetry.Error("failed to create interaction record.", ex, GetType(), nameof(UpdatePreferencesAsync));
                            }

                            //Remove the IR creation request;
                            PreferenceUpdateCount = 0;

                            CurrentPreferences.Clear();
                            UpdatedPreferences.Clear();
                        }

                        // After any successful USGALT post, the current amount becomes the saved
                        // one, so a later cancel restores it.
                        if (preferenceType.Equals("USGALT", StringComparison.OrdinalIgnoreCase))
                        {
                            SavedThresholdAmount = ThresholdAmount.Value;
                        }
                    }
                    else
                    {
                        // A false result is turned into an exception, so the general catch below
                        // shows an alert and reloads.
                        throw new InvalidOperationException("Failed to update notification preference. UpdatePreferenceAsync returned false.");
                    }
                }
                catch (HttpRequestException hrx)
                {
                    // Transport errors are logged. An alert is shown only when the last service
                    // response was Forbidden, and no reload follows.
                    App.Telemetry.Error("Failed to update notification preference", hrx, GetType(), nameof(UpdatePreferencesAsync));
                    if (!string.IsNullOrEmpty(App._notificationServiceResponse) && (App._notificationServiceResponse == HttpStatusCode.Forbidden.ToString()))
                    {
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                    }
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error("Failed to update notification preference", ex, GetType(), nameof(UpdatePreferencesAsync));
                    await ShowAlertDialog("Please try again later", "Could not perform this update", "Ok", null);

                    // Reloading resets the toggles to the server's state, so a failed change is
                    // undone on screen.
                    await GetPreferenceAsync(Convert.ToInt64(AccountNumber), App.Locator.CredentialsService.AuthToken, false);
                }
            }
            else
            {
                // With no cached preferences there is nothing to copy, so the toggles are cleared
                // and an error is shown.
                ResetToggels();
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
            }
        }

        public async Task ExecuteSignout()
        {
            IsActivityInProgress = true;
            await App.Locator.Helper.PerformSignoutAsync("MyAccountPage");
            // The stored service response is cleared after sign-out, so a Forbidden result does
            // not affect the next session's alerts.
            App._notificationServiceResponse = string.Empty;
            IsActivityInProgress = false;
        }

        #region Navigations

        public async Task NavigateToAccountInfoPageAsync()
        {
            // Nav to Account Info (Contact Info)
            await navigationService.NavigateToAsync("AccountInformationPage");
        }

        #endregion

        #region Validations

        public bool IsMobileNumberExists()
        {
            // Reads the profile on each call, unlike IsMobileNumberAvailable, which is set once
            // per load. A cell entry counts only if its number has text.
            if (CurrentProfile?.PhoneNumbers == null || CurrentProfile.PhoneNumbers.Count == 0)
                return false;
            return CurrentProfile.PhoneNumbers.Any(q => q.Type.ToUpper() == PhoneType.CELL.ToString() && !string.IsNullOrEmpty(q.Number));
        }

        #endregion

        public void HandlePhoneNumberChange()
        {
            // A new number clears UOUTAGE call-me. If that changes its value and updates are on,
            // the setter posts the unsubscribe.
            IsUnCallToggled = false;
        }

        public void SetTermsAndConditions(TermsAndConditionsType currentTCType)
        {
            try
            {
                TermsAndConditionsTitle = AppResources.TermsAndConditionsTitle;
                // Types other than SMS and call-me leave the earlier message in place but still
                // show the panel.
                switch (currentTCType)
                {
                    case TermsAndConditionsType.NotificationSMS:
                        {
                            TermsAndConditionsMessage = AppResources.SMSTermsandConditionMessage;
                            break;
                        }
                    case TermsAndConditionsType.NotificationCallMe:
                        {
                            TermsAndConditionsMessage = AppResources.CallMeTermsandConditionMessage;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "SetTermsAndConditions");
            }
            // Set after the switch, so the panel opens even if loading the texts failed and was
            // logged.
            WhichTermsAndConditions = currentTCType;
            CanShowTermsAndConditions = true;
        }

        /// <summary>
        /// Adds a rule for the specified ValidatableObject that checks the argument is a number within the given range.
        /// </summary>
        /// <param name="fieldToBeValidated">The ValidatableObject to add the rule to.</param>
        public void AddNumericalRangeRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, float minVal, float maxVal)
        {
            // Appends a rule without removing existing ones, so callers clear Validations first
            // when rebuilding.
            fieldToBeValidated.Validations.Add(new NumericalRangeValidationRule<string> { ValidationMessage = validationMessage, MinValue = minVal, MaxValue = maxVal });
        }

        /// <summary>
        /// Compares subscription, DND and threshold and builds a change text. Example: SMS going
        /// from off to on with DND checked gives "\nText turned on\nDo Not Contact checkbox was
        /// checked". An unknown channel throws, but only when the subscription differs.
        /// </summary>
        private bool PreferenceIsSame(NotificationPreference source, NotificationPreference target, out StringBuilder changes)
        {
            bool isSame = true;
            changes = new StringBuilder();
            if (!source.isSubscribed.Equals(target.isSubscribed))
            {
                switch (source.channel.ToUpperInvariant())
                {
                    case "EMAIL":
                        changes.Append($"\nEmail");
                        break;
                    case "SMS":
                        changes.Append($"\nText");
                        break;
                    case "CALLME":
                        changes.Append($"\nCall Me");
                        break;
                    case "PUSH":
                        changes.Append($"\nPush");
                        break;
                    default:
                        throw new ArgumentException($"ChannelType of value {source.channel} is not supported");
                }
                isSame = false;
                changes.Append($" turned {(target.isSubscribed ? "on" : "off")}");
            }
            if (!source.doNotDisturb.Equals(target.doNotDisturb))
            {
                isSame = false;
                changes.Append($"\nDo Not Contact checkbox was {(target.doNotDisturb ? "checked" : "unchecked")}");
            }
            // A non-empty attribute set is read by its "threshold" key; a null or empty set counts
            // as no threshold. Text is compared without case.
            var sourceThreshold = (source?.attributes != null && source?.attributes.Count > 0) ? source.attributes["threshold"] : null;
            var targetThreshold = (target?.attributes != null && target?.attributes.Count > 0) ? target.attributes["threshold"] : null;
            if (!string.Equals(sourceThreshold, targetThreshold, StringComparison.OrdinalIgnoreCase))
            {
                isSame = false;
                changes.Append($"\nThreshold was set to {targetThreshold}");
            }
            return isSame;
        }

        private Constants.InteractionRecord.InteractionType GetInteractionTypeFromPreferenceType(string preferenceType)
        {
            // Maps the five known types to interaction types; any other type throws, and
            // UpdatePreferencesAsync logs the failure.
            switch (preferenceType.ToUpper())
            {
                case "UOUTAGE":
                    return Constants.InteractionRecord.InteractionType.UpdateOutageNotificationPreferences;
                case "ACCTSERV":
                    return Constants.InteractionRecord.InteractionType.UpdateAccontServiceNotificationPreferences;
                case "PROMO":
                    return Constants.InteractionRecord.InteractionType.UpdatePromotionNotificaitonPreferences;
                case "USGALT":
                    return Constants.InteractionRecord.InteractionType.UpdateUsageAlertNotificationPreferences;
                case "BILLING":
                    return Constants.InteractionRecord.InteractionType.UpdateBillDueReminderNotificationPreferences;
                default:
                    throw new Exception($"This preference type: {preferenceType} is not supported");
            }
        }

        private async Task AddInteractionrecordbasedOnPreferenceChangeAsync(NotificationPreference existingPreference, NotificationPreference updatedPreference)
        {
            // A record is created only when both entries exist and something differs. A null
            // existing entry, as for a post without a cached match, creates no record.
            if (existingPreference != null && updatedPreference != null)
            {
                if (!PreferenceIsSame(existingPreference, updatedPreference, out var changes))
                {
                    // BusinessAgreementId is left null when the account id is zero or negative.
                    await interactionRecord.CreateAsync(new AccountInteractionRecord()
                    {
                        InteractionType = GetInteractionTypeFromPreferenceType(updatedPreference.preferenceType),
                        BusinessAgreementId = updatedPreference.contractAccountId > 0 ? updatedPreference.contractAccountId.ToString() : null,
                        Tokens = new Dictionary<string, string>()
                        {
                            { "Changes", changes.ToString() }
                        }
                    });
                }
            }
        }

        private async Task DisplayMobileNumberNeededPopupAsync(bool isOutagePrefType)
        {
            // The callback turns the SMS toggle off with posts suppressed: the UOUTAGE one when
            // isOutagePrefType is true, the ACCTSERV one otherwise. It navigates to contact info
            // when it receives true.
            await ShowAlertDialog(AppResources.MissingMobileNumberPopupMessage, AppResources.MissingMobileNumberPopupPostiveCTA, AppResources.MissingMobileNumberPopupNegativeCTA, AppResources.MissingMobileNumberPopupTitle, async (isupdating) =>
            {
                ShouldSkipUpdatingToService = true;
                if (isOutagePrefType)
                    IsUnSmsToggled = false;
                else
                    IsAccSmsToggled = false;

                ShouldSkipUpdatingToService = false;

                if (isupdating)
                {
                    await NavigateToAccountInfoPageAsync();
                }
            });
        }

        void updateAcceptedTermsAndConditionsTime()
        {
            // Local time with the UTC offset, in the same format as the other timestamps that are
            // posted.
            AcceptedTermsAndConditionsTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        private void ConfirmationPopUpExecute()
        {
            // Closes the confirmation shown after a successful apply-all.
            IsConfirmationPopUpVisible = false;
        }

        void OnAmountUpdateCancelButtonClicked()
        {
            // Restores the saved amount. If that amount fails validation, both USGALT channels are
            // turned off with posts suppressed, so no channel stays on without a valid amount.
            IsEditingAmount = false;
            ThresholdAmount.Value = SavedThresholdAmount;

            ThresholdAmount.Validate();
            if (ThresholdAmount.IsValid.HasValue && !ThresholdAmount.IsValid.Value)
            {
                ShouldSkipUpdatingToService = true;
                IsUsgEmailToggled = false;
                IsUsgSmsToggled = false;
                ShouldSkipUpdatingToService = false;
            }
            IsEditingAmount = false;
        }

        async Task OnAmountUpdateSubmitButtonClickedAsync()
        {
            // A blank amount does nothing. A valid one is posted on both channels, and each
            // channel keeps its own subscription state.
            if (String.IsNullOrWhiteSpace(ThresholdAmount.Value))
                return;

            ThresholdAmount.Validate();
            if (ThresholdAmount.IsValid.HasValue && ThresholdAmount.IsValid.Value)
            {
                RaisePropertyChanged(() => ThresholdWithDollarSign);
                IsEditingAmount = false;
                // Set to 2 for the two awaited posts; the first success creates the interaction
                // record and resets it.
                PreferenceUpdateCount = 2;
                await UpdatePreferencesAsync(IsUsgSmsToggled, "SMS", "USGALT", IsUsgDndToggled);
                await UpdatePreferencesAsync(IsUsgEmailToggled, "EMAIL", "USGALT", false);
            }
        }

        void OnValidateAmountEditingCommand()
        {
            // Validation is skipped for blank text, so clearing the field leaves the last result
            // in place.
            if (String.IsNullOrWhiteSpace(ThresholdAmount.Value))
                return;

            ThresholdAmount.Validate();
            RaisePropertyChanged(() => CanEnableUpdateAmountButton);
        }

        private void GoBackToPreferencePage()
        {
            // Hides the apply-all prompt without changing anything.
            IsApplyAllPopUpVisible = false;
        }

        private void ShowPopUp()
        {

            IsApplyAllPopUpVisible = true;
        }

        /// <summary>
        /// Copies the selected account's preference sets, except USGALT, into a request for all
        /// accounts. Each copy is marked as from Mobile, and this device's push token is filled in.
        /// Success swaps the prompt for the confirmation; failure shows an error.
        /// </summary>
        private async Task UpdateAllPreferenceAccountsAsync()
        {
            try
            {
                PreferenceResponse response = await notificationService.GetAllPreferencesForAllAccountpdateAsync(AcconntNmberForServiceCall, App.Locator.CredentialsService.AuthToken, false);

                List<Services.DTO.Request.UpdatePreferenceRequest> checkBoxState = new List<Services.DTO.Request.UpdatePreferenceRequest>();
                List<Services.DTO.Request.UpdatePreferenceRequest> listOfAllPrefrences = new List<Services.DTO.Request.UpdatePreferenceRequest>();

                // USGALT sets are left out because their threshold and eligibility are tied to
                // each account.
                foreach (var pref in response.preferenceSets.Where(p => !p.preferenceType.Equals("USGALT", StringComparison.OrdinalIgnoreCase)))
                {
                    Services.DTO.Request.UpdatePreferenceRequest preferenceCheckBoxState = new Services.DTO.Request.UpdatePreferenceRequest
                    {
                        preferenceType = pref.preferenceType,
                        preferences = pref.preferences
                    };

                    Services.DTO.Request.UpdatePreferenceRequest preferenceSettings = new Services.DTO.Request.UpdatePreferenceRequest
                    {
                        preferenceType = pref.preferenceType,
                        preferences = new List<NotificationPreference>()
                    };

                    foreach (var preference in pref.preferences)
                    {
                        NotificationPreference newPre = new NotificationPreference();
                        newPre.bpId = preference.bpId;
                        newPre.category = preference.category;
                        newPre.channel = preference.channel;
                        newPre.contactFrequency = preference.contactFrequency;
                        newPre.contactType = preference.contactType;
                        // A blank push contact is replaced with this device's token; other
                        // channels keep their contact value.
                        newPre.contactValue = string.Equals(preference.channel, "PUSH", StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrWhiteSpace(preference.contactValue) ? GlobalSetting.Instance.DeviceTokenForPush : preference.contactValue;
                        newPre.contractAccountId = preference.contractAccountId;
                        newPre.createdDate = preference.createdDate;
                        newPre.doNotDisturb = preference.doNotDisturb;
                        newPre.doNotDisturbEnd = preference.doNotDisturbEnd;
                        newPre.doNotDisturbStart = preference.doNotDisturbStart;
                        newPre.isSubscribed = preference.isSubscribed;
                        newPre.lastUpdated = preference.lastUpdated;
                        newPre.mobileDevice = preference.mobileDevice;
                        newPre.preferenceType = preference.preferenceType;
                        newPre.primaryBpId = preference.primaryBpId;
                        newPre.sapId = preference.sapId;
                        newPre.sourceId = preference.sourceId;
                        newPre.sourceSystem = "Mobile";
                        newPre.subCategory = preference.subCategory;
                        newPre.termsAcceptedDate = preference.termsAcceptedDate;
                        // The token list is null when this device has no push token.
                        newPre.mobileDeviceTokens = string.IsNullOrWhiteSpace(GlobalSetting.Instance.DeviceTokenForPush) ? null : new List<string> { GlobalSetting.Instance.DeviceTokenForPush };

                        preferenceSettings.preferences.Add(newPre);
                    }

                    checkBoxState.Add(preferenceCheckBoxState);
                    listOfAllPrefrences.Add(preferenceSettings);
                }

                // A false result is turned into an exception, so the catch below shows the same
                // error as a failed call.
                bool isSuccess = await notificationService.UpdatePreferenceForAllAccountsAsync(listOfAllPrefrences, App.Locator.CredentialsService.AuthToken, false);
                if (isSuccess)
                {
                    IsApplyAllPopUpVisible = false;
                    IsConfirmationPopUpVisible = true;
                }
                else
                {
                    throw new InvalidOperationException("Failed to update notification preferences. UpdatePreferenceForAllAccountsAsync returned false.");
                }
            }

            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "");
                App.Telemetry.Error(ex, GetType(), "UpdateAllPreferenceAccountsAsync");
            }
        }
    }
}
