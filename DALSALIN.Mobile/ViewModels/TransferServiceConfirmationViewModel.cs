/*
 * Builds the read-only confirmation screen shown after a service transfer, filling bindable
 * properties from two singleton managers (StopServiceManager for the service being stopped,
 * StartServiceManager for the new service) and from AppSession.Accounts. LoadContent is the entry
 * point: Reset blanks the bound fields, InitializeStopServiceData fills the stop-side address,
 * dates, donation text, status, flow flag, customer name and services list, then
 * InitializeStartServiceData composes multi-line text for the start date, renewables, mailing
 * address, notification enrollment and paperless billing. Exceptions are caught and sent to
 * App.Telemetry instead of being rethrown, so the screen may show partly filled data. All five tap
 * commands open the same website address through the helper.
 */
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class TransferServiceConfirmationViewModel : ExtendedViewModelBase
    {
        const string staticText = "Lorem ipsum dolor sit amer, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Lorem ipsum dolor sit amet, consectetur adioiscing elit, sed do eiusmod tempor incididunt ut labore at dolore magna aliqua.";
        /// <summary>
        /// Five tap commands; the constructor wires every one of them to OnTapAsync, so they all
        /// behave the same way.
        /// </summary>
        public ICommand TapAutoPayCommand { get; set; }
        public ICommand TapOnlineBillPayCommand { get; set; }
        public ICommand TapAtfCommand { get; set; }
        public ICommand TapGuarantorCommand { get; set; }
        public ICommand TapOrganizationLOCCommand { get; set; }

        private string serviceAddress;
        private string stopServiceDate;
        private double listViewHeight;
        private string accountsEffected;
        private string accountNumber;
        private string fundDetail;
        /// <summary>
        /// Status map copied by reference from StopServiceManager when stop data loads.
        /// </summary>
        private Dictionary<string, string> status;
        private string dateOfFinalBilling;
        private string finalBillDueDate;
        private bool isFlowMove;
        private bool intoLightIsAvailable;
        private string securityDeposit;
        private bool isSecurityDepositVisible;
        /// <summary>
        /// Installment service received from the constructor and stored here.
        /// </summary>
        private IInstallmentService installmentService;
        private string customerName;

        /// <summary>
        /// Starts as an empty collection; the constructor and Reset both replace it with a new
        /// instance.
        /// </summary>
        private ObservableCollection<ServiceName> servicesList = new ObservableCollection<ServiceName>();

        private string startServiceDetails;
        private bool isRenewablesNotificationVisible;
        private string mailingAddress;
        private string renewablesProgram;
        private string outageEmailEnrolledStatus;
        private string outageSMSEnrolledStatus;
        private string outageCallEnrolledStatus;
        private string accServiceSMSEnrolledStatus;
        private string promotionEmailEnrolledStatus;
        private string ebillEnrolledStatus;
        /// <summary>
        /// Used to format the donation amount and to open the website on tap.
        /// </summary>
        private IHelper helper;

        /// <summary>
        /// Takes its collaborators by injection; the base class receives navigation and dialogs,
        /// and this class keeps the installment service and helper.
        /// </summary>
        public TransferServiceConfirmationViewModel(IDalsalinNavigationService navigationService,
                                                    IDialogService dialogService,
                                                    IInstallmentService installmentService,
                                                    IHelper helper)
                                                    : base(navigationService, dialogService)
        {
            this.installmentService = installmentService;
            this.helper = helper;
            ServicesList = new ObservableCollection<ServiceName>();

            // The list was just created, so this evaluates to zero rows times the row height,
            // which is 0.
            ListViewHeight = ServicesList.Count * Constants.ServicesListViewRowHeight;

            // Defaults to the move layout until InitializeStopServiceData reads the actual
            // workflow.
            IsFlowMove = true;

            // Each lambda awaits OnTapAsync inside an async void delegate, since Command takes an
            // Action.
            TapAutoPayCommand = new Command(async () => await OnTapAsync());
            TapOnlineBillPayCommand = new Command(async () => await OnTapAsync());
            TapAtfCommand = new Command(async () => await OnTapAsync());
            TapGuarantorCommand = new Command(async () => await OnTapAsync());
            TapOrganizationLOCCommand = new Command(async () => await OnTapAsync());
        }

        /// <summary>
        /// Each property below stores its backing field through the base view model's Set, which is
        /// how bound views get updated.
        /// </summary>
        public string ServiceAddress
        {
            get
            {
                return serviceAddress;
            }
            set
            {
                Set(ref serviceAddress, value);
            }
        }

        public string StopServiceDate
        {
            get
            {
                return stopServiceDate;
            }
            set
            {
                Set(ref stopServiceDate, value);
            }
        }

        /// <summary>
        /// Replaced as a whole by the constructor and Reset, so the setter's notification is what
        /// rebinds the list view to the new instance.
        /// </summary>
        public ObservableCollection<ServiceName> ServicesList
        {
            get
            {
                return servicesList;
            }
            set
            {
                Set(ref servicesList, value);
            }
        }

        public double ListViewHeight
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

        public string AccountsEffected
        {
            get { return accountsEffected; }
            set { Set(ref accountsEffected, value); }
        }

        public string AccountNumber
        {
            get { return accountNumber; }
            set { Set(ref accountNumber, value); }
        }

        public string FundDetail
        {
            get
            {
                return fundDetail;
            }
            set
            {
                Set(ref fundDetail, value);
            }
        }

        /// <summary>
        /// Key/value status pairs taken as-is from StopServiceManager.
        /// </summary>
        public Dictionary<string, string> Status
        {
            get
            {
                return status;
            }
            set
            {
                Set(ref status, value);
            }
        }

        public string DateOfFinalBilling
        {
            get
            {
                return dateOfFinalBilling;
            }
            set
            {
                Set(ref dateOfFinalBilling, value);
            }
        }

        public string FinalBillDueDate
        {
            get
            {
                return finalBillDueDate;
            }
            set
            {
                Set(ref finalBillDueDate, value);
            }
        }

        /// <summary>
        /// True for the move workflow, false for every other workflow type.
        /// </summary>
        public bool IsFlowMove
        {
            get
            {
                return isFlowMove;
            }
            set
            {
                Set(ref isFlowMove, value);
            }
        }

        public string SecurityDeposit
        {
            get
            {
                return securityDeposit;
            }
            set
            {
                Set(ref securityDeposit, value);
            }
        }

        /// <summary>
        /// Set true when any installation carries street light data.
        /// </summary>
        public bool IntoLightIsAvailable
        {
            get
            {
                return intoLightIsAvailable;
            }
            set
            {
                Set(ref intoLightIsAvailable, value);
            }
        }

        public bool IsSecurityDepositVisible
        {
            get
            {
                return isSecurityDepositVisible;
            }
            set
            {
                Set(ref isSecurityDepositVisible, value);
            }
        }

        public string CustomerName
        {
            get
            {
                return customerName;
            }

            set
            {
                Set(ref customerName, value);
            }
        }

        public string StartServiceDetails
        {
            get
            {
                return startServiceDetails;
            }

            set
            {
                Set(ref startServiceDetails, value);
            }
        }

        /// <summary>
        /// True when at least one renewables purchase amount is present on the start side.
        /// </summary>
        public bool IsRenewablesNotificationVisible
        {
            get
            {
                return isRenewablesNotificationVisible;
            }

            set
            {
                Set(ref isRenewablesNotificationVisible, value);
            }
        }

        public string MailingAddress
        {
            get
            {
                return mailingAddress;
            }

            set
            {
                Set(ref mailingAddress, value);
            }
        }

        /// <summary>
        /// Built by appending one "name: amount" line per selected program, starting from the empty
        /// string Reset leaves.
        /// </summary>
        public string RenewablesProgram
        {
            get
            {
                return renewablesProgram;
            }

            set
            {
                Set(ref renewablesProgram, value);
            }
        }

        /// <summary>
        /// The five enrollment texts below are only rewritten when the start manager has
        /// notification preferences.
        /// </summary>
        public string OutageEmailEnrolledStatus
        {
            get
            {
                return outageEmailEnrolledStatus;
            }

            set
            {
                Set(ref outageEmailEnrolledStatus, value);
            }
        }

        public string OutageSMSEnrolledStatus
        {
            get
            {
                return outageSMSEnrolledStatus;
            }

            set
            {
                Set(ref outageSMSEnrolledStatus, value);
            }
        }

        public string OutageCallEnrolledStatus
        {
            get
            {
                return outageCallEnrolledStatus;
            }

            set
            {
                Set(ref outageCallEnrolledStatus, value);
            }
        }

        public string AccServiceSMSEnrolledStatus
        {
            get
            {
                return accServiceSMSEnrolledStatus;
            }

            set
            {
                Set(ref accServiceSMSEnrolledStatus, value);
            }
        }

        public string PromotionEmailEnrolledStatus
        {
            get
            {
                return promotionEmailEnrolledStatus;
            }

            set
            {
                Set(ref promotionEmailEnrolledStatus, value);
            }
        }

        public string EbillEnrolledStatus
        {
            get
            {
                return ebillEnrolledStatus;
            }

            set
            {
                Set(ref ebillEnrolledStatus, value);
            }
        }

        /// <summary>
        /// Blanks the screen without loading anything; a failure during Reset is reported to
        /// telemetry, not thrown.
        /// </summary>
        public void ResetContent()
        {
            try
            {
                Reset();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ResetContent");
            }
        }

        /// <summary>
        /// Reset runs first so values left from an earlier visit do not mix with the new data.
        /// </summary>
        public void LoadContent()
        {
            try
            {
                Reset();
                IsActivityInProgress = true;
                // Stop and start data share one try block, so an exception while filling stop data
                // skips the start data entirely.
                InitializeStopServiceData();
                InitializeStartServiceData();
                IsActivityInProgress = false;
            }
            catch (Exception ex)
            {
                // Clears the busy flag on failure too, so the activity indicator does not stay on.
                IsActivityInProgress = false;
                App.Telemetry.Error(ex, GetType(), "LoadContent");
            }
        }

        /// <summary>
        /// Copies stop-side values from the StopServiceManager singleton into bindable properties,
        /// then builds the services list; it does no catching of its own and relies on
        /// LoadContent's try.
        /// </summary>
        private void InitializeStopServiceData()
        {

            ServiceAddress = StopServiceManager.StopServiceManagerInstance.Address;
            StopServiceDate = StopServiceManager.StopServiceManagerInstance.StopServiceDate;
            DateOfFinalBilling = StopServiceManager.StopServiceManagerInstance.FinalBillDate;
            FinalBillDueDate = StopServiceManager.StopServiceManagerInstance.FinalBillDueDate;
            // GetValueOrDefault turns a missing donation into 0 before formatting, giving a
            // heading, a blank line and an "Amount Donated:" line.
            FundDetail ="Warm Home Fund"+Environment.NewLine+Environment.NewLine+ "Amount Donated: " + helper.GetFormattedWarmFundAmount(StopServiceManager.StopServiceManagerInstance.WarmHomeFund.GetValueOrDefault());
            Status = StopServiceManager.StopServiceManagerInstance.Status;

            if (StopServiceManager.StopServiceManagerInstance.Workflow == WorkflowType.Move)
            {
                IsFlowMove = true;
            }
            else
            {
                IsFlowMove = false;
            }
            // Name is derived from the stop manager's residential information, not from the
            // account.
            CustomerName = FormatCustomerName();

            SetupInstallationServiceSection();

        }

        /// <summary>
        /// Composes display text from the StartServiceManager singleton; its own catch and finally
        /// mean a failure here is reported and the busy flag is cleared without reaching
        /// LoadContent's catch.
        /// </summary>
        private void InitializeStartServiceData()
        {
            try
            {
                // The "M/d/yy" format drops leading zeros and shows a two-digit year.
                var accountStartStopDetails =  "Start Service Date" + Environment.NewLine + StartServiceManager.Instance.StartDate.ToString("M/d/yy");
                StartServiceDetails = accountStartStopDetails;
                // The same three-way test appears again further down for RenewablesProgram; one
                // builds the sectioned details text and the other the compact list.
                if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                {
                    IsRenewablesNotificationVisible = true;
                    // Each section is preceded by a blank line, so the text reads: start date,
                    // blank, "Renewables", blank, program name, amount, and so on for each
                    // non-empty amount.
                    StartServiceDetails = StartServiceDetails + Environment.NewLine + Environment.NewLine + "Renewables";
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance))
                    {
                        StartServiceDetails = StartServiceDetails + Environment.NewLine + Environment.NewLine + "Carbon Balance" + Environment.NewLine + StartServiceManager.Instance.PurchaseAmountForCarbonBalance;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower))
                    {
                        StartServiceDetails = StartServiceDetails + Environment.NewLine + Environment.NewLine + "Green Power" + Environment.NewLine + StartServiceManager.Instance.PurchaseAmountForGreenPower;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                    {
                        StartServiceDetails = StartServiceDetails + Environment.NewLine + Environment.NewLine + "Solar Choice" + Environment.NewLine + StartServiceManager.Instance.PurchaseAmountForSolarChoice;
                    }
                }
                else
                {
                    IsRenewablesNotificationVisible = false;
                }

                // Joins the address pieces so exactly two commas separate street, city and
                // state/postal code; for line_1 A, line_2 B, city C, state S, postal P this gives
                // "A B,C,S P".
                var finalMailingAddress = StartServiceManager.Instance.MailingAddress.line_1 + " " + StartServiceManager.Instance.MailingAddress.line_2 + "," + StartServiceManager.Instance.MailingAddress.city + "," + StartServiceManager.Instance.MailingAddress.state + " " + StartServiceManager.Instance.MailingAddress.postal_code;
                string[] mailingAddressArray = finalMailingAddress.Split(',');
                // With three parts the result becomes "A B," then a new line with "C, S P"; if any
                // piece itself contains a comma the split yields more parts and the single-line
                // form is kept.
                if (mailingAddressArray.Length == 3)
                {
                    finalMailingAddress = mailingAddressArray[0].Trim() + "," + Environment.NewLine + mailingAddressArray[1].Trim()+", "+ mailingAddressArray[2].Trim();
                }
                MailingAddress                   = finalMailingAddress;
                // Appends every session account only when the address applies to all accounts and
                // there is at least one account.
                if (StartServiceManager.Instance.MailingAddress.IsSameAddressForAllAccounts && AppSession.Accounts.Count > 0)
                {
                    MailingAddress = MailingAddress + Environment.NewLine + Environment.NewLine + "List of Accounts effected:" + Environment.NewLine;
                    foreach (var account in AppSession.Accounts)
                    {
                        // Each account adds "#number, ", so the text always ends with a comma and
                        // a space.
                        MailingAddress = MailingAddress + "#" + account.AccountNumber + ", ";
                    }
                    // Trim lets the comma test see past the trailing space; the first Remove drops
                    // the space and the second drops the comma, turning "#1, #2, " into "#1, #2".
                    if (MailingAddress.Trim().EndsWith(","))
                    {
                        MailingAddress = MailingAddress.Remove(MailingAddress.Length - 1, 1);
                        if (MailingAddress.Trim().EndsWith(","))
                        {
                            MailingAddress = MailingAddress.Remove(MailingAddress.Length - 1, 1);
                        }
                    }
                }

                // Each selected program adds one line ending in a new line, e.g. carbon and solar
                // give "Carbon Balance: x" and "Solar Choice: y" on two lines.
                if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower) || !string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                {
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForCarbonBalance))
                    {
                        RenewablesProgram = RenewablesProgram + "Carbon Balance: " + StartServiceManager.Instance.PurchaseAmountForCarbonBalance + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForGreenPower))
                    {
                        RenewablesProgram = RenewablesProgram + "Green Power: " + StartServiceManager.Instance.PurchaseAmountForGreenPower + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(StartServiceManager.Instance.PurchaseAmountForSolarChoice))
                    {
                        RenewablesProgram = RenewablesProgram + "Solar Choice: " + StartServiceManager.Instance.PurchaseAmountForSolarChoice + Environment.NewLine;
                    }

                }

                // When the preference list is empty these five fields keep whatever values they
                // already had, since Reset does not touch them.
                if (StartServiceManager.Instance.NotificationPreference.Count > 0)
                {
                    // Every channel starts as not enrolled; the loop only ever upgrades a status,
                    // so a later unsubscribed entry cannot undo an earlier subscribed one.
                    OutageCallEnrolledStatus = "Call Not Enrolled";
                    OutageEmailEnrolledStatus = "Email Not Enrolled";
                    OutageSMSEnrolledStatus = "Text(SMS) Not Enrolled";
                    AccServiceSMSEnrolledStatus = "Text(SMS) Not Enrolled";
                    PromotionEmailEnrolledStatus = "Email Not Enrolled";
                    foreach (var userPref in StartServiceManager.Instance.NotificationPreference)
                    {
                        // Preference types and channels are matched by exact, case-sensitive
                        // string comparison; unknown types and channels are ignored.
                        if (userPref.preferenceType.Equals("UOUTAGE"))
                        {
                            foreach (var prefNotification in userPref.preferences)
                            {
                                if (prefNotification.channel.Equals("CALLME"))
                                {
                                    if (prefNotification.isSubscribed == true)
                                    {
                                        OutageCallEnrolledStatus = "Call Enrolled";
                                    }
                                }
                                else if (prefNotification.channel.Equals("EMAIL"))
                                {
                                    if (prefNotification.isSubscribed == true)
                                    {
                                        OutageEmailEnrolledStatus = "Email Enrolled";
                                    }
                                }
                                else if (prefNotification.channel.Equals("SMS"))
                                {
                                    if (prefNotification.isSubscribed == true)
                                    {
                                        OutageSMSEnrolledStatus = "Text(SMS) Enrolled";
                                    }
                                }


                            }
                        }
                        else if (userPref.preferenceType.Equals("ACCTSERV"))
                        {
                            foreach (var prefNotification in userPref.preferences)
                            {
                                if (prefNotification.channel.Equals("SMS"))
                                {
                                    if (prefNotification.isSubscribed == true)
                                    {
                                        AccServiceSMSEnrolledStatus = "Text(SMS) Enrolled";
                                    }
                                }
                            }
                        }
                        else if (userPref.preferenceType.Equals("PROMO"))
                        {
                            foreach (var prefNotification in userPref.preferences)
                            {
                                if (prefNotification.channel.Equals("EMAIL"))
                                {
                                    if (prefNotification.isSubscribed == true)
                                    {
                                        PromotionEmailEnrolledStatus = "Email Enrolled";
                                    }
                                }
                            }
                        }
                    }
                }
                // Comparing with true treats anything other than true as not enrolled.
                if (StartServiceManager.Instance.IsEbillingSelected == true)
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

                App.Telemetry.Error(ex, GetType(), "InitializeStartServiceData");
            }
            finally
            {
                IsActivityInProgress = false;
            }
        }
        /// <summary>
        /// Treats the minimum double, Epsilon, NaN and zero as "no deposit"; NaN needs IsNaN
        /// because NaN never compares equal to anything, itself included.
        /// </summary>
        private static bool SecurityDepositHasNoValue()
        {
            return StopServiceManager.StopServiceManagerInstance.SecurityDepositAmount == Double.MinValue
                                                || StopServiceManager.StopServiceManagerInstance.SecurityDepositAmount == Double.Epsilon
                                                || Double.IsNaN(StopServiceManager.StopServiceManagerInstance.SecurityDepositAmount)
                                                || StopServiceManager.StopServiceManagerInstance.SecurityDepositAmount == 0;
        }

        /// <summary>
        /// Scans the premise installations once, setting a flag per service kind, then adds list
        /// entries in a fixed order so each kind appears at most once no matter how many
        /// installations share it.
        /// </summary>
        private void SetupInstallationServiceSection()
        {
            // Finds the session account whose number matches the stop manager's contract account;
            // its carbon, solar and green power flags drive the last three entries.
            var account = AppSession.Accounts.Where(acc => acc.AccountNumber == StopServiceManager.StopServiceManagerInstance.ContractAccountID).FirstOrDefault();
            var installations = StopServiceManager.StopServiceManagerInstance.PremiseDetails.Installations;
            var hasGas = false;
            var hasElectric = false;
            var hasStreetLight = false;

            string leasedServices = string.Empty;

            foreach (var i in installations)
            {
                try
                {
                    // The checks run in priority order: division "20" marks gas, "10" marks
                    // electric, and only installations with neither are checked for street light
                    // and then lease data.
                    if (i.DivisionId != null && i.DivisionId.Equals("20"))
                    {
                        hasGas = true;
                    }
                    else if (i.DivisionId != null && i.DivisionId.Equals("10"))
                    {
                        hasElectric = true;
                    }
                    else if (!string.IsNullOrEmpty(i.StreetLight))
                    {
                        IntoLightIsAvailable = true;
                        hasStreetLight = true;
                    }
                    else if (!string.IsNullOrEmpty(i.Lease))
                    {
                        // Formats "#id," and strips the comma, giving "#id"; the value is
                        // overwritten per leased installation and below only its non-emptiness is
                        // used.
                        leasedServices = string.Format("#{0},", i.InstallationId);
                        //Removing Comma.
                        if (leasedServices.EndsWith(","))
                        {
                            leasedServices = leasedServices.Trim().Remove(leasedServices.Length - 1, 1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are caught per installation, so one bad entry is reported and the
                    // scan moves on to the next.
                    App.Telemetry.Error(ex, GetType(), "SetupInstallationServiceSection");
                }
            }

            // Display order is Gas, Electric, Leased Services, Street Light, Carbon, Solar, Green
            // Power.
            if (hasGas)
            {
                ServicesList.Add(new ServiceName { Name = "Gas" });
            }

            if (hasElectric)
            {
                ServicesList.Add(new ServiceName { Name = "Electric" });
            }

            if (!string.IsNullOrEmpty(leasedServices))
            {
                ServicesList.Add(new ServiceName { Name = "Leased Services" });
            }

            if (hasStreetLight)
            {
                ServicesList.Add(new ServiceName { Name = "Street Light" });
            }

            if (account.HasCarbon)
            {
                ServicesList.Add(new ServiceName { Name = "Carbon" });
            }

            if (account.HasSolar)
            {
                ServicesList.Add(new ServiceName { Name = "Solar" });
            }

            if (account.HasGreenPower)
            {
                ServicesList.Add(new ServiceName { Name = "Green Power" });
            }

        }

        private void SetupPaymentArrangements()
        {
        }

        /// <summary>
        /// Blanks every stop-side field and the flags that control optional sections; the old
        /// service list is cleared before being swapped for a new collection.
        /// </summary>
        private void Reset()
        {
            ServiceAddress = string.Empty;
            StopServiceDate = string.Empty;
            ServicesList.Clear();
            ListViewHeight = 0;
            AccountsEffected = string.Empty;
            FundDetail = string.Empty;
            FinalBillDueDate = string.Empty;
            DateOfFinalBilling = string.Empty;
            AccountNumber = string.Empty;
            SecurityDeposit = string.Empty;
            IntoLightIsAvailable = false;
            IsSecurityDepositVisible = false;
            CustomerName = string.Empty;
            RenewablesProgram = string.Empty;
            IsSecurityDepositVisible = false;
            AccountsEffected = string.Empty;
            ServicesList = new ObservableCollection<ServiceName>();
        }

        /// <summary>
        /// Delegates to the stop manager's static Clear.
        /// </summary>
        private void Clear()
        {
            StopServiceManager.Clear();
        }


        /// <summary>
        /// Builds "First Last" when the middle name is null or empty, otherwise "First Middle
        /// Last", reading from the stop manager's residential information.
        /// </summary>
        private static string FormatCustomerName()
        {
            var customerName = string.Empty;
            if (string.IsNullOrEmpty(StopServiceManager.StopServiceManagerInstance.ResidentialInformation.MiddleName))
            {
                customerName = StopServiceManager.StopServiceManagerInstance.ResidentialInformation.FirstName + " " + StopServiceManager.StopServiceManagerInstance.ResidentialInformation.LastName;
            }
            else
            {
                customerName = StopServiceManager.StopServiceManagerInstance.ResidentialInformation.FirstName + " " + StopServiceManager.StopServiceManagerInstance.ResidentialInformation.MiddleName + " " + StopServiceManager.StopServiceManagerInstance.ResidentialInformation.LastName;
            }
            return customerName;
        }

        /// <summary>
        /// Shared handler for every tap command; opens the configured website address through the
        /// helper.
        /// </summary>
        private async Task OnTapAsync()
        {
            await helper.OpenUrlAsync(GlobalSetting.Instance.DALSALINWebSiteUrl);
        }
    }
}
