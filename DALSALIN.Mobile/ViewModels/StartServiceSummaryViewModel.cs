/*
 * Turns the start-service or move-service application held in the shared StartServiceManager
 * singleton into a read-only summary screen, and submits that application. OnLoadInitialize reads
 * the singleton and formats the service address, installations, contact details, renewables,
 * mailing address, notification choices and paperless billing into bindable text properties. On
 * submit, OnDoneAsync sends a move-in request. When a contract account ID comes back, it runs six
 * follow-up updates at once, merges their failures into one message, deletes the saved draft and
 * opens a confirmation page. Edit taps either redirect through the draft handler, for a resumed
 * Start application, or trim the navigation stack back to the chosen step. ContactInformation and
 * RenewablesProgram are appended to, so ResetContent must clear them before a reload or their text
 * repeats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Models.UserPreference;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.UserPreference;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Validations.Helpers;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// View model behind the summary page. Every bound property below is written through Set, so
    /// the page refreshes only when a value actually changes.
    /// </summary>
    public class StartServiceSummaryViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Services handed in by the constructor. customerService is used for the move-in request,
        /// authorized contacts, phone, email and the draft handler. accountService is used for
        /// paperless billing and mailing addresses, and notificationService for preferences.
        /// credentialsService supplies only the BPID; auth tokens are read from
        /// App.Locator.CredentialsService instead.
        /// </summary>
        private ICustomerService customerService;
        private IAccountService accountService;
        private INotificationService notificationService;
        private ICredentialsService credentialsService;
        /// <summary>
        /// Backing fields for the display strings built in OnLoadInitialize and cleared in
        /// ResetContent.
        /// </summary>
        private string ebillEnrolledStatus;
        private string userID;
        private string password;
        private string renewablesProgram;
        private string outageEmailEnrolledStatus;
        private string outageSMSEnrolledStatus;
        private string outageCallEnrolledStatus;
        private string accServiceSMSEnrolledStatus;
        private string promotionEmailEnrolledStatus;
        private string serviceAddress;
        private string contactInformation;
        private string personalIdentifierValue;
        private string personalIdentifierKey;
        private string startServiceDate;
        private string startServiceDetails;
        private string mailingAddress;
        private string employment;
        private string servicesInstallationLineOne;
        private string servicesInstallationLineTwo;
        private string servicesInstallationLineThree;
        /// <summary>
        /// Visibility flags that the page binds to show or hide optional sections.
        /// </summary>
        private bool isRenewablesNotificationVisible;
        private bool isLeasedTypeAvailable;
        private bool canHideSectionDueToMoveFlow;
        private bool isListOfAccountsVisible;
        /// <summary>
        /// Comma-separated account numbers shown when one mailing address applies to every account
        /// in the session.
        /// </summary>
        private string listOfAccountsEffected;
        private bool isMeterAccessVisible;
        private string meterAccessText;
        /// <summary>
        /// Content item from the app-wide content; it is null when App.SitecoreContent is null.
        /// </summary>
        private PartialStartServiceApplicationItem sitecoreContent;
        /// <summary>
        /// Re-entry guard for submit. OnDoneAsync sets it before its first await and clears it in
        /// finally, so a double tap sends only one move-in request.
        /// </summary>
        bool IsExecuteOnTapSubmitProgress = false;
        /// <summary>
        /// Set by IsApplicationResumed at load time and read by HandleNavigationAsync to choose
        /// between draft redirection and stack trimming.
        /// </summary>
        private bool isApplicationResumed;

        /// <summary>
        /// Stores the services, picks up the page content and wires the three commands to their
        /// async handlers. Each lambda awaits its handler, so errors surface inside those handlers
        /// and their own try/catch blocks.
        /// </summary>
        public StartServiceSummaryViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, ICustomerService customerService, IAccountService accountService, INotificationService notificationService, ICredentialsService credentialsService) : base(navigationService, dialogService)
        {
            try
            {
                this.customerService = customerService;
                this.accountService = accountService;
                this.notificationService = notificationService;
                this.credentialsService = credentialsService;
                // The null-conditional leaves SitecoreContent null when no app content has been
                // loaded, instead of throwing.
                this.SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
                // The command parameter arrives as object; ExecuteOnTapEditAsync casts it to a
                // section key string from "1" to "7".
                OnTapEdit = new RelayCommand<object>(async (obj) => await ExecuteOnTapEditAsync(obj));
                OnTapSubmit = new RelayCommand(async () => await ExecuteOnTapSubmitAsync());
                SaveForLaterCommand = new RelayCommand(async () => await ExecuteSaveForLater());
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Formats a phone number for display through the app helper. If the helper throws, the
        /// error is logged and the raw input is returned, so the contact block still shows the
        /// number unformatted.
        /// </summary>
        public string formatPhoneNumber(string input)
        {
            try
            {
                return App.Locator.Helper.GetFormattedPhoneNumber(input);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "formatPhoneNumber");
                return input;
            }
        }

        /// <summary>
        /// Fills every summary property from StartServiceManager.Instance. The body contains no
        /// await, so it runs to the end synchronously on the caller's thread. Any exception skips
        /// the remaining sections, leaves the earlier ones filled and is logged.
        /// </summary>
        public async Task OnLoadInitialize()
        {
            try
            {
                // Must run before any edit tap, because HandleNavigationAsync decides its path
                // from the flag this sets.
                IsApplicationResumed();
                MoveFlowSetup();
                // Busy indicator for the page; the finally block always clears it, even after a
                // logged exception.
                IsActivityInProgress = true;

                // Builds "Address Address2,City PostalCode". With parts A, empty, C and P this
                // gives "A ,C P". After the split and trim further down it becomes "A," then a new
                // line, then "C P".
                var fullStartServiceAddress = StartServiceManager.Instance.ServiceAddress.Address + " " + StartServiceManager.Instance.ServiceAddress.Address2 + "," + StartServiceManager.Instance.ServiceAddress.City + " " + StartServiceManager.Instance.ServiceAddress.PostalCode;
                if (!string.IsNullOrEmpty(StartServiceManager.Instance.StartDate.ToString()))
                {
                    // Reconnection notice: resource text, then the one-line service address, then
                    // the start date as month/day/two-digit year without leading zeros, ending
                    // with a period.
                    StartServiceDate = AppResources.StartServiceRe_ConnectionNotificationMessage + GetFormattedServiceAddressForReConnectNotificationContent() + " on " + StartServiceManager.Instance.StartDate.ToString("M/d/yy")+".";
                }

                // Splitting on commas and re-joining puts the street on one line and city and
                // postal code on the next. If the street itself holds a comma, only the first two
                // pieces are joined.
                var fullStartServiceAddresses = fullStartServiceAddress.Split(',');
                if (fullStartServiceAddresses.Length > 1)
                    fullStartServiceAddress = fullStartServiceAddresses[0].Trim() + "," + Environment.NewLine + fullStartServiceAddresses[1].Trim();

                ServiceAddress = fullStartServiceAddress;

                // Keeps only the premise installations whose InstallationId appears in
                // ActiveInstallations. OnDoneAsync sends the same filter as the request's
                // installations, so the summary and the request list the same set.
                var installations = StartServiceManager.Instance.PremiseDetails.Installations.FindAll(q => StartServiceManager.Instance.ActiveInstallations.Any(p => p.InstallationId == q.InstallationId));
                var isGas = false;
                var isElectric = false;
                var leasedItemInfo = "";

                if (installations != null)
                {
                    foreach (var installation in installations)
                    {
                        // DivisionId "20" sets the gas flag and "10" the electric flag. Because of
                        // the else-if, one installation sets at most one flag, and other IDs set
                        // neither.
                        if (installation.DivisionId.Equals("20"))
                        {
                            isGas = true;
                        }

                        else if (installation.DivisionId.Equals("10"))
                        {
                            isElectric = true;
                        }
                        // Every installation with a non-empty Lease adds "#" plus its first meter
                        // number and ", ". If MeterNumbers is null or empty, a bare "#" is added.
                        if (!string.IsNullOrEmpty(installation.Lease))
                        {
                            leasedItemInfo = string.Format("{0}#{1}, ",leasedItemInfo, installation.MeterNumbers?.FirstOrDefault());
                        }
                    }

                    if (!string.IsNullOrEmpty(leasedItemInfo))
                    {
                        // Example: two leased meters M1 and M2 build "#M1, #M2, ". TrimEnd gives
                        // "#M1, #M2,", and removing the last character leaves "#M1, #M2".
                        leasedItemInfo = leasedItemInfo.TrimEnd();

                        if (leasedItemInfo.EndsWith(",") && leasedItemInfo.Length > 1)
                            leasedItemInfo = leasedItemInfo.Trim().Remove(leasedItemInfo.Length - 1, 1);

                        ServicesInstallationLineThree = "Leased Equipment ID " + leasedItemInfo;
                    }
                    else
                    {
                        ServicesInstallationLineThree = "";
                    }

                    // Both flags give two lines, "Gas" and "Electric". When neither flag is set,
                    // ServicesInstallationLineOne keeps whatever value it had before.
                    if (isGas && isElectric)
                    {
                        ServicesInstallationLineOne = "Gas" + Environment.NewLine + "Electric";
                    }
                    else if (isGas)
                    {
                        ServicesInstallationLineOne = "Gas";
                    }
                    else if (isElectric)
                    {
                        ServicesInstallationLineOne = "Electric";
                    }
                    // This flag comes from the InstallationType of the active installations, not
                    // from the Lease strings checked above, so the two can disagree.
                    IsLeasedTypeAvailable = StartServiceManager.Instance.ActiveInstallations.Any(q => q.InstallationType == InstallationType.LEASE);
                    var typeOfLeaseAndCharge = StartServiceManager.Instance.LeasedServicesScreenData;
                    // The lease type shown here comes from the data saved by the leased-services
                    // screen, not from the installations list.
                    ServicesInstallationLineTwo = typeOfLeaseAndCharge.TypeOfLease;
                }

                var name = string.Empty;

                // The middle name is inserted only when present, which avoids a double space
                // between first and last name.
                if (string.IsNullOrEmpty(StartServiceManager.Instance.ResidentialInformation.MiddleName))
                {
                    name = StartServiceManager.Instance.ResidentialInformation.FirstName + " " +
                           StartServiceManager.Instance.ResidentialInformation.LastName;
                }
                else
                {
                    name = StartServiceManager.Instance.ResidentialInformation.FirstName + " " +
                           StartServiceManager.Instance.ResidentialInformation.MiddleName + " " +
                           StartServiceManager.Instance.ResidentialInformation.LastName;
                }

                var email = StartServiceManager.Instance.ResidentialInformation.EmailAddress;

                var phone = string.Empty;

                if (!string.IsNullOrEmpty(name))
                {
                    // Appended rather than assigned, so the block starts from whatever
                    // ContactInformation already held. ResetContent empties it beforehand.
                    ContactInformation += name + Environment.NewLine;
                }

                if (StartServiceManager.Instance.ResidentialInformation.Phones!=null)
                {
                    // Each number has its own try/catch, so one bad entry is logged and the rest
                    // still appear. Types are compared with localized resource strings, and a type
                    // matching none of cell, home or work adds no line.
                    foreach (var number in StartServiceManager.Instance.ResidentialInformation.Phones)
                    {
                        try
                        {
                            phone = formatPhoneNumber(number.number);

                            if (number.type == AppResources.CellText)
                            {
                                ContactInformation +=
                                    AppResources.SummaryPageCellText + " " + phone + Environment.NewLine;
                            }
                            else if (number.type == AppResources.Home)
                            {
                                ContactInformation +=
                                    AppResources.SummaryPageHomeText + " " + phone + Environment.NewLine;
                            }
                            else if (number.type == AppResources.Work)
                            {
                                // Work numbers show " Ext: " and the extension only when an
                                // extension was entered.
                                if (string.IsNullOrEmpty(number.extension))
                                {
                                    ContactInformation +=
                                        AppResources.SummaryPageWorkText + " " + phone + Environment.NewLine;
                                }

                                else
                                {
                                    ContactInformation +=
                                        AppResources.SummaryPageWorkText + " " + phone + " Ext: " + number.extension +
                                        Environment.NewLine;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            App.Telemetry.Error(ex, GetType(), "OnLoadInitialize");
                        }
                    }
                }

                // The email goes last and gets no trailing new line, so the block does not end on
                // an empty line.
                if (!string.IsNullOrEmpty(email))
                {
                    ContactInformation += email;
                }

                // The identifier type and number are shown exactly as stored in the manager,
                // without formatting.
                PersonalIdentifierKey = StartServiceManager.Instance.PersonalIdentifierType;
                PersonalIdentifierValue = StartServiceManager.Instance.PersonalIdentifierNumber;
                // StartServiceDetails always begins with the heading and the date in
                // month/day/two-digit-year form. The renewables lines below are appended to it.
                var detailsService = "Start Service Date" + Environment.NewLine + StartServiceManager.Instance.StartDate.ToString("M/d/yy");
                StartServiceDetails = detailsService;
                  
                // If any of the three purchase amounts is set, a "Renewables" heading and one
                // block per chosen program follow, each separated by a blank line. Example: with
                // only Green Power "G" the text ends with "Renewables", a blank line, "Green
                // Power" and "G".
                if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                {
                    IsRenewablesNotificationVisible = true;
                    StartServiceDetails += Environment.NewLine + Environment.NewLine + "Renewables";
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance))
                    {
                        StartServiceDetails += Environment.NewLine + Environment.NewLine + "Carbon Balance" + Environment.NewLine + StartServiceManager.Instance.PurchaseAmountForCarbonBalance;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower))
                    {
                        StartServiceDetails += Environment.NewLine + Environment.NewLine + "Green Power" + Environment.NewLine + StartServiceManager.Instance.PurchaseAmountForGreenPower;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                    {
                        StartServiceDetails += Environment.NewLine + Environment.NewLine + "Solar Choice" + Environment.NewLine + StartServiceManager.Instance.PurchaseAmountForSolarChoice;
                    }
                    
                }
                else
                {
                    IsRenewablesNotificationVisible = false;
                }

                // Builds "line1 line2,city,state postal", which normally splits into exactly three
                // comma pieces.
                var fullmailingAddress = StartServiceManager.Instance.MailingAddress.line_1 + " " +
                                         StartServiceManager.Instance.MailingAddress.line_2 + "," +
                                         StartServiceManager.Instance.MailingAddress.city + "," +
                                         StartServiceManager.Instance.MailingAddress.state + " " +
                                         StartServiceManager.Instance.MailingAddress.postal_code;

                var fullmailingAddresses = fullmailingAddress.Split(',');
                // With three pieces the street goes on the first line and "city, state postal" on
                // the second. If any part holds its own comma, the count is not three and the
                // single-line form is kept.
                if (fullmailingAddresses.Length == 3)
                    fullmailingAddress = fullmailingAddresses[0].Trim() + "," + Environment.NewLine +
                                         fullmailingAddresses[1].Trim() + ", "
                                         + fullmailingAddresses[2].Trim();
                MailingAddress = fullmailingAddress;
                
                // Lists the affected accounts only when the mailing address applies to all
                // accounts and the session has at least one account. Otherwise the list is hidden
                // and emptied.
                if (StartServiceManager.Instance.MailingAddress.IsSameAddressForAllAccounts)
                {
                    if (AppSession.Accounts.Count > 0)
                    {
                        IsListOfAccountsVisible = true; 
                        ListOfAccountsEffected = string.Empty;
                        
                        foreach (var item in AppSession.Accounts)
                        {
                            ListOfAccountsEffected += "#" + item.AccountNumber + ", ";
                        }

                        // Example: accounts A1 and A2 build "#A1, #A2, ". The first Remove drops
                        // the trailing space and the second drops the comma, leaving "#A1, #A2".
                        if (ListOfAccountsEffected.Trim().EndsWith(",")) 
                        {
                            ListOfAccountsEffected = ListOfAccountsEffected.Remove(ListOfAccountsEffected.Length - 1, 1);

                            if (ListOfAccountsEffected.Trim().EndsWith(","))
                                ListOfAccountsEffected = ListOfAccountsEffected.Remove(ListOfAccountsEffected.Length - 1, 1);
                        }
                    }
                    else
                    {
                        IsListOfAccountsVisible = false;
                        ListOfAccountsEffected = string.Empty;
                    }
                }
                else
                {
                    IsListOfAccountsVisible = false;
                    ListOfAccountsEffected = string.Empty;
                }
                
                // The meter access section shows only when the manager flags an electric
                // reconnection with a fee. The text is the meter access note the user entered.
                IsMeterAccessVisible = StartServiceManager.Instance.IsElectricReconnectingWithFee;
                MeterAccessText = StartServiceManager.Instance.MeterAccess;

                // RenewablesProgram gets one "Name: amount" line per chosen program. Because it is
                // appended, it depends on ResetContent to start empty.
                if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                {
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance))
                    {
                        RenewablesProgram += "Carbon Balance: " + StartServiceManager.Instance.PurchaseAmountForCarbonBalance + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower))
                    {
                        RenewablesProgram += "Green Power: " + StartServiceManager.Instance.PurchaseAmountForGreenPower + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                    {
                        RenewablesProgram += "Solar Choice: " + StartServiceManager.Instance.PurchaseAmountForSolarChoice + Environment.NewLine;
                    }

                }

                // When preference groups exist, all five statuses start as "Not Enrolled" and move
                // to "Enrolled" only for a subscribed channel. When the list is empty, the
                // statuses keep their previous values.
                if (StartServiceManager.Instance.NotificationPreference.Count > 0)
                {
                    OutageCallEnrolledStatus = "Call Not Enrolled";
                    OutageEmailEnrolledStatus = "Email Not Enrolled";
                    OutageSMSEnrolledStatus = "Text(SMS) Not Enrolled";
                    AccServiceSMSEnrolledStatus = "Text(SMS) Not Enrolled";
                    PromotionEmailEnrolledStatus = "Email Not Enrolled";

                    foreach (var notification in StartServiceManager.Instance.NotificationPreference)
                    {
                        // Group types UOUTAGE, ACCTSERV and PROMO pick which statuses a group can
                        // affect. An unsubscribed entry never resets a status that an earlier
                        // entry already set to enrolled.
                        if (notification.preferenceType.Equals("UOUTAGE"))
                        {
                            foreach (var pref in notification.preferences)
                            {
                                if (pref.channel.Equals("CALLME"))
                                {
                                    if (pref.isSubscribed)
                                    {
                                        OutageCallEnrolledStatus = "Call Enrolled";
                                    }
                                   
                                }
                                else if (pref.channel.Equals("EMAIL"))
                                {
                                    if (pref.isSubscribed)
                                    {
                                        OutageEmailEnrolledStatus = "Email Enrolled";
                                    }
                                }
                                else if (pref.channel.Equals("SMS"))
                                {
                                    if (pref.isSubscribed)
                                    {
                                        OutageSMSEnrolledStatus = "Text(SMS) Enrolled";
                                    }
                                    
                                }
                            }
                        }
                        else if (notification.preferenceType.Equals("ACCTSERV"))
                        {
                            foreach (var pref in notification.preferences)
                            {
                                if (pref.channel.Equals("SMS"))
                                {
                                    if (pref.isSubscribed)
                                    {
                                        AccServiceSMSEnrolledStatus = "Text(SMS) Enrolled";
                                    }
                                }
                            }
                        }
                        else if (notification.preferenceType.Equals("PROMO"))
                        {
                            foreach (var pref in notification.preferences)
                            {
                                if (pref.channel.Equals("EMAIL"))
                                {
                                    if (pref.isSubscribed)
                                    {
                                        PromotionEmailEnrolledStatus = "Email Enrolled";
                                    }
                                }
                            }
                        }
                    }
                }

                // Mirrors the paperless billing choice that EnrollEBillAsync acts on after submit.
                if (StartServiceManager.Instance.IsEbillingSelected)
                {
                    EbillEnrolledStatus = "Enrolled in Paperless Billing";
                }
                else
                {
                    EbillEnrolledStatus = "Not Enrolled in Paperless Billing";
                }

            }
            catch (Exception ex)
            {
                // Logs the failure. The finally block clears the busy flag again either way.
                App.Telemetry.Error(ex, GetType(), "OnLoadInitialize");
                IsActivityInProgress = false;
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Thin wrapper for the submit command; the double-tap guard lives in OnDoneAsync.
        /// </summary>
        public async Task ExecuteOnTapSubmitAsync()
        {
            await OnDoneAsync();
        }

        /// <summary>
        /// Thin wrapper for the save-for-later command.
        /// </summary>
        public async Task ExecuteSaveForLater()
        {
            await SaveForLaterAsync();
        }

        /// <summary>
        /// Submits the application. It builds the move-in request, sends it, runs the follow-up
        /// updates against the returned contract account, reports partial failures, removes the
        /// draft and navigates to the confirmation page for the workflow.
        /// </summary>
        public async Task OnDoneAsync()
        {
            // A submit already in progress makes further taps return at once. The flag is set
            // before the first await, so the check and the set cannot interleave on the UI thread.
            if (IsExecuteOnTapSubmitProgress) return;
            try
            {
                IsActivityInProgress = true;
                IsExecuteOnTapSubmitProgress = true;
                // Comparing the two resource strings reduces to a plain IsConnected check. When
                // offline the user gets a connectivity alert and nothing is sent.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null);
                }
                else
                {
                    var cleanMoveInRequest = new CleanMoveInRequest();
                    cleanMoveInRequest.installations = StartServiceManager.Instance.PremiseDetails.Installations.FindAll(q => StartServiceManager.Instance.ActiveInstallations.Any(p => p.InstallationId == q.InstallationId));
                    // A fixed en-US culture with "M/dd/yyyy" gives month without leading zero,
                    // two-digit day and four-digit year, whatever the device locale.
                    cleanMoveInRequest.moveInDate = StartServiceManager.Instance.StartDate.ToString("M/dd/yyyy", new CultureInfo("en-US"));
                    cleanMoveInRequest.securityReasons = CustomerSecurityReason.None;
                    // The customer role sent is "Owner" or "Tenant", depending only on the IsOwner
                    // flag.
                    if (StartServiceManager.Instance.IsOwner)
                    {
                        cleanMoveInRequest.customerRole = "Owner";
                    }
                    else
                    {
                        cleanMoveInRequest.customerRole = "Tenant";
                    }
                    // The free-text meter access note goes to the request as entered.
                    cleanMoveInRequest.meterAccessNotes = StartServiceManager.Instance.MeterAccess;

                    // One enrollment is added per renewable program with a non-empty amount.
                    // Carbon Balance and Green Power map the chosen amount to a block code through
                    // their mappers. Solar Choice sends PurchaseBlocksForSolarChoice directly.
                    List<ProductEnrollment> productEnrollments = new List<ProductEnrollment>();
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance))
                    {
                        productEnrollments.Add(new ProductEnrollment { productType = ProductType.Carbon.ToString(), enrollmentBlocks = MapCarbonBalanceEnrollmentBlock(StartServiceManager.Instance.PurchaseAmountForCarbonBalance) });
                    }

                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower))
                    {
                        productEnrollments.Add(new ProductEnrollment { productType = ProductType.Greenpower.ToString(), enrollmentBlocks = MapGreenPowerEnrollmentBlock(StartServiceManager.Instance.PurchaseAmountForGreenPower) });
                    }

                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                    {
                        productEnrollments.Add(new ProductEnrollment { productType = ProductType.Solar.ToString(), enrollmentBlocks = StartServiceManager.Instance.PurchaseBlocksForSolarChoice.ToString() });
                    }

                    cleanMoveInRequest.productEnrollments = productEnrollments;

                    // Success is judged only by a non-empty contractAccountId. A null response or
                    // a missing ID falls through to the generic system-issues alert.
                    var startServiceResponse = await customerService.CleanMoveInAsync(cleanMoveInRequest);
                    if (!string.IsNullOrEmpty(startServiceResponse?.contractAccountId))
                    {
                        // All six tasks start before any is awaited, so the updates run
                        // concurrently. Each catches its own exceptions and returns false on
                        // failure, which lets WhenAll complete. After it, reading Result does not
                        // block.
                        var contactCustomersUpdatingTask =
                            UpdateContactCustomersToNewServiceAsync(startServiceResponse.contractAccountId);
                        var notificationPreferencesUpdatingTask =
                            UpdateNotificationPreferenceToNewServiceAsync(startServiceResponse.contractAccountId);
                        var enrollEBillUpdatingTask = EnrollEBillAsync(startServiceResponse.contractAccountId);
                        var mailingAddressUpdatingTask =
                            UpdateMailingAddressForNewServiceAsync(startServiceResponse.contractAccountId);
                        var updateEmailAddressTask = UpdateEmailAddressAsync();
                        var updatePhoneNumbersTask = UpdatePhoneNumbersAsync();

                        await Task.WhenAll(contactCustomersUpdatingTask,
                            notificationPreferencesUpdatingTask,
                            enrollEBillUpdatingTask,
                            mailingAddressUpdatingTask,
                            updateEmailAddressTask,
                            updatePhoneNumbersTask);

                        // Each failed update appends its sentence after a blank line. Example: if
                        // contacts and paperless billing fail, msg holds those two sentences, each
                        // starting on a new line. The header and the default-settings footer are
                        // then wrapped around them.
                        var msg = string.Empty;
                        if (contactCustomersUpdatingTask.Result == false)
                        {
                            msg = $@"
 Adding your authorized contact. Please contact Customer Service for assistance.";
                        }

                        if (notificationPreferencesUpdatingTask.Result == false)
                        {
                            msg =
                                $@"{(string.IsNullOrEmpty(msg) ? string.Empty : msg)}

 {$"Updating your notifications preferences. You can update these later through your account settings."}";
                        }

                        if (enrollEBillUpdatingTask.Result == false)
                        {
                            msg =
                                $@"{(string.IsNullOrEmpty(msg) ? string.Empty : msg)}

 {$"Enrolling you in Paperless Billing. You can try enrolling again through your account settings."}";
                        }

                        if (mailingAddressUpdatingTask.Result == false)
                        {
                            msg =
                                $@"{(string.IsNullOrEmpty(msg) ? string.Empty : msg)}

 {$"Updating your mailing address. You can update your mailing address later through your account settings."}";
                        }

                        if (updateEmailAddressTask.Result == false)
                        {
                            msg =
                                $@"{(string.IsNullOrEmpty(msg) ? string.Empty : msg)}

 {$"Updating your email address. You can update your email address later through your account settings."}";
                        }

                        if (updatePhoneNumbersTask.Result == false)
                        {
                            msg =
                                $@"{(string.IsNullOrEmpty(msg) ? string.Empty : msg)}

 {$"Updating your phone number. You can update your phone number later through your account settings."}";
                        }

                        if (!string.IsNullOrEmpty(msg))
                        {
                            msg =
                                $@"{"We had trouble making the following changes to your new service: "}{msg}

 {$"Default settings for these items will be used for now."}";

                            // formattedMsg is set only when something failed. The response object
                            // carries it to the confirmation page as the navigation parameter.
                            startServiceResponse.formattedMsg = msg;
                        }

                        // Start and Move open different confirmation pages. DeleteDraftApplication
                        // returns void and is not awaited, so navigation goes ahead while the
                        // deletion runs. Any other workflow value leaves the user on this page.
                        if (StartServiceManager.Instance.Workflow == WorkflowType.Start)
                        {
                            DeleteDraftApplication();
                            await navigationService.NavigateToAsync("StartServiceConfirmationPage", startServiceResponse);
                        }
                        else if (StartServiceManager.Instance.Workflow == WorkflowType.Move)
                        {
                            DeleteDraftApplication();
                            await navigationService.NavigateToAsync("TransferServiceConfirmationPage", startServiceResponse);
                        }
                    }
                    else
                    {
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
                    }
                }
            }
            catch (HttpRequestExceptionEx httpRequestException)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(httpRequestException?.ErrorDetails?.Message??"We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
            }
            catch (Exception error)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
                App.Telemetry.Error(error, GetType(), "OnDoneAsync");
            }
            finally
            {
                // Clearing both flags here lets the user retry after any failure.
                IsActivityInProgress = false;
                IsExecuteOnTapSubmitProgress = false;
            }
        }

        /// <summary>
        /// Removes the saved draft whose PremiseId matches the current premise. Nothing happens
        /// when there are no drafts or none matches. Deletion errors are shown as an alert and
        /// logged here, because this method returns void and callers cannot observe them.
        /// </summary>
        public async void DeleteDraftApplication()
        {
             ApplicationDraftsHandler applicationDraftsHandler =
                    ApplicationDraftsHandler.Instance(customerService);
            var draftList = applicationDraftsHandler.Applications;

            if (draftList != null && draftList.Count > 0)
            {
                // Only the first draft for the premise is deleted.
                var currentApplicationDraft = draftList.Where(x => x.PremiseId.Equals(StartServiceManager.Instance.PremiseDetails.PremiseId)).FirstOrDefault();
                if (currentApplicationDraft != null)
                {
                    try
                    {
                        await applicationDraftsHandler.DeleteApplicationAsync(currentApplicationDraft.PremiseId);

                    }
                    catch (Exception error)
                    {
                        await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
                        App.Telemetry.Error(error, GetType(), "DeleteDraftApplication");
                    }
                }
            }
        }

        /// <summary>
        /// Saves the application as a draft under this page's key and, on success, opens the
        /// applications list. Offline, it clears the busy flag and shows the connectivity alert
        /// instead.
        /// </summary>
        public async Task SaveForLaterAsync()
        {
            IsActivityInProgress = true;
            if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter, null);
            }
            else
            {
                var isApplicationSaved =
                    await ApplicationDraftsHandler.Instance(customerService).SaveForLaterAsync("StartServiceSummaryPage");
                // The busy flag is cleared before navigating or alerting, so the spinner does not
                // stay over the next page or the dialog.
                IsActivityInProgress = false;

                if (isApplicationSaved)
                {
                    await navigationService.NavigateToAsync("ManageApplicationsPage", true);
                }
                else
                {
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
                }
            }
        }

        /// <summary>
        /// Sends every entered phone number as modified, stripped to digits by
        /// RegexPatternChecker.GetDigitsFromString, with the phone type as location code. No phones
        /// counts as success. Any exception is logged and returns false.
        /// </summary>
        public async Task<bool> UpdatePhoneNumbersAsync()
        {
            try
            {
                if (StartServiceManager.Instance.ResidentialInformation.Phones == null ||
                    StartServiceManager.Instance.ResidentialInformation.Phones.Count == 0)
                {
                    return true;
                }
                else
                {
                    List<LegacyPhoneNumberInfo> legacyPhoneNumberList = new List<LegacyPhoneNumberInfo>();
                    foreach (var number in StartServiceManager.Instance.ResidentialInformation.Phones)
                    {
                        legacyPhoneNumberList.Add(new LegacyPhoneNumberInfo
                        {
                            Extension = number.extension,
                            IsModified = true,
                            Number = RegexPatternChecker.GetDigitsFromString(number.number),
                            LocationCode = number.type
                        });
                    }
                    var result = await customerService.UpdatePhoneNumbersAsync(legacyPhoneNumberList, App.Locator.CredentialsService.AuthToken);
                    if (result)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UpdatePhoneNumbersAsync");
                return false;
            }
        }

        /// <summary>
        /// Sends the trimmed email under the current auth token. An empty email means nothing to
        /// update and returns true.
        /// </summary>
        public async Task<bool> UpdateEmailAddressAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(StartServiceManager.Instance.ResidentialInformation.EmailAddress))
                {
                    return true;
                }
                else
                {
                    var result = await customerService.UpdateEmailAsync(StartServiceManager.Instance.ResidentialInformation.EmailAddress.Trim(), App.Locator.CredentialsService.AuthToken);
                    if (result)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UpdateEmailAddressAsync");
                return false;
            }
        }

        /// <summary>
        /// Attaches every added authorized contact to the new contract account and sends them one
        /// at a time. The first response with an errorMessage returns false, and contacts already
        /// sent stay added. A null or empty list returns true.
        /// </summary>
        public async Task<bool> UpdateContactCustomersToNewServiceAsync(string contractId)
        {
            try
            {
               
                    if (StartServiceManager.Instance.AddedContactCustomerList?.Count > 0)
                    {
                    foreach (var contact in StartServiceManager.Instance.AddedContactCustomerList)
                    {
                        // This writes the new contract ID into the contact objects held in the
                        // shared manager list, not into copies.
                        contact.contractAccountId = contractId;
                        var response = await customerService.AddAuthorizedContactAsync(contact);
                        if (!string.IsNullOrEmpty(response.errorMessage))
                            return false;
                    }
                        return true;
                    }
                    else
                    {
                        return true;
                    }
            }
            catch (HttpRequestExceptionEx httpReqeustException)
            {
                App.Telemetry.Error(httpReqeustException, GetType(), "UpdateContactCustomersToNewServiceAsync");
                return false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UpdateContactCustomersToNewServiceAsync");
                return false;
            }
        }

        /// <summary>
        /// Copies the user's notification choices onto the new contract account. Without a BPID it
        /// returns false. For each group type only the last matching group is kept, because each
        /// match replaces the list.
        /// </summary>
        public async Task<bool> UpdateNotificationPreferenceToNewServiceAsync(string contractAccountId)
        {
            var isNotificationUpdateFailed = false;

            try
            {
                var BPId = credentialsService.BPID;
                var outagePreferences = new List<NotificationPreference>();
                var accountServicePreference = new List<NotificationPreference>();
                var promotionPreference = new List<NotificationPreference>();

                if (!string.IsNullOrEmpty(BPId))
                {
                    if (StartServiceManager.Instance.NotificationPreference?.Count > 0)
                    {
                        foreach (var preference in StartServiceManager.Instance.NotificationPreference)
                        {
                            if (preference.preferenceType == "UOUTAGE")
                            {
                                outagePreferences = preference.preferences;
                            }
                            else if (preference.preferenceType == "ACCTSERV")
                            {
                                accountServicePreference = preference.preferences;
                            }

                            else if (preference.preferenceType == "PROMO")
                            {
                                promotionPreference = preference.preferences;
                            }
                        }
                    }

                    //Update Notification preferences

                    foreach (var outagePreference in outagePreferences)
                    {
                        // The account ID and BPID are stamped on every preference, but only
                        // preferences with a contact value are sent. A BPID that is not numeric,
                        // or exceeds the Int32 range, makes Convert throw, and the outer catch
                        // returns false.
                        outagePreference.contractAccountId = Convert.ToInt64(contractAccountId);
                        outagePreference.bpId = Convert.ToInt32(BPId);

                        if (!string.IsNullOrEmpty(outagePreference.contactValue))
                        {
                            // A failed outage update stops the outage loop. The account-service
                            // and promotion groups are still attempted, and the flag makes the
                            // final result false.
                            if (!await notificationService.UpdatePreferenceAsync(outagePreference,
                                Convert.ToInt64(contractAccountId), App.Locator.CredentialsService.AuthToken, false))
                            {
                                isNotificationUpdateFailed = true;
                                break;
                            }
                        }
                    }

                    foreach (var accountServicePref in accountServicePreference)
                    {
                        accountServicePref.contractAccountId = Convert.ToInt64(contractAccountId);
                        accountServicePref.bpId = Convert.ToInt32(BPId);

                        if (!string.IsNullOrEmpty(accountServicePref.contactValue))
                        {
                            if (!await notificationService.UpdatePreferenceAsync(accountServicePref,
                                Convert.ToInt64(contractAccountId), App.Locator.CredentialsService.AuthToken, false))
                            {
                                isNotificationUpdateFailed = true;
                                break;
                            }
                        }
                    }

                    foreach (var promoPreference in promotionPreference)
                    {
                        promoPreference.contractAccountId = Convert.ToInt64(contractAccountId);
                        promoPreference.bpId = Convert.ToInt32(BPId);

                        if (!string.IsNullOrEmpty(promoPreference.contactValue))
                        {
                            // A failed promotion update returns false immediately; no later group
                            // exists to try.
                            if (!await notificationService.UpdatePreferenceAsync(promoPreference,
                                Convert.ToInt64(contractAccountId), App.Locator.CredentialsService.AuthToken, false))
                            {
                                isNotificationUpdateFailed = true;
                                return false;
                            }
                        }
                    }

                    return !isNotificationUpdateFailed; 
                    
                }
                else
                {
                    return false;
                }
            }
            catch (HttpRequestExceptionEx httpRequestException)
            {
                App.Telemetry.Error(httpRequestException, GetType(), "UpdateNotificationPreferenceToNewServiceAsync");
                return false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UpdateNotificationPreferenceToNewServiceAsync");
                return false;
            }
        }

        /// <summary>
        /// Enrolls the new contract account in paperless billing only when the user chose it;
        /// otherwise it returns true. A null enrollment response counts as failure.
        /// </summary>
        public async Task<bool> EnrollEBillAsync(string contractAccountId)
        {
            try
            {
                if (StartServiceManager.Instance.IsEbillingSelected)
                {
                    var ebillEnrollmentResponse = await accountService.EnrollEBill(contractAccountId);
                    return ebillEnrollmentResponse != null ? ebillEnrollmentResponse.successful : false;
                }
                else
                {
                    return true;
                }
            }
            catch(HttpRequestExceptionEx httpRequestException)
            {
                App.Telemetry.Error(httpRequestException, GetType(), "EnrollEBillAsync");
                return false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "EnrollEBillAsync");
                return false;
            }
        }

        /// <summary>
        /// When the address applies to all accounts, every existing session account is updated
        /// first, stopping at the first failure. The new contract account is updated last. Example:
        /// two session accounts mean three update calls.
        /// </summary>
        public async Task<bool> UpdateMailingAddressForNewServiceAsync(string contractAccountId)
        {
            try
            {
                var updateMailingAddressInfo = StartServiceManager.Instance.MailingAddress;
                if (updateMailingAddressInfo.IsSameAddressForAllAccounts)
                {
                    foreach (var account in AppSession.Accounts)
                    {
                        var isMailingAddressUpdatedForContractAccount = await accountService.UpdateMailingAddressForContractAccount(account.AccountNumber, updateMailingAddressInfo);
                        if (!isMailingAddressUpdatedForContractAccount)
                        {
                            return false;
                        }
                    }
                }

                return await accountService.UpdateMailingAddressForContractAccount(contractAccountId, updateMailingAddressInfo);
            }
            catch (HttpRequestExceptionEx httpRequestException)
            {
                App.Telemetry.Error(httpRequestException, GetType(), "UpdateMailingAddressForNewServiceAsync");
                return false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UpdateMailingAddressForNewServiceAsync");
                return false;
            }
        }

        /// <summary>
        /// Empties every display string and hides the optional sections. It must run before
        /// OnLoadInitialize is repeated, because the contact and renewables text is built by
        /// appending.
        /// </summary>
        public void ResetContent()
        {
            StartServiceDate = string.Empty;
            ServiceAddress = string.Empty;
            ServicesInstallationLineOne = string.Empty;
            ServicesInstallationLineTwo = string.Empty;
            ServicesInstallationLineThree = string.Empty;
            IsLeasedTypeAvailable = false;
            ContactInformation = string.Empty;
            PersonalIdentifierKey = string.Empty;
            PersonalIdentifierValue = string.Empty;
            StartServiceDetails = string.Empty;
            IsRenewablesNotificationVisible = false;
            MailingAddress = string.Empty;
            IsListOfAccountsVisible = false;
            ListOfAccountsEffected = string.Empty;
            RenewablesProgram = string.Empty;
            EbillEnrolledStatus = string.Empty;
            OutageCallEnrolledStatus = string.Empty;
            OutageEmailEnrolledStatus = string.Empty;
            OutageSMSEnrolledStatus = string.Empty;
            AccServiceSMSEnrolledStatus = string.Empty;
            PromotionEmailEnrolledStatus = string.Empty;
            IsMeterAccessVisible = false;
            MeterAccessText = string.Empty;
        }

        /// <summary>
        /// Maps the tapped section key to the page for that step and navigates there. The cast
        /// throws for a non-string parameter, which produces the system-issues alert. An unknown
        /// key navigates nowhere but still sets edit mode.
        /// </summary>
        public async Task ExecuteOnTapEditAsync(object obj)
        {
            try
            {
                switch ((string) obj)
                {
                    // Start service address
                    case "1":
                        await HandleNavigationAsync("StartServiceServiceAddressPage");
                        break;

                    // Services installed
                    case "2":
                        await HandleNavigationAsync("LeasedServicesInstallationPage");
                        break;

                    // Your Information
                    case "3":
                        await HandleNavigationAsync("StartServiceLeasedServicesCustomerInformationPage");
                        break;

                    // Your identity
                    case "4":
                        await HandleNavigationAsync("StartServiceCreatePersonalIdentifierPage");
                        break;

                    // Start service date and renewable energy
                    case "5":
                        await HandleNavigationAsync("StartServiceStartDateRenewablePage");
                        break;

                    // Service mailing address
                    case "6":
                        await HandleNavigationAsync("StartServiceMailingServiceNavigationPage");
                        break;

                    // Account changes
                    case "7":
                        await HandleNavigationAsync("StartServiceAccountAdditionsPage");
                        break;
                }

                // Edit mode is set after navigation returns. Any key other than a non-string
                // parameter reaches here, including ones that matched no case.
                StartServiceManager.Instance.IsInEditMode = true;
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", string.Empty, string.Empty, null);
                App.Telemetry.Error(ex, GetType(), "ExecuteOnTapEditAsync");
            }
        }

        /// <summary>
        /// Marks the application as resumed only in the Start workflow when the premise
        /// installations list is present. The Move workflow is never treated as resumed.
        /// </summary>
        public void IsApplicationResumed()
        {
            if (StartServiceManager.Instance == null)
            {
                isApplicationResumed = false;
                return;
            }

            if (StartServiceManager.Instance.PremiseDetails.Installations != null && StartServiceManager.Instance.Workflow == WorkflowType.Start)
            {
                isApplicationResumed = true;
            }
            else
            {
                isApplicationResumed = false;
            }
        }

        /// <summary>
        /// Converts the page key to a screen number, stores it as the current screen and lets the
        /// draft handler redirect there. It returns void and awaits nothing.
        /// </summary>
        public void HandleResumedApplicationNavigationAsync(string pageKey)
        {
            StartServiceManager.Instance.CurrentScreen = App.Locator.Navigation.GetPageNumberForKey(pageKey);
            ApplicationDraftsHandler.Instance(customerService).RedirectApplication(StartServiceManager.Instance.CurrentScreen);
        }

        /// <summary>
        /// Resumed applications go through the draft handler. Otherwise it walks the navigation
        /// stack from the top, collecting every page except the summary page until it meets the
        /// target page type. It removes those pages and goes back once. If the target is not on the
        /// stack, nothing changes.
        /// </summary>
        public async Task HandleNavigationAsync(string pageKey)
        {
           if(isApplicationResumed)
           {
               HandleResumedApplicationNavigationAsync(pageKey);
           }
            else {
                try
                {
                    var removablePages = new List<Page>();
                    
                    NavigationService navigationStackService = (NavigationService) navigationService;

                    // Example: stack Home, Address, Installation, Info, Summary with key "2".
                    // Reversed, Summary is skipped, Info is collected and Installation matches.
                    // Removing Info and going back pops Summary and lands on Installation.
                    var reversedList = navigationStackService.NavigationPage.Navigation.NavigationStack.ToList();
                    reversedList.Reverse();

                    var keyExists = false;
                    foreach (Page p in reversedList)
                    {
                        if (p.GetType() == navigationStackService.GetTypeFromKey(pageKey))
                        {
                            keyExists = true;
                            break;
                        }

                        if (p.GetType() != navigationStackService.GetTypeFromKey("StartServiceSummaryPage"))
                        {
                            removablePages.Add(p);
                        }
                    }

                    if (keyExists)
                    {
                        foreach (Page p in removablePages)
                        {
                            navigationStackService.NavigationPage.Navigation.RemovePage(p);
                        }

                        await navigationService.GoBackAsync();
                    }
                    
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, GetType(), "HandleNavigationAsync");
                }
            }
        }

        /// <summary>
        /// Sets the flag that hides sections not used in the Move workflow, and clears it for any
        /// other workflow.
        /// </summary>
        public void MoveFlowSetup()
        {
            if (StartServiceManager.Instance.Workflow == WorkflowType.Move)
            {
                CanHideSectionDueToMoveFlow = true;
            }
            else
            {
                CanHideSectionDueToMoveFlow = false;
            }
        }

        /// <summary>
        /// Finds the chosen amount's position in the Green Power list. The first entry maps to "X",
        /// and entry n maps to n+1, so the third entry (index 2) gives "3". An amount not in the
        /// list (index -1) is returned unchanged.
        /// </summary>
        private string MapGreenPowerEnrollmentBlock(string selectedItem)
        {
            try
            {
                int index = Constants.PurchaseAmountGreenPower.IndexOf(selectedItem);
                if (index >= 0 && index < Constants.PurchaseAmountGreenPower.Count)
                {
                    if(index == 0)
                    {
                        return "X";
                    }
                    return (index + 1).ToString();
                }
            } catch(Exception ex)
            {
                App.Telemetry.Error("Error  while Greenpower enrollmentblocks mapping", ex, GetType(), "MapGreenPowerEnrollmentBlock");
            }
              
            return selectedItem;
        }

        /// <summary>
        /// Maps a Solar Choice amount to its one-based block number, so the third list entry gives
        /// "3". An amount not in the list is returned unchanged.
        /// </summary>
        private string MapSolarPowerEnrollmentBlock(string selectedItem)
        {
            try
            {
                int index = Constants.PurchaseAmountSolarPower.IndexOf(selectedItem);
                if (index >= 0 && index < Constants.PurchaseAmountSolarPower.Count)
                {
                    int purchasedBlock = index + 1;
                    return purchasedBlock.ToString();
                }
            } catch(Exception ex)
            {
                App.Telemetry.Error("Error while mapping solar power enrollmentblocks mapping ", ex, GetType(), "MapSolarPowerEnrollmentBlock");
            }    
            return selectedItem;
        }

        /// <summary>
        /// Maps a Carbon Balance amount to its one-based block number, so the first list entry
        /// gives "1". An amount not in the list is returned unchanged, and any lookup error is
        /// logged first.
        /// </summary>
        private string MapCarbonBalanceEnrollmentBlock(string selectedItem)
        {
            try
            {
                int index = Constants.PurchaseAmountCarbonBalance.IndexOf(selectedItem);
                if (index >= 0 && index < Constants.PurchaseAmountCarbonBalance.Count)
                {
                    int purchasedBlock = index + 1;
                    return purchasedBlock.ToString();
                }
            }
            catch(Exception ex)
            {
                App.Telemetry.Error("Error while mapping Carbon balance enrollmentblocks mapping ", ex, GetType(), "MapCarbonBalanceEnrollmentBlock");
            }
                return selectedItem;
        }

        public bool IsListOfAccountsVisible
        {
            get => isListOfAccountsVisible;
            set => Set(ref isListOfAccountsVisible, value);
        }

        public string ListOfAccountsEffected
        {
            get => listOfAccountsEffected;
            set => Set(ref listOfAccountsEffected, value);
        }

        public string EbillEnrolledStatus
        {
            get => ebillEnrolledStatus;
            set => Set(ref ebillEnrolledStatus, value);
        }

        public string UserID
        {
            get => userID;
            set => Set(ref userID, value);
        }

        public string Password
        {
            get => password;
            set => Set(ref password, value);
        }

        /// <summary>
        /// Built by appending in OnLoadInitialize, so it holds accumulated text until ResetContent
        /// empties it.
        /// </summary>
        public string RenewablesProgram
        {
            get => renewablesProgram;
            set => Set(ref renewablesProgram, value);
        }

        public string OutageEmailEnrolledStatus
        {
            get => outageEmailEnrolledStatus;
            set => Set(ref outageEmailEnrolledStatus, value);
        }

        public string OutageSMSEnrolledStatus
        {
            get => outageSMSEnrolledStatus;
            set => Set(ref outageSMSEnrolledStatus, value);
        }

        public string OutageCallEnrolledStatus
        {
            get => outageCallEnrolledStatus;
            set => Set(ref outageCallEnrolledStatus, value);
        }

        public string AccServiceSMSEnrolledStatus
        {
            get => accServiceSMSEnrolledStatus;
            set => Set(ref accServiceSMSEnrolledStatus, value);
        }

        public string PromotionEmailEnrolledStatus
        {
            get => promotionEmailEnrolledStatus;
            set => Set(ref promotionEmailEnrolledStatus, value);
        }

        public string ServiceAddress
        {
            get => serviceAddress;
            set => Set(ref serviceAddress, value);
        }

        /// <summary>
        /// Built by appending name, phone lines and email, so it depends on ResetContent to start
        /// empty.
        /// </summary>
        public string ContactInformation
        {
            get => contactInformation;
            set => Set(ref contactInformation, value);
        }

        public string PersonalIdentifierValue
        {
            get => personalIdentifierValue;
            set => Set(ref personalIdentifierValue, value);
        }

        public string StartServiceDetails
        {
            get => startServiceDetails;
            set => Set(ref startServiceDetails, value);
        }

        public string MailingAddress
        {
            get => mailingAddress;
            set => Set(ref mailingAddress, value);
        }

        public string Employment
        {
            get => employment;
            set => Set(ref employment, value);
        }

        public string ServicesInstallationLineOne
        {
            get => servicesInstallationLineOne;
            set => Set(ref servicesInstallationLineOne, value);
        }

        public string ServicesInstallationLineTwo
        {
            get => servicesInstallationLineTwo;
            set => Set(ref servicesInstallationLineTwo, value);
        }

        public string ServicesInstallationLineThree
        {
            get => servicesInstallationLineThree;
            set => Set(ref servicesInstallationLineThree, value);
        }

        public bool IsRenewablesNotificationVisible
        {
            get => isRenewablesNotificationVisible;
            set => Set(ref isRenewablesNotificationVisible, value);
        }

        public string PersonalIdentifierKey
        {
            get => personalIdentifierKey;
            set => Set(ref personalIdentifierKey, value);
        }

        public string StartServiceDate
        {
            get => startServiceDate;
            set => Set(ref startServiceDate, value);
        }

        public bool IsLeasedTypeAvailable
        {
            get => isLeasedTypeAvailable;
            set => Set(ref isLeasedTypeAvailable, value);
        }

        /// <summary>
        /// True in the Move workflow, as set by MoveFlowSetup on each load.
        /// </summary>
        public bool CanHideSectionDueToMoveFlow
        {
            get => canHideSectionDueToMoveFlow;
            set => Set(ref canHideSectionDueToMoveFlow, value);
        }

        /// <summary>
        /// Builds the same "Address Address2,City PostalCode" text and returns its first two comma
        /// pieces on one line, for example "A B, C P". It returns an empty string if building the
        /// address throws, such as when ServiceAddress is null.
        /// </summary>
        private string GetFormattedServiceAddressForReConnectNotificationContent()
        {
            try
            {
                var fullService = StartServiceManager.Instance.ServiceAddress.Address + " " + StartServiceManager.Instance.ServiceAddress.Address2 + "," + StartServiceManager.Instance.ServiceAddress.City + " " + StartServiceManager.Instance.ServiceAddress.PostalCode;
                var longAddress = fullService.Split(',');
                if (longAddress.Length > 1)
                {
                    return longAddress[0].Trim() +  ", " + longAddress[1].Trim();
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// True only when the manager flags an electric reconnection with a fee.
        /// </summary>
        public bool IsMeterAccessVisible
        {
            get => isMeterAccessVisible;
            set => Set(ref isMeterAccessVisible, value);
        }

        public string MeterAccessText
        {
            get => meterAccessText;
            set => Set(ref meterAccessText, value);
        }

        /// <summary>
        /// Page content read once in the constructor; it is null when no content was loaded.
        /// </summary>
        public PartialStartServiceApplicationItem SitecoreContent
        {
            get => sitecoreContent;
            set => Set(ref sitecoreContent, value);
        }

        /// <summary>
        /// Receives the section key "1" to "7" as its parameter; assigned in the constructor.
        /// </summary>
        public RelayCommand<object> OnTapEdit { get; set; }

        /// <summary>
        /// Runs OnDoneAsync, which ignores taps while a submit is running.
        /// </summary>
        public RelayCommand OnTapSubmit { get; set; }

        /// <summary>
        /// Runs SaveForLaterAsync.
        /// </summary>
        public RelayCommand SaveForLaterCommand { get; set; }
    }
}
