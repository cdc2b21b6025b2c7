/*
 * Backs the summary page shown once a stop request is done. LoadContent copies the address, dates,
 * donation amount, status, workflow flag, service names, customer name and mailing address from
 * the shared StopServiceManager instance into bindable properties. ResetContent blanks most of
 * those properties again. One command resets the start-service mailing view models and goes to the
 * tenant/owner page to carry on with starting service. The other records an interaction for a user
 * who opted out of starting service, then goes home whether or not that record was saved.
 * StopServiceManager must already hold its customer, address and premise data, because LoadContent
 * and the opt-out path read them directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Providers;
using DALSALIN.Mobile.Utilities;

using static DALSALIN.Mobile.Utilities.Constants.InteractionRecord;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceConfirmSummaryViewModel : ExtendedViewModelBase
    {
        #region private field
        /// <summary>
        /// Sent as the Note of the interaction record written when the user declines to start
        /// service; Description just below supplies that record's Description.
        /// </summary>
        private const string Note = "Stop Service request was completed during Transfer Service transaction.  Start Service Request failed during Transfer Service transactions via Mobile for reason, User opted out of start service.";
        private const string Description = "Move service request raised, Stop service at premise is done.";

        private readonly IInteractionRecord interactionRecord;

        private string serviceAddress;

        private string stopServiceDate;

        private ObservableCollection<ServiceName> servicesList;

        private string customerName;

        private double listViewHeight;

        private string mailingAddress;

        private string accountsEffected;

        private string fundDetail;

        /// <summary>
        /// Taken as-is from StopServiceManager on load; ResetContent leaves it untouched.
        /// </summary>
        private Dictionary<string, string> status;

        private string dateOfFinalBilling;

        private string finalBillDueDate;

        /// <summary>
        /// True only when the manager's Workflow is Move; ResetContent does not clear it, but every
        /// LoadContent works it out again.
        /// </summary>
        private bool isFlowMove;

        private string serviceAndInstallation;

        #endregion

        #region commands

        public RelayCommand OnStartServiceFlowCommmand { get; set; }

        public RelayCommand OnFallOutOfStartServiceCommand { get; set; }

        #endregion

        #region constructor

        public StopServiceConfirmSummaryViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IInteractionRecord interactionRecord) : base(navigationService, dialogService)
        {
            // RelayCommand takes a synchronous action, so each async handler is started by the
            // command and not awaited by it.
            this.OnStartServiceFlowCommmand = new RelayCommand(async () => await this.ExecuteStartServiceFlowAsync().ConfigureAwait(false));
            this.OnFallOutOfStartServiceCommand = new RelayCommand(async () => await this.ExecuteFallOutOfStartServiceAsync().ConfigureAwait(false));
            this.ServicesList = new ObservableCollection<ServiceName>();
            this.interactionRecord = interactionRecord;
            // The list is still empty here, so the height starts at 0; it is row count times the
            // fixed row height, e.g. 3 rows give three times Constants.ServicesListViewRowHeight.
            this.ListViewHeight = this.ServicesList.Count * Constants.ServicesListViewRowHeight;
            this.IsFlowMove = false;
        }

        #endregion

        #region private methods

        private async Task ExecuteFallOutOfStartServiceAsync()
        {
            try
            {
                // The record uses InteractionType.Other, a fixed code group, and the premise and
                // business agreement ids from StopServiceManager; if PremiseDetails is null, the
                // resulting exception goes to the catch below.
                var interactionRecordInfo = new AccountInteractionRecord() { InteractionType = InteractionType.Other, Description = Description, PremiseId = StopServiceManager.StopServiceManagerInstance.PremiseDetails.PremiseId.ToString(), BusinessAgreementId = StopServiceManager.StopServiceManagerInstance.BusinessAgreementID, CodeGroup = "A1-ZWEB-TRSF", Note = Note };
                await this.interactionRecord.CreateAsync(interactionRecordInfo);
            }
            catch (Exception ex)
            {
                // A failed record is only logged and the user is not told; the finally block still
                // runs.
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteFallOutOfStartServiceAsync));
            }
            finally
            {
                // Runs after either success or a logged failure, so the user always lands on
                // HomePage.
                await this.navigationService.NavigateToAsync("HomePage");
            }
        }

        private async Task ExecuteStartServiceFlowAsync()
        {
            // Clears the start-service mailing pages before entering that flow, so values from an
            // earlier run do not show again.
            App.Locator.StartServiceMailingServiceNavigationPageVM.ResetContent();
            await App.Locator.StartServiceMailingAddressViewModel.ResetPageAsync();
            await this.navigationService.NavigateToAsync("TenantOwnerPage");
        }
        #endregion

        #region properties

        public string ServiceAddress
        {
            get => this.serviceAddress;
            set => this.Set(ref this.serviceAddress, value);
        }

        public string StopServiceDate
        {
            get => this.stopServiceDate;
            set => this.Set(ref this.stopServiceDate, value);
        }

        public ObservableCollection<ServiceName> ServicesList
        {
            get => this.servicesList;
            set => this.Set(ref this.servicesList, value);
        }

        public double ListViewHeight
        {
            get => this.listViewHeight;
            set => this.Set(ref this.listViewHeight, value);
        }

        public string CustomerName
        {
            get => this.customerName;
            set => this.Set(ref this.customerName, value);
        }

        public string ServiceAndInstallation
        {
            get => this.serviceAndInstallation;
            set => this.Set(ref this.serviceAndInstallation, value);
        }

        public string MailingAddress
        {
            get => this.mailingAddress;
            set => this.Set(ref this.mailingAddress, value);
        }

        public string AccountsEffected
        {
            get => this.accountsEffected;
            set => this.Set(ref this.accountsEffected, value);
        }

        public string FundDetail
        {
            get => this.fundDetail;
            set => this.Set(ref this.fundDetail, value);
        }

        public Dictionary<string, string> Status
        {
            get => this.status;
            set => this.Set(ref this.status, value);
        }

        public string DateOfFinalBilling
        {
            get => this.dateOfFinalBilling;
            set => this.Set(ref this.dateOfFinalBilling, value);
        }

        public string FinalBillDueDate
        {
            get => this.finalBillDueDate;
            set => this.Set(ref this.finalBillDueDate, value);
        }

        public bool IsFlowMove
        {
            get => this.isFlowMove;
            set => this.Set(ref this.isFlowMove, value);
        }

        /// <summary>
        /// Clears the shown text and empties ServicesList in place, so the bound collection stays
        /// the same object; Status, IsFlowMove and ServiceAndInstallation keep their values.
        /// </summary>
        public void ResetContent()
        {
            this.ServiceAddress = string.Empty;
            this.StopServiceDate = string.Empty;
            this.ServicesList.Clear();
            this.ListViewHeight = 0;
            this.CustomerName = string.Empty;
            this.MailingAddress = string.Empty;
            this.AccountsEffected = string.Empty;
            this.FundDetail = string.Empty;
            this.FinalBillDueDate = string.Empty;
            this.DateOfFinalBilling = string.Empty;
        }

        #endregion

        #region public methods

        /// <summary>
        /// InitializeData runs first, then the name and address fields are built; the busy flag
        /// covers the whole synchronous load.
        /// </summary>
        public void LoadContent()
        {
            this.IsActivityInProgress = true;
            this.InitializeData();
            this.ServiceAndInstallation = StopServiceManager.StopServiceManagerInstance.ServiceNames;
            // Keeps only the text before the first newline, e.g. "A B\nstreet text" gives "Name: A
            // B"; text with no newline is used whole.
            this.CustomerName = "Name: " + StopServiceManager.StopServiceManagerInstance.CustomerFullInformation.Split('\n')[0];
            var mailingAddressInfo = StopServiceManager.StopServiceManagerInstance.MailingAddress;
            // Produces "line_1 line_2, city, state postal_code"; an empty line_2 leaves two spaces
            // before the comma.
            this.MailingAddress = $"{mailingAddressInfo.line_1} {mailingAddressInfo.line_2}, {mailingAddressInfo.city}, {mailingAddressInfo.state} {mailingAddressInfo.postal_code}";
            // Always empty after a load; nothing in this class fills it.
            this.AccountsEffected = string.Empty;

            this.IsActivityInProgress = false;
        }

        private void InitializeData()
        {
            this.ServiceAddress = StopServiceManager.StopServiceManagerInstance.Address;
            this.StopServiceDate = StopServiceManager.StopServiceManagerInstance.StopServiceDate;
            this.DateOfFinalBilling = StopServiceManager.StopServiceManagerInstance.FinalBillDate;
            this.FinalBillDueDate = StopServiceManager.StopServiceManagerInstance.FinalBillDueDate;
            // A null WarmHomeFund becomes 0 through GetValueOrDefault before the helper formats
            // it.
            this.FundDetail = "Amount Donated: " + App.Locator.Helper.GetFormattedWarmFundAmount(StopServiceManager.StopServiceManagerInstance.WarmHomeFund.GetValueOrDefault());
            this.Status = StopServiceManager.StopServiceManagerInstance.Status;

            // Any workflow other than Move, including an unset one, gives false.
            if (StopServiceManager.StopServiceManagerInstance.Workflow == WorkflowType.Move)
            {
                this.IsFlowMove = true;
            }
            else
            {
                this.IsFlowMove = false;
            }
        }

        #endregion
    }

}
