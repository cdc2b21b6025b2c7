/*
 * Drives the outage map screen: it builds an account picker from the signed-in user's accounts and
 * their outage events, fills detail panels when an account is picked or a map pin is tapped, runs
 * address searches through a geocoder, and handles the form that subscribes to outage updates by
 * email or text. Shared session data in AppSession (Accounts and UserOutageMapEvents) is matched
 * to accounts by comparing an event's Name with an account number. OnAppearingAsync must run
 * before the account picker and the "my outage" panel are usable, because it fills PickerItems and
 * IsMyOutageVisible and then selects the first account. Visibility flags for the search bar,
 * detail panels and subscription form are switched together by the command handlers and by
 * BackButtonPressed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Polly;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.GeoCoder;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.Validations.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using IOutageService = DALSALIN.Mobile.Interfaces.IOutageService;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Most properties call Set, which stores the value and raises a change notification, so the
    /// bound page updates whenever a flag or collection is replaced.
    /// </summary>
    public class OutagesViewModel : ExtendedViewModelBase
    {
        //Fields
        private readonly ICustomerService customerService;
        private readonly IOutageService outageService;
        private readonly IGeoCoder geoCoder;
        private ObservableCollection<OutageMapEvent> outageMapEvents = new ObservableCollection<OutageMapEvent>();
        private OutageMapDownTime outageMapDownTime;
        private bool isSearchBarVisible = true;
        private string searchBarText;
        private Action<string> pinActionClicked;
        private bool isUserOutageDetailsVisible;
        /// <summary>
        /// Both detail objects are created up front so the bound panels never see null; later code
        /// copies values into these same instances instead of replacing them.
        /// </summary>
        private OutageMapEvent outagePinsDetail = new OutageMapEvent();
        private OutageMapEvent myOutagePinsDetail = new OutageMapEvent();
        private long totalCustomerAffected;
        private DateTimeOffset outagesListUpdateDateTime;
        private bool isSubscribeNotificationVisible;
        private bool isOutageDetailsVisible;
        private bool openMyOutageDetails;
        private bool canEnableSubmitButton;
        private bool isMyOutageVisible;
        /// <summary>
        /// Backing field for HasMultipleAccounts, which OnAppearingAsync sets when the picker holds
        /// more than one entry.
        /// </summary>
        private bool _hasHasMultipleAccounts;
        private bool noOutageForAddress;
        private bool isNotificationSubscriptionConfirmationVisible;
        /// <summary>
        /// The email and phone inputs get their validation rules in the constructor;
        /// ResetSubscribeToNotificationContent creates new objects and must add the rules again.
        /// </summary>
        private ValidatableObject<string> email = new ValidatableObject<string>();
        private ValidatableObject<string> phoneNumber = new ValidatableObject<string>();
        private OutageMapItem siteCoreOutageMapItem;
        private readonly IHelper helper;


        /// <summary>
        /// Account picker entries, one per account that has a matching outage event, each with an
        /// icon that reflects that event's status.
        /// </summary>
        private ObservableCollection<CustomImagePickerItem> pickerItems;
        public OutageMapItem SitecoreContent
        {
            get => siteCoreOutageMapItem;
            set => Set(ref siteCoreOutageMapItem, value);
        }

        public ObservableCollection<CustomImagePickerItem> PickerItems
        {
            get => pickerItems;
            set => Set(ref pickerItems, value);
        }

        public bool IsMyOutageVisible
        {
            get => isMyOutageVisible;
            set => Set(ref isMyOutageVisible, value);
        }

        public bool NoOutageForThisAddress
        {
            get => noOutageForAddress;
            set => Set(ref noOutageForAddress, value);
        }

        public bool HasMultipleAccounts
        {
            get => _hasHasMultipleAccounts;
            set => Set(ref _hasHasMultipleAccounts, value);
        }

        public bool CanEnableSubmitButton
        {
            get => canEnableSubmitButton;
            set => Set(ref canEnableSubmitButton, value);
        }

        public ValidatableObject<string> Email
        {
            get => email;
            set => Set(ref email, value);
        }

        public ValidatableObject<string> PhoneNumber
        {
            get => phoneNumber;
            set => Set(ref phoneNumber, value);
        }

        public CustomImagePickerItem SelectedAccount
        {
            get
            {
                return selectedAccount;
            }
            // Before storing the new account, looks up the session outage events whose Name equals
            // its account number and, if "my outage" is shown, copies the first match into
            // MyOutagePinsDetail. A non-empty status fills the panel and clears
            // NoOutageForThisAddress; an empty status sets that flag. With no match, or when
            // IsMyOutageVisible is false, the panel and flag keep their previous values.
            set
            {
                // A null selection compares the event names against null; a missing event list
                // becomes an empty list, so the count check below sees zero.
                var selectedMyOutageData = (AppSession.UserOutageMapEvents?.Where(o => o.Name == value?.AccountNumber)?.ToList() ?? new List<OutageMapEvent>());
                if (selectedMyOutageData.Count > 0)
                {
                    var firstMyOutageItem = selectedMyOutageData[0];
                    if (firstMyOutageItem != null && IsMyOutageVisible)
                    {
                        if (firstMyOutageItem.Status != string.Empty)
                        {
                            NoOutageForThisAddress = false;
                            // Fields are copied one by one into the existing MyOutagePinsDetail
                            // instance, so bindings that point at that object keep pointing at it.
                            MyOutagePinsDetail.Name = firstMyOutageItem.Name;
                            MyOutagePinsDetail.Status = firstMyOutageItem.Status;
                            MyOutagePinsDetail.EstimatedRestoreDateTime = firstMyOutageItem.EstimatedRestoreDateTime;
                            MyOutagePinsDetail.LastUpdated = firstMyOutageItem.LastUpdated;
                            MyOutagePinsDetail.StartDateTime = firstMyOutageItem.StartDateTime;
                            MyOutagePinsDetail.Cause = firstMyOutageItem.Cause;
                            MyOutagePinsDetail.CustomersAffected = firstMyOutageItem.CustomersAffected;
                            MyOutagePinsDetail.OutageEventId = firstMyOutageItem.OutageEventId;
                        }
                        else
                        {
                            NoOutageForThisAddress = true;
                        }
                    }
                }

                // Stored last, after the detail fields have already been copied.
                Set(ref selectedAccount, value);
            }
        }



        public bool IsSubscribeNotificationVisible
        {
            get => isSubscribeNotificationVisible;
            set => Set(ref isSubscribeNotificationVisible, value);
        }

        public bool IsOutageDetailsVisible
        {
            get => isOutageDetailsVisible;
            set => Set(ref isOutageDetailsVisible, value);
        }

        public bool OpenMyOutageDetails
        {
            get => openMyOutageDetails;
            set => Set(ref openMyOutageDetails, value);
        }

        public long TotalCustomerAffected
        {
            get => totalCustomerAffected;
            set => Set(ref totalCustomerAffected, value);
        }

        public DateTimeOffset OutagesListUpdateDateTime
        {
            // The stored offset is returned in local time, so bindings always show the device's
            // time zone.
            get => outagesListUpdateDateTime.ToLocalTime();
            set
            {
                Set(ref outagesListUpdateDateTime, value);
                // The string form is derived from the same field, so both properties are notified
                // whenever a new time is stored.
                RaisePropertyChanged(() => OutagesListUpdateDateTime);
                RaisePropertyChanged(() => OutagesListUpdateDateTimeString);
            }
        }

        public string OutagesListUpdateDateTimeString
        {
            // Local time in month/day, 12-hour format: an update at 16:05 local time on 7 March
            // reads "03/07 4:05 PM".
            get => outagesListUpdateDateTime.ToLocalTime().ToString("MM/dd h:mm tt");
        }



        /// <summary>
        /// The map control itself; PinClickedCallback recenters it and reads its visible radius, so
        /// it has to be assigned before any pin tap is handled.
        /// </summary>
        public CustomMap OutageMap { get; set; }


        public ObservableCollection<OutageMapEvent> OutageMapEvents
        {
            get => outageMapEvents;
            set => Set(ref outageMapEvents, value);
        }

        public OutageMapDownTime OutageMapDownTime
        {
            get => outageMapDownTime;
            set => Set(ref outageMapDownTime, value);
        }

        public bool IsSearchBarVisible
        {
            get => isSearchBarVisible;
            set => Set(ref isSearchBarVisible, value);
        }

        public string SearchBarText
        {
            get => searchBarText;
            set => Set(ref searchBarText, value);
        }

        /// <summary>
        /// Delegate that the constructor points at PinClickedCallback, passing a pin's outage event
        /// id back into this view model.
        /// </summary>
        public Action<string> PinActionClicked
        {
            get => pinActionClicked;
            set => Set(ref pinActionClicked, value);
        }

        public bool IsUserOutageDetailsVisible
        {
            get => isUserOutageDetailsVisible;
            set => Set(ref isUserOutageDetailsVisible, value);
        }

        public RelayCommand TwitterCommand { get; set; }
        #region Outage details fields

        public OutageMapEvent OutagePinsDetail
        {
            get => outagePinsDetail;
            set => Set(ref outagePinsDetail, value);
        }

        public OutageMapEvent MyOutagePinsDetail
        {
            get => myOutagePinsDetail;
            set => Set(ref myOutagePinsDetail, value);
        }

        public bool IsNotificationSubscriptionConfirmationVisible
        {
            get => isNotificationSubscriptionConfirmationVisible;
            set => Set(ref isNotificationSubscriptionConfirmationVisible, value);
        }
        #endregion

        #region Commands
        public ProfileInfo CurrentProfile { get; set; }
        public RelayCommand SearchCommand { get; set; }
        public RelayCommand ReportOutageCommand { get; set; }
        public RelayCommand RestorePowerLinkCommand { get; set; }
        public RelayCommand CloseOutageDetail { get; set; }
        public RelayCommand<string> NavigateToSubscribeNotification { get; set; }
        public RelayCommand BackButton { get; set; }
        public RelayCommand SubscribeToNotificationSubmitCommand { get; set; }
        public System.Windows.Input.ICommand ValidateEmailEditingCommand { get; set; }
        public System.Windows.Input.ICommand ValidatePhoneNumberCommand { get; set; }
        #endregion

        /// <summary>
        /// Sets the busy flag until OnAppearingAsync clears it, adds the input validation rules,
        /// and wires every command to its handler; PinActionClicked is bound here as well.
        /// </summary>
        public OutagesViewModel(IDalsalinNavigationService navigationService
            , IDialogService dialogService
            , IOutageService outageService
            , IGeoCoder geoCoder
            , ICustomerService customerService
            , IHelper helper) : base(navigationService, dialogService)
        {
            IsActivityInProgress = true;
            this.navigationService = navigationService;
            this.outageService = outageService;
            this.geoCoder = geoCoder;
            this.customerService = customerService;
            this.helper = helper;
            AddValidationRulesToEmail();
            AddValidationRulesToPhoneNumber();
            ReportOutageCommand = new RelayCommand(async () => await NaviagteToReportOutageAsync());
            RestorePowerLinkCommand = new RelayCommand(async () => await NavigateToRestorePowerLinkAsync());
            // Opens the configured Twitter URL in the same way that
            // NavigateToRestorePowerLinkAsync opens the restore-power page.
            TwitterCommand = new RelayCommand(async () => NavigateToTwitterLinkAsync());
            CloseOutageDetail = new RelayCommand(() => ExecuteCloseOutageDetail());
            NavigateToSubscribeNotification = new RelayCommand<string>(x => ExecuteNavigateToSubscribeNotification(x));
            BackButton = new RelayCommand(() => ExecuteBackButton());
            SubscribeToNotificationSubmitCommand = new RelayCommand(async () => await OnSubscribeToNotificationsSubmitAsync());
            PinActionClicked = PinClickedCallback;
            ValidateEmailEditingCommand = new Command(OnEmailEditing);
            ValidatePhoneNumberCommand = new Command(OnPhoneNumberEditing);
        }

        private async Task NavigateToTwitterLinkAsync()
        {
            // The configured URL is first passed through the helper's HTTPS formatter and then
            // opened.
            var webURL = helper.FormatURlWithHttps(GlobalSetting.Instance.TwitterUrl);
            await helper.OpenUrlAsync(webURL);
        }

        /// <summary>
        /// Builds one picker entry per session account that has at least one outage event named
        /// after its account number; accounts with no such event are left out. The first matching
        /// event's status chooses the icon, and any status not listed below gets the no-outage
        /// icon. With no accounts the empty collection is returned. The loop runs on a background
        /// thread through Task.Run.
        /// </summary>
        private async Task<ObservableCollection<CustomImagePickerItem>> GetAccountStatus()
        {
            ObservableCollection<CustomImagePickerItem> items = new ObservableCollection<CustomImagePickerItem>();
            if (AppSession.Accounts != null)
            {
                return await Task.Run(() =>
                {
                    foreach (var account in AppSession.Accounts)
                    {
                        var outageItems = (AppSession.UserOutageMapEvents?.Where(o => o.Name == account.AccountNumber)?.ToList() ?? new List<OutageMapEvent>());
                        if (outageItems.Count > 0)
                        {
                            // Each listed case adds its own entry and uses continue to skip the
                            // no-outage entry below; a status matching none of them falls through
                            // to it, e.g. an empty status gives "accountSelector_NoOutage.png".
                            switch (outageItems[0].Status)
                            {
                                case "Crew assigned":
                                    items.Add(new CustomImagePickerItem
                                    {
                                        Image = "accountSelector_crew.png",
                                        Text = account.ServiceAddress,
                                        AccountNumber = account.AccountNumber
                                    });
                                    continue;
                                case "Repair crew onsite":
                                    items.Add(new CustomImagePickerItem
                                    {
                                        Image = "accountSelector_repair.png",
                                        Text = account.ServiceAddress,
                                        AccountNumber = account.AccountNumber
                                    });
                                    continue;
                                case "Outage reported":
                                    items.Add(new CustomImagePickerItem
                                    {
                                        Image = "accountSelector_reported.png",
                                        Text = account.ServiceAddress,
                                        AccountNumber = account.AccountNumber
                                    });
                                    continue;
                                case "Waiting for repairs":
                                    items.Add(new CustomImagePickerItem
                                    {
                                        Image = "accountSelector_waiting.png",
                                        Text = account.ServiceAddress,
                                        AccountNumber = account.AccountNumber
                                    });
                                    continue;
                            }
                            items.Add(new CustomImagePickerItem
                            {
                                Image = "accountSelector_NoOutage.png",
                                Text = account.ServiceAddress,
                                AccountNumber = account.AccountNumber
                            });
                        }
                    }

                    return items;
                });
            }
            return items;
        }

        /// <summary>
        /// Backing field for SelectedAccount; its setter also fills MyOutagePinsDetail.
        /// </summary>
        CustomImagePickerItem selectedAccount;

        /// <summary>
        /// Returns three sample addresses with status icons, marks the picker as multi-account,
        /// selects the first entry and shows the "my outage" section. These entries have no account
        /// numbers, so the SelectedAccount setter finds no events for them.
        /// </summary>
        private ObservableCollection<CustomImagePickerItem> AddTestData()
        {
            ObservableCollection<CustomImagePickerItem> items = new ObservableCollection<CustomImagePickerItem>();
            items.Add(new CustomImagePickerItem
            {
                Image = "accountSelector_reported.png",
                Text = "101 Example Ave. Springfield 00001",
            });
            items.Add(new CustomImagePickerItem
            {
                Image = "accountSelector_crew.png",
                Text = "102 Example Ave. Springfield 00001",
            });
            items.Add(new CustomImagePickerItem
            {
                Image = "accountSelector_waiting.png",
                Text = "103 Example Ave. Springfield 00001",
            });
            HasMultipleAccounts = true;
            SelectedAccount = items.FirstOrDefault();

            IsMyOutageVisible = true;
            return items;
        }

        /// <summary>
        /// Leaves the subscription form or its confirmation and goes back to the outage details
        /// panel with the search bar hidden. Both inputs are cleared by setting their values, so
        /// their existing rules are kept.
        /// </summary>
        public void ExecuteBackButton()
        {
            try
            {
                IsNotificationSubscriptionConfirmationVisible = false;
                IsSubscribeNotificationVisible = false;
                IsSearchBarVisible = false;
                IsOutageDetailsVisible = true;
                Email.Value = string.Empty;
                PhoneNumber.Value = string.Empty;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(ExecuteBackButton)}");
            }
        }

        /// <summary>
        /// Shows the in-page subscription form for signed-out users and for the "OtherOutage"
        /// source; signed-in users coming from any other source are sent to the notifications page
        /// instead. For a signed-in user on the in-page form, the inputs are pre-filled from
        /// CurrentProfile with the email and the first phone number. On an error both form panels
        /// are hidden.
        /// </summary>
        public void ExecuteNavigateToSubscribeNotification(string outageSource)
        {
            try
            {
                if (!IsAuthenticated || string.Compare(outageSource, "OtherOutage") == 0)
                {
                    IsOutageDetailsVisible = false;
                    IsSearchBarVisible = false;
                    IsSubscribeNotificationVisible = true;
                    IsNotificationSubscriptionConfirmationVisible = false;

                    // This check matters only on the "OtherOutage" path, because signed-out users
                    // reach this block too and have no profile to pre-fill from.
                    if (IsAuthenticated)
                    {
                        Email.Value = CurrentProfile?.EmailAddress;
                        RaisePropertyChanged(() => Email);
                        PhoneNumber.Value = CurrentProfile?.PhoneNumbers?.FirstOrDefault()?.Number;
                        RaisePropertyChanged(() => PhoneNumber);

                    }
                }
                else
                {
                    navigationService.NavigateToAsync("NotificationsPage");
                }

            }
            catch (Exception ex)
            {
                IsSubscribeNotificationVisible = false;
                IsNotificationSubscriptionConfirmationVisible = false;
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(ExecuteNavigateToSubscribeNotification)}");
            }
        }

        public void AddValidationRulesToEmail()
        {
            AddRegexPatternMatchRule(email, Constants.SubscribeNotificationEmailErrorMsg, "^([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,5})$");
        }

        public void AddValidationRulesToPhoneNumber()
        {
            // Phone validation uses the length from Constants together with the form's error
            // message.
            phoneNumber.Validations.Add(new PhoneNumberValidatonRule<string> { PhoneNumberLength = Constants.PhoneNumberLength, ValidationMessage = Constants.SubscribeNotificationPhoneNumErrorMsg });
        }

        /// <summary>
        /// Adds a rule to the given field that checks its value against the pattern and reports
        /// validationMessage when it fails.
        /// </summary>
        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new NonEmptyRegexPatterMatchRule<string>
            {
                ValidationMessage = validationMessage,
                RegexPatternTobeMatched = regexPatternToBeMatched
            });
        }

        /// <summary>
        /// Runs while the email is edited: it trims spaces, validates again and recomputes whether
        /// Submit can be used. A null value returns early and leaves the button state as it was.
        /// </summary>
        public void OnEmailEditing()
        {
            if (Email.Value == null)
                return;
            Email.Value = Email.Value?.Trim();
            Email.Validate();
            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// Same as OnEmailEditing but without trimming, so spaces are left to the phone rule.
        /// </summary>
        public void OnPhoneNumberEditing()
        {
            if (PhoneNumber.Value == null)
                return;
            PhoneNumber.Validate();
            UpdateStatusOfSubmitButton();
        }

        /// <summary>
        /// Writes the property only when the computed validity differs from the current state, so a
        /// change notification is raised only on a real change.
        /// </summary>
        public void UpdateStatusOfSubmitButton()
        {
            if (canEnableSubmitButton != IsAllFieldsValid())
                CanEnableSubmitButton = !canEnableSubmitButton;
        }

        /// <summary>
        /// False when both inputs are empty. Otherwise both are validated and both must pass, so
        /// whether an empty input is accepted beside a filled one depends on its rule; for example,
        /// a valid email with an empty phone is enabled only if the phone rule accepts an empty
        /// value.
        /// </summary>
        public bool IsAllFieldsValid()
        {
            if (!string.IsNullOrEmpty(Email.Value) || !string.IsNullOrEmpty(PhoneNumber.Value))
            {
                Email.Validate();
                PhoneNumber.Validate();

                return (Email.IsValid == true && PhoneNumber.IsValid == true);
            }

            return false;
        }

        /// <summary>
        /// Toggles the search bar; showing it again clears any earlier search text.
        /// </summary>
        public void SearchInOutages()
        {
            try
            {
                if (IsSearchBarVisible)
                {
                    IsSearchBarVisible = false;
                }
                else
                {
                    IsSearchBarVisible = true;
                    SearchBarText = string.Empty;
                }

            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(SearchInOutages)}");
            }
        }

        #region Command handlers

        private async Task NavigateToRestorePowerLinkAsync()
        {
            var webURL = helper.FormatURlWithHttps(GlobalSetting.Instance.RestorePowerWebSiteUrl);
            await helper.OpenUrlAsync(webURL);
        }

        /// <summary>
        /// Navigate to Report Outage page 
        /// </summary>
        /// <returns>A Task which can be awaited</returns>
        public async Task NaviagteToReportOutageAsync()
        {
            // The busy flag is cleared in finally, so it is reset even if loading the content or
            // navigating throws.
            IsActivityInProgress = true;
            try
            {
                OmsOutagePageItem outageContent = await App.Locator.SitecoreContentService.LoadAndStoreOmsOutageContentAsync();

                // With no OMS outage content loaded, the report-outage page is used and its
                // selected address is reset first; otherwise the app goes to the OMS outage page.
                if (outageContent == null)
                {
                    //reset address before navigating
                    App.Locator.ReportOutageViewModel.ResetSelectedAddress();

                    await this.navigationService.NavigateToAsync("ReportOutagePage");
                }
                else
                {
                    await this.navigationService.NavigateToAsync("OmsOutage");
                }
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        #endregion

        #region Lifecycle Methods 

        /// <summary>
        /// Clears the busy flag, rebuilds the picker, and for a signed-in user works out whether
        /// the "my outage" section applies and loads the profile. It then selects the first picker
        /// entry. That order matters: the SelectedAccount setter fills MyOutagePinsDetail only when
        /// IsMyOutageVisible is already true.
        /// </summary>
        public async override Task OnAppearingAsync()
        {
            IsActivityInProgress = false;
            PickerItems = await GetAccountStatus();
            HasMultipleAccounts = PickerItems.Count > 1;
            // An empty auth token is treated as signed out, so the "my outage" section stays
            // hidden and no profile is loaded.
            if (String.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
            {
                IsMyOutageVisible = false;
            }
            else
            {
                if (AppSession.UserOutageMapEvents.Count > 0)
                {
                    // True when any account's first matching event has a non-empty status. For
                    // example, with two accounts whose first events have statuses "" and "Crew
                    // assigned", the result is true; accounts without events are skipped.
                    IsMyOutageVisible = AppSession.Accounts
                                   .Select(account => AppSession.UserOutageMapEvents.Where(o => o.Name == account.AccountNumber).ToList())
                                   .Where(myOutageData => myOutageData.Count > 0)
                                   .Aggregate(false, (current, myOutageData) => current || myOutageData[0].Status != "");
                }
                CurrentProfile = await customerService.GetProfileInfoAsync(App.Locator.CredentialsService.AuthToken, true);
            }
            // With an empty picker this selects null, and the setter then finds no events.
            SelectedAccount = PickerItems.FirstOrDefault();

            await base.OnAppearingAsync();
        }

        /// <summary>
        /// Hides the form and replaces both inputs with fresh validatable objects. Each assignment
        /// comes before its rule call, because the rule methods add to the backing fields that the
        /// assignment has just replaced.
        /// </summary>
        public void ResetSubscribeToNotificationContent()
        {
            try
            {
                IsSubscribeNotificationVisible = false;
                Email = new ValidatableObject<string>();
                AddValidationRulesToEmail();
                PhoneNumber = new ValidatableObject<string>();
                AddValidationRulesToPhoneNumber();
            }
            catch (Exception ex)
            {
                IsSubscribeNotificationVisible = false;
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(ResetSubscribeToNotificationContent)}");
            }
        }

        /// <summary>
        /// For the first entered address use geocoder to find out position
        /// </summary>
        /// <returns>Position representing searched address</returns>
        public async Task<Position> ExecuteSearchPressedAsync()
        {
            var searchResultPosition = new Position();
            try
            {
                // Text made only of spaces counts as empty, and a dialog asks the user to enter an
                // address.
                if (string.IsNullOrEmpty(SearchBarText?.Trim()))
                {
                    await dialogService.ShowError(Resx.AppResources.SearchBarPlaceHolder, Resx.AppResources.Error, Resx.AppResources.OKParameter, null);
                    return searchResultPosition;
                }

                // The trimmed text is sent to the geocoder; only its first result is used.
                var possiblePositionsList = await geoCoder.GetPositionForAddressAsync(searchBarText.Trim());

                int count = 0;
                if (possiblePositionsList != null)
                {
                    // The loop takes the first position and stops; count records whether there was
                    // any result at all.
                    foreach (var position in possiblePositionsList)
                    {
                        count++;
                        searchResultPosition = position;
                        break;
                    }
                }
                if (count == 0 || possiblePositionsList == null)
                {
                    await dialogService.ShowError(Resx.AppResources.SearchBarNoAddressFound, Resx.AppResources.Warning, Resx.AppResources.OKParameter, null);
                }

                return searchResultPosition;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(ExecuteSearchPressedAsync)}");
                return searchResultPosition;
            }
        }

        /// <summary>
        /// Handles a tapped pin by its trimmed outage event id; an empty id does nothing. The
        /// user's own session events are checked first: a match recenters the map at the current
        /// zoom radius, toggles the user outage panel when its status is non-empty and selects the
        /// matching picker account, then returns. Otherwise the id is looked up in OutageMapEvents
        /// and its values are copied into OutagePinsDetail, or an error dialog is shown.
        /// </summary>
        public void PinClickedCallback(String outageEventId)
        {
            try
            {
                if (!String.IsNullOrEmpty(outageEventId))
                {
                    OutageMapEvent outageMapEvent = null;
                    IsSearchBarVisible = false;

                    if (AppSession.UserOutageMapEvents?.Count > 0)
                    {
                        outageMapEvent = AppSession.UserOutageMapEvents?.FirstOrDefault(c => c.OutageEventId == outageEventId.Trim());

                        if (outageMapEvent != null)
                        {
                            // Keeping the map's current visible radius recenters the map without
                            // changing the zoom.
                            OutageMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                                new Position(outageMapEvent.Latitude,
                                outageMapEvent.Longitude),
                                OutageMap.VisibleRegion.Radius));
                            if ((outageMapEvent.Status != ""))
                            {
                                // Setting SelectedAccount also fills MyOutagePinsDetail through
                                // its setter when IsMyOutageVisible is true; if no picker entry
                                // matches, null is selected.
                                SelectedAccount = PickerItems
                                    .FirstOrDefault(x => x.AccountNumber == outageMapEvent.Name);
                                IsUserOutageDetailsVisible = !IsUserOutageDetailsVisible;
                            }
                            // Returns even when the status is empty, so a user's own pin is never
                            // looked up again among the public events.
                            return;
                        }
                    }

                    // Find Outage event using provided pin id
                    var eventList = OutageMapEvents.Where(c => c.OutageEventId == outageEventId.Trim()).ToList();

                    if (eventList.Count > 0)
                        outageMapEvent = eventList[0];

                    if (outageMapEvent != null)
                    {
                        OutageMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(outageMapEvent.Latitude, outageMapEvent.Longitude), OutageMap.VisibleRegion.Radius));
                        // Values are copied into the shared OutagePinsDetail instance; its
                        // OutageEventId is later used as the subscription target in
                        // OnSubscribeToNotificationsSubmitAsync.
                        OutagePinsDetail.Name = outageMapEvent.Name;
                        OutagePinsDetail.Status = outageMapEvent.Status;
                        OutagePinsDetail.EstimatedRestoreDateTime = outageMapEvent.EstimatedRestoreDateTime;
                        OutagePinsDetail.LastUpdated = outageMapEvent.LastUpdated;
                        OutagePinsDetail.StartDateTime = outageMapEvent.StartDateTime;
                        OutagePinsDetail.Cause = outageMapEvent.Cause;
                        OutagePinsDetail.CustomersAffected = outageMapEvent.CustomersAffected;
                        OutagePinsDetail.OutageEventId = outageMapEvent.OutageEventId;
                        IsOutageDetailsVisible = true;
                    }
                    else
                    {
                        dialogService.ShowError("Details not found", "Error", "Ok", null);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(PinClickedCallback)}");
            }
        }

        /// <summary>
        /// Hides the pin details and brings the search bar back.
        /// </summary>
        public void ExecuteCloseOutageDetail()
        {
            try
            {
                IsOutageDetailsVisible = false;
                IsSearchBarVisible = true;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(ExecuteCloseOutageDetail)}");
            }
        }

        /// <summary>
        /// Returns true when the back press was handled here, in priority order: the subscription
        /// form first, then either detail panel; false leaves the press to the caller.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (IsSubscribeNotificationVisible)
            {
                ExecuteBackButton();
                return true;
            }
            if (IsOutageDetailsVisible || IsUserOutageDetailsVisible)
            {
                // Both detail panels are closed together, whichever one was open.
                this.IsOutageDetailsVisible = IsUserOutageDetailsVisible = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Submits the subscription for the event now in OutagePinsDetail. Empty inputs are sent as
        /// null, and the phone is reduced to its digits. The reply is a list of per-target results:
        /// all succeeded shows the confirmation, all failed shows the general error, and a partial
        /// failure shows a message for the channel of the first failed target. An empty or missing
        /// reply, and any exception, also give the general error.
        /// </summary>
        public async Task OnSubscribeToNotificationsSubmitAsync()
        {
            try
            {
                string strEmail = string.IsNullOrEmpty(Email.Value) ? null : Email.Value;
                string strPhoneNumber = string.IsNullOrEmpty(PhoneNumber.Value) ? null : PhoneNumber.Value;
                strPhoneNumber = RegexPatternChecker.GetDigitsFromString(strPhoneNumber);

                var response = await this.outageService.SubscribeToNotificationsWithEventIdAsync(OutagePinsDetail?.OutageEventId, strEmail, strPhoneNumber);
                if (response != null && response.response.IsNotNullAndCountNotZero())
                {
                    // Evaluate if response has success items
                    var completeList = response.response;
                    // For example, a reply with a successful email item and a failed phone item
                    // gives one incomplete item out of two, which leads to the partial-failure
                    // branch below.
                    var incompleteList = completeList.FindAll(q => !q.success);
                    if (incompleteList.IsNullOrCountZero())
                    {
                        IsNotificationSubscriptionConfirmationVisible = true;
                        return;
                    }
                    else if (incompleteList.Count == completeList.Count)
                    {
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                        return;
                    }
                    else
                    {
                        // A failed item whose target equals the submitted email gets the email
                        // message; any other failed target is treated as the text channel.
                        if (incompleteList.FirstOrDefault().target == strEmail)
                        {
                            await ShowAlertDialog("Subscription for email updates failed. Please try again later.", "", "", null);
                            return;
                        }
                        await ShowAlertDialog("Subscription for text updates failed. Please try again later.", "", "", null);
                        return;
                    }
                }
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
            }
            catch (HttpRequestExceptionEx ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(OnSubscribeToNotificationsSubmitAsync)}");
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                App.Telemetry.Error(ex, this.GetType(), $"{nameof(OnSubscribeToNotificationsSubmitAsync)}");
            }
        }
        #endregion
    }
}
