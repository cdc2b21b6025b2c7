/*
 * Backs the stop-service summary screen, working mostly through the shared
 * StopServiceManager.StopServiceManagerInstance, which earlier screens fill and this class both
 * reads and writes. OnLoadAsync turns that state into display strings and two installment lists,
 * fetching payment arrangements from the installment service. The submit command checks the
 * network and calls the move-out/stop-service endpoint. When the response carries usable final
 * bill dates, it pushes mailing address, email and phone updates, records an interaction, copies
 * the response back into the manager and opens the confirmation page with any update notices. The
 * edit command trims the navigation stack so the user goes back to a chosen earlier page.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Models.Account;
    using DALSALIN.Mobile.Providers;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations.Helpers;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// Every property setter goes through Set, so bound views are notified of changes.
    /// </summary>
    public class StopServiceSummaryViewModel : ExtendedViewModelBase
    {
        private readonly IInstallmentService installmentService;
        /// <summary>
        /// Guards against re-entry on the submit command. It is set when a submit starts and
        /// cleared in the finally blocks, so a second tap during a submit returns at once.
        /// </summary>
        private Boolean IsExecuteOnTapSubmitProgress;
        private readonly ICustomerService customerService;
        private readonly IAccountService accountService;
        private readonly IInteractionRecord interactionRecord;
        /// <summary>
        /// Note and Description are used only for the interaction record built after a successful
        /// stop.
        /// </summary>
        private const String Note = "Stop Service request is complete.";
        private const String Description = "Stop service at premise is successful.";
        /// <summary>
        /// Fallback alert text, used when an error has no server-supplied message.
        /// </summary>
        private const String SystemIssueMessage = "We’re experiencing system issues. Please try again later.";

        private String serviceAddress;
        private String serviceAndInstallation;
        private String stopServiceDate;
        private String contactInformation;
        /// <summary>
        /// Filled from the manager's SecurityDepositAmount in OnLoadAsync.
        /// </summary>
        private Double amountPaid;
        private Boolean letterOfCredit;
        /// <summary>
        /// Each height equals the row count of its list times Constants.ListHeightPA, so the list
        /// view is sized to fit every row.
        /// </summary>
        private int listViewHeight;
        private int billingListViewHeight;

        /// <summary>
        /// Holds installments from arrangements of type "05".
        /// </summary>
        private ObservableCollection<Installment> installments;

        /// <summary>
        /// Holds installments from arrangements of any type other than "05" and "04".
        /// </summary>
        private ObservableCollection<Installment> billingInstallments;

        private Boolean isPaymentArrangementAvailable;
        private Boolean isBillingPaymentArrangementAvailable;

        /// <summary>
        /// Creates both collections here so bindings have empty lists before OnLoadAsync runs.
        /// </summary>
        public StopServiceSummaryViewModel(IDalsalinNavigationService navigationService,
        IDialogService dialogService,
        IInstallmentService installmentService,
        ICustomerService customerService,
        IAccountService accountService,
        IInteractionRecord interactionRecord)
        : base(navigationService, dialogService)
        {
            this.installmentService = installmentService;
            this.customerService = customerService;
            this.accountService = accountService;
            this.interactionRecord = interactionRecord;

            // RelayCommand runs the async lambda without awaiting it. ExecuteOnSubmitTappedAsync
            // catches its own exceptions, so none escape the command.
            this.OnSubmitTapped = new RelayCommand(async () => await ExecuteOnSubmitTappedAsync());
            // The command parameter arrives as object and is cast to string in
            // ExecuteOnTapEditAsync.
            this.OnTapEdit = new RelayCommand<object>(async (obj) => await this.ExecuteOnTapEditAsync(obj));
            Installments = new ObservableCollection<Installment>();
            BillingInstallments = new ObservableCollection<Installment>();
        }

        public String ServiceAddress
        {
            get
            {
                return this.serviceAddress;
            }

            set
            {
                this.Set(ref this.serviceAddress, value);
            }
        }

        public Boolean IsPaymentArrangementAvailable
        {
            get
            {
                return isPaymentArrangementAvailable;
            }

            set
            {
                Set(ref isPaymentArrangementAvailable, value);
            }
        }

        public Boolean IsBillingPaymentArrangementAvailable
        {
            get
            {
                return isBillingPaymentArrangementAvailable;
            }

            set
            {
                Set(ref isBillingPaymentArrangementAvailable, value);
            }
        }

        public int ListViewHeight
        {
            get
            {
                return listViewHeight;
            }

            set
            {
                Set(ref listViewHeight, value);
            }
        }

        public int BillingListViewHeight
        {
            get
            {
                return billingListViewHeight;
            }

            set
            {
                Set(ref billingListViewHeight, value);
            }
        }

        public ObservableCollection<Installment> Installments
        {
            get
            {
                return installments;
            }

            set
            {
                Set(ref installments, value);
            }
        }

        public ObservableCollection<Installment> BillingInstallments
        {
            get
            {
                return billingInstallments;
            }

            set
            {
                Set(ref billingInstallments, value);
            }
        }

        public Boolean LetterOfCredit
        {
            get
            {
                return this.letterOfCredit;
            }

            set
            {
                this.Set(ref this.letterOfCredit, value);
                // The setter also writes the value through to the shared manager, even when Set
                // reports no change. DoMoveOutAsync passes the property itself to the service.
                StopServiceManager.StopServiceManagerInstance.LetterOfCredit = this.letterOfCredit;
            }
        }

        public String ServiceAndInstallation
        {
            get
            {
                return this.serviceAndInstallation;
            }

            set
            {
                this.Set(ref this.serviceAndInstallation, value);
            }
        }

        public String StopServiceDate
        {
            get
            {
                return this.stopServiceDate;
            }

            set
            {
                this.Set(ref this.stopServiceDate, value);
            }
        }

        public String ContactInformation
        {
            get
            {
                return this.contactInformation;
            }

            set
            {
                this.Set(ref this.contactInformation, value);
            }
        }

        public Double AmountPaid
        {
            get
            {
                return this.amountPaid;
            }

            set
            {
                this.Set(ref this.amountPaid, value);
            }
        }

        /// <summary>
        /// Clears every bound field and swaps in new, empty collections. Setting LetterOfCredit to
        /// false here also clears the flag on the shared manager through the property setter.
        /// </summary>
        public void ResetContent()
        {
            ServiceAddress = string.Empty;
            ServiceAndInstallation = string.Empty;
            StopServiceDate = string.Empty;
            ContactInformation = string.Empty;
            AmountPaid = 0;
            IsPaymentArrangementAvailable = false;
            BillingInstallments = new ObservableCollection<Installment>();
            ListViewHeight = 0;
            BillingListViewHeight = 0;
            IsBillingPaymentArrangementAvailable = false;
            Installments = new ObservableCollection<Installment>();
            LetterOfCredit = false;
        }

        /// <summary>
        /// Submit flow: check the network, run the move-out call, and then branch on whether the
        /// response has valid final bill dates. Every exit, including the early returns, goes
        /// through the outer finally, which clears the busy and re-entry flags.
        /// </summary>
        private async Task ExecuteOnSubmitTappedAsync()
        {
            if (IsExecuteOnTapSubmitProgress)
            {
                return;
            }

            try
            {
                IsExecuteOnTapSubmitProgress = true;

                // Maps the connection state to a resource string and shows the connectivity alert
                // when it equals the not-connected text.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    return;
                }

                IsActivityInProgress = true;
                string mailingMessage = string.Empty, emailMessage = string.Empty, phoneMessage = string.Empty;
                // If the workflow is neither Move nor Stop, DoMoveOutAsync skips the service call
                // and returns a freshly constructed response.
                MoveOutStopServiceResponse moveOutStopServiceResponse = await DoMoveOutAsync();
                // Success requires both dates to be non-null and to convert to something other
                // than DateTime.MinValue's date. If a date value cannot be converted,
                // Convert.ToDateTime throws, and the outer catch shows the generic alert.
                if (moveOutStopServiceResponse?.finalBillDate != null
                && moveOutStopServiceResponse?.finalBillDueDate != null
                && Convert.ToDateTime(moveOutStopServiceResponse?.finalBillDate).Date != DateTime.MinValue.Date
                && Convert.ToDateTime(moveOutStopServiceResponse?.finalBillDueDate).Date != DateTime.MinValue.Date)
                {
                    // The three Update methods catch their own errors and return a notice string,
                    // so only the interaction record call can throw here. A throw from it is
                    // logged, and the finally still completes the flow.
                    try
                    {
                        // The empty message goes in and comes back unchanged when the mailing
                        // update succeeds.
                        mailingMessage = await UpdateMailingAddressAsync(mailingMessage);
                        emailMessage = await UpdateEmailAddressAsync();
                        phoneMessage = await UpdatePhoneNumbersAsync();
                        await CreateWebICInteractionRecordAsync();
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteOnSubmitTappedAsync));
                    }
                    finally
                    {
                        // This finally runs whether or not the follow-up updates succeeded. The
                        // stop itself has already succeeded, so the response is always stored and
                        // the confirmation page always opens.
                        IsActivityInProgress = false;
                        PopulateResponseInStopServiceManager(moveOutStopServiceResponse);

                        // Each non-empty notice becomes a bulleted line. If mailing and phone
                        // failed but email succeeded, the result is "\n• <mailing notice>\n•
                        // <phone notice>". If everything succeeded, it stays empty.
                        if (!string.IsNullOrEmpty(mailingMessage))
                        {
                            mailingMessage = "\n• " + mailingMessage;
                        }

                        if (!string.IsNullOrEmpty(emailMessage))
                        {
                            mailingMessage = mailingMessage + "\n• " + emailMessage;
                        }

                        if (!string.IsNullOrEmpty(phoneMessage))
                        {
                            mailingMessage = mailingMessage + "\n• " + phoneMessage;
                        }

                        // The combined notice text goes to the confirmation page as its navigation
                        // parameter.
                        await this.navigationService.NavigateToAsync("StopServiceConfirmSummaryPage", mailingMessage);

                        IsExecuteOnTapSubmitProgress = false;
                    }
                }
                else
                {
                    // Failure branch: the response is not copied into the manager, so its final
                    // bill fields keep whatever values they held before.
                    StopServiceManager.StopServiceManagerInstance.IsStopSuccessful = false;
                    await dialogService.ShowMessageBox("Stop service request not completed successfully.", "Stop request failed");
                }
            }
            catch (HttpRequestExceptionEx httpRequestExceptionEx)
            {
                // Prefers the server-supplied error message and falls back to the generic text.
                await ShowAlertDialog(httpRequestExceptionEx?.ErrorDetails?.Message ?? SystemIssueMessage);
            }
            catch (Exception)
            {
                await ShowAlertDialog(SystemIssueMessage);
            }
            finally
            {
                IsActivityInProgress = false;
                IsExecuteOnTapSubmitProgress = false;
            }
        }

        /// <summary>
        /// Returns the incoming message unchanged when the update succeeds. If the update reports
        /// failure or throws, it returns the fixed mailing notice instead.
        /// </summary>
        public async Task<string> UpdateMailingAddressAsync(string message)
        {
            try
            {
                if (!await UpdateMailingAddressForNewServiceAsync(StopServiceManager.StopServiceManagerInstance.ContractAccountID))
                {
                    message = "Updating your mailing address. You can update your mailing address later through your account settings.";
                }
            }
            catch (Exception ex)
            {
                message = "Updating your mailing address. You can update your mailing address later through your account settings.";
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdateMailingAddressAsync));
            }

            return message;
        }

        /// <summary>
        /// An empty result means success or nothing to do; a non-empty result is the notice shown
        /// on the confirmation page. With no phones on record, it returns empty without calling the
        /// service.
        /// </summary>
        public async Task<string> UpdatePhoneNumbersAsync()
        {
            try
            {
                if (StopServiceManager.StopServiceManagerInstance.ResidentialInformation.Phones == null ||
                   StopServiceManager.StopServiceManagerInstance.ResidentialInformation.Phones.Count == 0)
                {
                    return string.Empty;
                }

                // Sends every phone in one call. Each number is reduced to its digits, marked as
                // modified, and given its type as the location code.
                List<LegacyPhoneNumberInfo> newPhoneList = new List<LegacyPhoneNumberInfo>();
                foreach (var item in StopServiceManager.StopServiceManagerInstance.ResidentialInformation.Phones)
                {
                    newPhoneList.Add(new LegacyPhoneNumberInfo
                    {
                        Extension = item.extension,
                        IsModified = true,
                        Number = RegexPatternChecker.GetDigitsFromString(item.number),
                        LocationCode = item.type
                    });
                }

                if (await customerService.UpdatePhoneNumbersAsync(newPhoneList, App.Locator.CredentialsService.AuthToken))
                {
                    return string.Empty;
                }
                else
                {
                    return "Updating your phone number. You can update your phone number later through your account settings.";
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdatePhoneNumbersAsync));
                return "Updating your phone number. You can update your phone number later through your account settings.";
            }
        }

        /// <summary>
        /// Follows the same contract as UpdatePhoneNumbersAsync: empty on success or when there is
        /// no email, and the fixed notice on failure or exception.
        /// </summary>
        public async Task<string> UpdateEmailAddressAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(StopServiceManager.StopServiceManagerInstance.ResidentialInformation.EmailAddress))
                {
                    return string.Empty;
                }

                // The address is trimmed before sending; the stored value is left as it is.
                if (await customerService.UpdateEmailAsync(StopServiceManager.StopServiceManagerInstance.ResidentialInformation.EmailAddress.Trim(), App.Locator.CredentialsService.AuthToken))
                {
                    return string.Empty;
                }
                else
                {
                    return "Updating your email address. You can update your email address later through your account settings.";
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(UpdateEmailAddressAsync));
                return "Updating your email address. You can update your email address later through your account settings.";
            }
        }

        /// <summary>
        /// Builds a record with fixed text and code group for the manager's premise and creates it.
        /// Any exception, including one from reading PremiseDetails, propagates to the caller.
        /// </summary>
        public async Task CreateWebICInteractionRecordAsync()
        {
            var accountInteractionRecordInfo = new AccountInteractionRecord
            {
                InteractionType = Constants.InteractionRecord.InteractionType.Other,
                Description = Description,
                PremiseId = StopServiceManager.StopServiceManagerInstance.PremiseDetails.PremiseId.ToString(),
                CodeGroup = "A1-ZWEB-MOP",
                Note = Note
            };

            await this.interactionRecord.CreateAsync(accountInteractionRecordInfo);
        }

        /// <summary>
        /// Gathers the contract account ID, every installation ID and the stop date from the
        /// manager, then calls the service once for the current workflow.
        /// </summary>
        private async Task<MoveOutStopServiceResponse> DoMoveOutAsync()
        {
            var moveOutStopServiceResponse = new MoveOutStopServiceResponse();
            // Convert.ToInt64 throws if the stored contract account ID is not numeric; the submit
            // flow's catch handles that.
            long contractAccountId = Convert.ToInt64(StopServiceManager.StopServiceManagerInstance.ContractAccountID);
            var installationIds = StopServiceManager.StopServiceManagerInstance.Installations.Select(x => x.InstallationId).ToList();
            // The stored date must match MM/dd/yyyy exactly, with two-digit month and day.
            // Otherwise ParseExact throws a FormatException, and the submit flow reports it as a
            // system issue.
            DateTime moveOutDate = DateTime.ParseExact(StopServiceManager.StopServiceManagerInstance.StopServiceDate, "MM/dd/yyyy", new System.Globalization.CultureInfo("en-US"));

            String BPID = App.Locator.CredentialsService.BPID;

            // Both branches make the same call and differ only in the fifth argument: false for
            // Move and true for Stop.
            if (StopServiceManager.StopServiceManagerInstance.Workflow == WorkflowType.Move)
            {
                moveOutStopServiceResponse = await customerService.MoveOutStopServiceAsync(contractAccountId, installationIds, moveOutDate, App.Locator.CredentialsService.AuthToken, false, LetterOfCredit);
            }
            else if (StopServiceManager.StopServiceManagerInstance.Workflow == WorkflowType.Stop)
            {
                moveOutStopServiceResponse = await customerService.MoveOutStopServiceAsync(contractAccountId, installationIds, moveOutDate, App.Locator.CredentialsService.AuthToken, true, LetterOfCredit);
            }

            return moveOutStopServiceResponse;
        }

        /// <summary>
        /// Must be called only with a response whose dates have already been checked. It formats
        /// both dates as M/d/yy, without leading zeros, and marks the stop as successful.
        /// </summary>
        public static void PopulateResponseInStopServiceManager(MoveOutStopServiceResponse response)
        {
            StopServiceManager.StopServiceManagerInstance.FinalBillDate = Convert.ToDateTime(response.finalBillDate).ToString("M/d/yy");
            StopServiceManager.StopServiceManagerInstance.FinalBillDueDate = Convert.ToDateTime(response.finalBillDueDate).ToString("M/d/yy");
            StopServiceManager.StopServiceManagerInstance.WarmHomeFund = response.warmHomeFund;
            StopServiceManager.StopServiceManagerInstance.Status = response.status;
            StopServiceManager.StopServiceManagerInstance.IsStopSuccessful = true;
        }

        /// <summary>
        /// Section keys "1" to "4" map to the pages for premise, installations, date and customer
        /// information; any other string does nothing. A non-string parameter fails the cast, and
        /// the error is logged and shown as an alert.
        /// </summary>
        public async Task ExecuteOnTapEditAsync(object obj)
        {
            try
            {
                switch ((string)obj)
                {
                    case "1":
                        await HandleNavigationAsync("ManageMyPremisesPage");
                        break;
                    case "2":
                        await HandleNavigationAsync("StopServiceLeasedServiceInstallationPage");
                        break;
                    case "3":
                        await HandleNavigationAsync("StopServiceDateSelectionPage");
                        break;
                    case "4":
                        await HandleNavigationAsync("StartServiceLeasedServicesCustomerInformationPage");
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(ExecuteOnTapEditAsync));
                ShowAlertDialog(SystemIssueMessage);
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. All exceptions are caught inside so
        /// none reach the synchronization context.
        /// </summary>
        public async void OnLoadAsync()
        {
            try
            {
                IsActivityInProgress = true;
                // Reloading LetterOfCredit through its setter writes the same value back to the
                // manager.
                this.LetterOfCredit = StopServiceManager.StopServiceManagerInstance.LetterOfCredit;
                this.AmountPaid = StopServiceManager.StopServiceManagerInstance.SecurityDepositAmount;
                this.ServiceAddress = StopServiceManager.StopServiceManagerInstance.Address;
                this.StopServiceDate = "Services stopped on " + StopServiceManager.StopServiceManagerInstance.StopServiceDate;
                this.SetupContactInfoSection();
                // An exception in the contact or installation section skips the payment
                // arrangement fetch; the catch then shows the generic alert.
                this.SetupInstallationServiceSection();
                await SetupPaymentArrangementsAsync();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(OnLoadAsync));
                await ShowAlertDialog(SystemIssueMessage);
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }

        /// <summary>
        /// Resets both flags and both collections before the fetch, so old data never shows if the
        /// call fails. A failure partway through leaves any rows already added in place.
        /// </summary>
        private async Task SetupPaymentArrangementsAsync()
        {
            IsPaymentArrangementAvailable = false;
            IsBillingPaymentArrangementAvailable = false;

            try
            {
                Installments = new ObservableCollection<Installment>();
                BillingInstallments = new ObservableCollection<Installment>();
                List<PaymentArrangement> paymentArrangementList = await installmentService.GetPaymentArrangement(StopServiceManager.StopServiceManagerInstance.ContractAccountID, false);

                if (paymentArrangementList != null && paymentArrangementList.Count > 0)
                {
                    foreach (PaymentArrangement item in paymentArrangementList)
                    {
                        // An arrangement with null details is skipped.
                        if (item.ArrangementDetails != null && item.ArrangementDetails.ArrangementType == "05")
                        {
                            if (item.ArrangementDetails.Installments != null && item.ArrangementDetails.Installments.Count > 0)
                            {
                                // SerialId restarts at 1 for each arrangement, even when several
                                // arrangements add rows to the same collection.
                                var j = 1;
                                foreach (var item1 in item.ArrangementDetails.Installments)
                                {
                                    Installments.Add(new Installment()
                                    {
                                        AmountDue = item1.AmountDue,
                                        DueDate = Convert.ToDateTime(item1.DueDate).ToString("MM/dd/yyyy"),
                                        SerialId = j
                                    });
                                    j++;
                                }

                                IsPaymentArrangementAvailable = true;
                                // The height uses the collection's total count, so with two "05"
                                // arrangements of 2 and 3 installments it ends at 5 ×
                                // ListHeightPA.
                                ListViewHeight = Installments.Count * Constants.ListHeightPA;
                            }
                        }
                        else if (item.ArrangementDetails != null && item.ArrangementDetails.ArrangementType != "05" && item.ArrangementDetails.ArrangementType != "04")
                        {
                            if (item.ArrangementDetails.Installments != null && item.ArrangementDetails.Installments.Count > 0)
                            {
                                var j = 1;
                                foreach (var item1 in item.ArrangementDetails.Installments)
                                {
                                    BillingInstallments.Add(new Installment()
                                    {
                                        AmountDue = item1.AmountDue,
                                        DueDate = Convert.ToDateTime(item1.DueDate).ToString("MM/dd/yyyy"),
                                        SerialId = j
                                    });
                                    j++;
                                }

                                IsBillingPaymentArrangementAvailable = true;
                                BillingListViewHeight = BillingInstallments.Count * Constants.ListHeightPA;
                            }
                        }
                    }
                }
                else
                {
                    IsBillingPaymentArrangementAvailable = false;
                    IsPaymentArrangementAvailable = false;
                }
            }
            catch (HttpRequestExceptionEx httpRequestExceptionEx)
            {
                // Uses the same message choice as the submit flow: server text first, then the
                // generic fallback.
                await ShowAlertDialog(httpRequestExceptionEx?.ErrorDetails?.Message ?? SystemIssueMessage);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(SetupPaymentArrangementsAsync));
                await ShowAlertDialog(SystemIssueMessage);
            }
        }

        /// <summary>
        /// Returns the raw input when the helper throws, so one badly formed number does not abort
        /// the contact section.
        /// </summary>
        public string formatPhoneNumber(string input)
        {
            try
            {
                return App.Locator.Helper.GetFormattedPhoneNumber(input);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(formatPhoneNumber));
                return input;
            }
        }

        /// <summary>
        /// Builds the contact block line by line: the name first, then one line for each Cell, Home
        /// or Work phone, then the email. The email has no trailing newline. Phones of any other
        /// type are left out.
        /// </summary>
        public void SetupContactInfoSection()
        {
            ContactInformation = string.Empty;
            String nameString = string.Empty;
            // Without a middle name the result is "First Last"; with one it is "First Middle
            // Last".
            if (string.IsNullOrEmpty(StopServiceManager.StopServiceManagerInstance.ResidentialInformation.MiddleName))
            {
                nameString = StopServiceManager.StopServiceManagerInstance.ResidentialInformation.FirstName + " " + StopServiceManager.StopServiceManagerInstance.ResidentialInformation.LastName;
            }
            else
            {
                nameString = StopServiceManager.StopServiceManagerInstance.ResidentialInformation.FirstName + " " + StopServiceManager.StopServiceManagerInstance.ResidentialInformation.MiddleName + " " + StopServiceManager.StopServiceManagerInstance.ResidentialInformation.LastName;
            }

            string emailString = StopServiceManager.StopServiceManagerInstance.ResidentialInformation.EmailAddress;

            // nameString always contains at least one space, so this check always passes and the
            // name line is always added.
            if (!string.IsNullOrEmpty(nameString))
            {
                ContactInformation = ContactInformation + nameString + Environment.NewLine;
            }

            String formattedNumber = string.Empty;
            if (StopServiceManager.StopServiceManagerInstance.ResidentialInformation.Phones != null)
            {
                foreach (var item in StopServiceManager.StopServiceManagerInstance.ResidentialInformation.Phones)
                {
                    try
                    {
                        formattedNumber = formatPhoneNumber(item.number);
                        // Phone types are compared with localized resource strings, so a type
                        // value from the server has to match that text exactly.
                        if (item.type == AppResources.CellText)
                        {
                            ContactInformation = ContactInformation + AppResources.SummaryPageCellText + " " + formattedNumber + Environment.NewLine;
                        }
                        else if (item.type == AppResources.Home)
                        {
                            ContactInformation = ContactInformation + AppResources.SummaryPageHomeText + " " + formattedNumber + Environment.NewLine;
                        }
                        else if (item.type == AppResources.Work)
                        {
                            if (string.IsNullOrEmpty(item.extension))
                            {
                                ContactInformation = ContactInformation + AppResources.SummaryPageWorkText + " " + formattedNumber + Environment.NewLine;
                            }
                            else
                            {
                                // Work numbers with an extension add " Ext: " and the extension to
                                // the same line.
                                ContactInformation = ContactInformation + AppResources.SummaryPageWorkText + " " + formattedNumber + " Ext: " + item.extension + Environment.NewLine;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, this.GetType(), nameof(SetupContactInfoSection));
                    }
                }
            }

            if (!string.IsNullOrEmpty(emailString))
            {
                ContactInformation = ContactInformation + emailString;
            }

            // The finished text is copied into the shared manager next to the bound property.
            StopServiceManager.StopServiceManagerInstance.CustomerFullInformation = ContactInformation;
        }

        /// <summary>
        /// Lists services in a fixed order: Gas, Electric, Leased Services, Street Light, then the
        /// Carbon, Solar and Green Power flags from the session account. If no session account
        /// matches the contract ID, account is null, the flag reads throw, and OnLoadAsync shows
        /// the generic alert.
        /// </summary>
        private void SetupInstallationServiceSection()
        {
            var account = AppSession.Accounts.Where(acc => acc.AccountNumber == StopServiceManager.StopServiceManagerInstance.ContractAccountID).FirstOrDefault();
            ServiceAndInstallation = string.Empty;
            List<Installation> installations = StopServiceManager.StopServiceManagerInstance.PremiseDetails.Installations;
            Boolean isGas = false;
            Boolean isElectric = false;
            Boolean isStreetLightInstallAvailable = false;
            String installationIdList = string.Empty;

            foreach (var item in installations)
            {
                // DivisionId "20" adds the Gas line and "10" adds the Electric line. Each line
                // appears once no matter how many installations match.
                if (item.DivisionId != null && item.DivisionId.Equals("20"))
                {
                    isGas = true;
                }

                if (item.DivisionId != null && item.DivisionId.Equals("10"))
                {
                    isElectric = true;
                }

                if (!string.IsNullOrEmpty(item.StreetLight))
                {
                    isStreetLightInstallAvailable = true;
                }

                // Only whether installationIdList is empty matters here, because each leased
                // installation overwrites it. Any installation with a non-empty Lease adds the
                // Leased Services line.
                if (!string.IsNullOrEmpty(item.Lease))
                {
                    installationIdList = string.Format("#{0},", item.InstallationId);
                    if (installationIdList.EndsWith(","))
                    {
                        installationIdList = installationIdList.Trim().Remove(installationIdList.Length - 1, 1);
                    }
                }
            }

            if (isGas == true)
            {
                ServiceAndInstallation = ServiceAndInstallation + "Gas" + Environment.NewLine;
            }

            if (isElectric == true)
            {
                ServiceAndInstallation = ServiceAndInstallation + "Electric" + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(installationIdList))
            {
                ServiceAndInstallation = ServiceAndInstallation + "Leased Services" + Environment.NewLine;
            }

            if (isStreetLightInstallAvailable == true)
            {
                ServiceAndInstallation = ServiceAndInstallation + "Street Light" + Environment.NewLine;
            }

            if (account.HasCarbon)
            {
                ServiceAndInstallation = ServiceAndInstallation + "Carbon" + Environment.NewLine;
            }

            if (account.HasSolar)
            {
                ServiceAndInstallation = ServiceAndInstallation + "Solar" + Environment.NewLine;
            }

            if (account.HasGreenPower)
            {
                ServiceAndInstallation = ServiceAndInstallation + "Green Power" + Environment.NewLine;
            }

            // Stores the finished service list in the shared manager.
            StopServiceManager.StopServiceManagerInstance.ServiceNames = ServiceAndInstallation;
        }

        /// <summary>
        /// Walks the navigation stack from the top down, collecting every page above the target
        /// except this summary page. If the target is found, it removes those pages and goes back
        /// once. With [Premises, Installations, Date, Info, Summary] and the Date key, it removes
        /// Info, and GoBack pops Summary to land on Date. If the target is not found, nothing
        /// changes.
        /// </summary>
        private async Task HandleNavigationAsync(string pageKey)
        {
            try
            {
                List<Page> pagesToBeRemoved = new List<Page>();

                // Requires the concrete NavigationService; any other implementation makes the cast
                // throw, and the error is only logged.
                NavigationService nav = (NavigationService)navigationService;
                List<Page> PageStack = nav.NavigationPage.Navigation.NavigationStack.ToList();
                PageStack.Reverse();

                var isPageFound = false;
                foreach (Page item in PageStack)
                {
                    if (item.GetType() == nav.GetTypeFromKey(pageKey))
                    {
                        isPageFound = true;
                        break;
                    }

                    if (item.GetType() == nav.GetTypeFromKey("StopServiceSummaryPage"))
                    {
                        continue;
                    }

                    pagesToBeRemoved.Add(item);
                }

                if (isPageFound)
                {
                    foreach (var item in pagesToBeRemoved)
                    {
                        nav.NavigationPage.Navigation.RemovePage(item);
                    }

                    await navigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), nameof(HandleNavigationAsync));
            }
        }

        /// <summary>
        /// When the address applies to all accounts, every session account is updated first, and
        /// the method returns false at the first failure. The given contract account is then
        /// updated on its own, even if it was already in that list. Any exception returns false.
        /// </summary>
        public async Task<bool> UpdateMailingAddressForNewServiceAsync(string contractAccountId)
        {
            try
            {
                UpdateMailingAddressInfo updateAddress = StopServiceManager.StopServiceManagerInstance.MailingAddress;

                if (updateAddress.IsSameAddressForAllAccounts)
                {
                    foreach (AccountInfo acc in AppSession.Accounts)
                    {
                        if (!await accountService.UpdateMailingAddressForContractAccount(acc.AccountNumber, updateAddress))
                        {
                            return false;
                        }
                    }
                }

                return await accountService.UpdateMailingAddressForContractAccount(contractAccountId, updateAddress);
            }
            catch (HttpRequestExceptionEx httpRequestExceptionEx)
            {
                App.Telemetry.Error(httpRequestExceptionEx, GetType(), nameof(UpdateMailingAddressForNewServiceAsync));
                return false;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(UpdateMailingAddressForNewServiceAsync));
                return false;
            }
        }

        /// <summary>
        /// Bound to the submit button; it runs ExecuteOnSubmitTappedAsync.
        /// </summary>
        public RelayCommand OnSubmitTapped { get; set; }

        /// <summary>
        /// Bound to the section edit taps; the parameter is the section key string.
        /// </summary>
        public RelayCommand<object> OnTapEdit { get; set; }
    }
}
