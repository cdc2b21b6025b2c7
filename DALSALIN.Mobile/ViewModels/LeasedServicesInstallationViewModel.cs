/*
 * Drives the start-service screen that lists a premise's installations and lets the user pick
 * which ones to start. DisplayInstallations loads the premise's installations and history through
 * the installation service and stores them on the shared StartServiceManager singleton. It sorts
 * each one with GetInstallationType and fills Installations with electric and gas first, then the
 * rest. The Next and Save-for-later commands both run OnDoneAsync, which copies the ticked items
 * into StartServiceManager.ActiveInstallations and builds lease summaries. It then opens the lease
 * terms page, the next page, the move-workflow premise check or a saved draft. OnDoneAsync reads
 * PremiseDetails, so a load must have run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

namespace DALSALIN.Mobile.ViewModels
{
    public class LeasedServicesInstallationViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Formatted premise address, set by DisplayInstallations only when the premise lookup
        /// returned data.
        /// </summary>
        string serviceAddress;
        /// <summary>
        /// Pixel height for the list, kept equal to row count times
        /// Constants.ServicesListViewRowHeight by the Installations setter.
        /// </summary>
        int listViewHeight;
        readonly IInstallationService installationService;
        private ObservableCollection<InstallationWrapper> installations;
        private InstallationWrapper selectedLeasedService;

        /// <summary>
        /// Turned on only by EndWorkFlow, when a premise check stops the flow.
        /// </summary>
        bool canHideBackButton = false;
        readonly IHelper helper;
        readonly IPremiseCheck premiseCheck;
        readonly ICustomerService customerService;

        /// <summary>
        /// Starts enabled; EndWorkFlow disables it so the user cannot resubmit after a failed
        /// premise check.
        /// </summary>
        bool canEnableSubmitButton = true;

        /// <summary>
        /// Content block for the start-service application, taken from App.SitecoreContent in the
        /// constructor.
        /// </summary>
        PartialStartServiceApplicationItem sitecoreContent;

        
        /// <summary>
        /// Both assigned commands wrap async methods in RelayCommand lambdas; their errors are
        /// handled inside OnDoneAsync rather than by the command.
        /// </summary>
        public ICommand OnNextCommand { get; set; }
        public ICommand ActivatedCommand { get; set; }
        public ICommand OnSaveForLaterCommand { get; set; }

        public PartialStartServiceApplicationItem SitecoreContent
        {
            get
            {
                return sitecoreContent;
            }
            set
            {
                Set(ref sitecoreContent, value);
            }
        }
        /// <summary>
        /// The list the user ticks; each wrapper's IsTermsAndConditionsAccepted flag is what
        /// OnDoneAsync treats as selected.
        /// </summary>
        public ObservableCollection<InstallationWrapper> Installations
        {
            get
            {
                return installations;
            }
            // The height is recomputed on every assignment, even when Set sees the same instance
            // and raises nothing, e.g. 4 items give 4 × ServicesListViewRowHeight and null gives
            // 0. Adding items to the collection does not pass through here.
            set
            {
                Set(ref installations, value);
                if (installations != null)
                {
                   ListViewHeight = installations.Count * Constants.ServicesListViewRowHeight;
                }
                else
                {
                    ListViewHeight = 0;
                }
                               
            }
        }
        public InstallationWrapper SelectedLeasedService
        {
            get { return selectedLeasedService; }
            // Null values are ignored, so a list deselection leaves the previous item selected.
            set
            {
                if (value != null)
                {
                    Set(ref selectedLeasedService, value);
                }
            }
        }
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
        public bool CanHideBackButton
        {
            get { return canHideBackButton; }
            set { Set(ref canHideBackButton, value); }
        }
        public bool CanEnableSubmitButton
        {
            get { return canEnableSubmitButton; }
            set { Set(ref canEnableSubmitButton, value); }
        }

        /// <summary>
        /// Starts with an empty collection, so ListViewHeight begins at 0. SitecoreContent stays
        /// null if the app content has not been loaded.
        /// </summary>
        public LeasedServicesInstallationViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IInstallationService installationService, ICustomerService customerService, IHelper helper, IPremiseCheck premiseCheck) : base(navigationService, dialogService)
        {
            this.helper = helper;
            this.installationService = installationService;
            this.premiseCheck = premiseCheck;
            this.customerService = customerService;
            OnNextCommand = new RelayCommand(async () => await OnNextClickCommandAsync());
            OnSaveForLaterCommand = new RelayCommand(async () => await OnSaveForLaterCommandAsync());
            Installations = new ObservableCollection<InstallationWrapper>();
            SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;

        }
        /// <summary>
        /// Runs when the app returns to this screen and reloads the list for the premise already
        /// held in PremiseDetails. It reloads only when both lease screen data and active
        /// installations exist, meaning the user had got past this screen. Being async void, it
        /// must catch everything itself, so errors are logged and shown as a generic alert.
        /// </summary>
        public async void IsApplicationResumed()
        {
            if (StartServiceManager.Instance == null)
            {
                return;
            }
            try
            {
                if (StartServiceManager.Instance.LeasedServicesScreenData != null && StartServiceManager.Instance.ActiveInstallations != null)
                {
                    await DisplayInstallations(StartServiceManager.Instance.PremiseDetails.PremiseId);
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType());
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
        }
        async Task OnNextClickCommandAsync()
        {
            await OnDoneAsync();
        }
        public async Task OnSaveForLaterCommandAsync()
        {
            await OnDoneAsync(true);
        }
        /// <summary>
        /// Shared finish step for Next and Save-for-later; the flag picks whether the flow moves on
        /// or is saved as a draft. Any exception is shown as a generic alert, and the busy
        /// indicator is cleared after both outcomes.
        /// </summary>
        async Task OnDoneAsync(bool IsSaveForLaterButtonClicked = false)
        {
            try
            {
                IsActivityInProgress = true;

                // Must run before the Clear below, because it compares the previous
                // ActiveInstallations with the current ticks.
                CheckWhetherInstallationUpdatedWhileReviewingAndUpdateSession();
                StartServiceManager.Instance.ActiveInstallations.Clear();
                // Full installation records of the premise, used to look up lease amount and type,
                // which the wrappers do not carry.
                List<Installation> installations = StartServiceManager.Instance.PremiseDetails.Installations;
                List<InstallationWrapper> optedInstallations = Installations.Where(q => { return q.IsTermsAndConditionsAccepted; }).ToList();

                // With nothing ticked the user only gets the "No Services to Start." alert and
                // stays here.
                if (optedInstallations != null && optedInstallations.Count > 0)
                {
                    foreach (var item in optedInstallations)
                    {
                        StartServiceManager.Instance.AddActiveInstallation(item);
                    }
                    // If any lease is ticked, its terms must be shown before moving on, or the
                    // draft is saved.
                    List<InstallationWrapper> optedLeasedServices = optedInstallations.Where(q => { return q.InstallationType == InstallationType.LEASE; }).ToList();
                    if (optedLeasedServices?.Count > 0)
                    {
                        string leasedserviceAmount = string.Empty, leaseType = string.Empty;
                        // Builds parallel comma-separated lists without a trailing separator. For
                        // example, leases of 12.5 and 7 with types A and B give "$12.50, $7.00"
                        // and "A, B". Find returns the record whose id matches the ticked wrapper.
                        for (int i = 0; i < optedLeasedServices.Count; i++)
                        {
                            Installation optedInstallation = installations.Find(q => { return q.InstallationId == optedLeasedServices[i].InstallationId; });
                            if (i == optedLeasedServices.Count - 1)
                            {
                                leasedserviceAmount += $"{"$"}{ optedInstallation.LeaseAmount.ToString("0.00")}";
                                leaseType += $"{optedInstallation.LeaseType}";
                            }
                            else
                            {
                                // The nested interpolation gives "$", the amount with two
                                // decimals, then ", ", matching the last item plus a separator.
                                leasedserviceAmount += $"{$"{"$"}{optedInstallation.LeaseAmount.ToString("0.00")}"}, ";
                                leaseType += $"{optedInstallation.LeaseType}, ";
                            }

                        }
                        // Keeps an earlier terms acceptance when the data survives.
                        // CheckWhetherInstallationUpdatedWhileReviewingAndUpdateSession replaces
                        // it with a fresh object when the selection changed, which drops that
                        // acceptance.
                        var isTermsAndconditionAccepted = StartServiceManager.Instance.LeasedServicesScreenData != null ? StartServiceManager.Instance.LeasedServicesScreenData.IsTermsAndConditionsAccepted : false;
                        StartServiceManager.Instance.LeasedServicesScreenData = new TypeOfLeaseAndCharge(leaseType, leasedserviceAmount, isTermsAndconditionAccepted);
                        if (!IsSaveForLaterButtonClicked)
                        {
                            await navigationService.NavigateToAsync("LeasedServiceTermsAndConditionPage");
                        }
                        else
                        {
                            await SaveForLaterAsync();
                        } 
                    }
                    else if (Installations.Any(q => { return q.InstallationType == InstallationType.LEASE; }))
                    {
                        await ShowAlertDialog(AppResources.StartServiceLeasedEquipmentDuesPopupMessage,
                            AppResources.StartServiceLeasedEquipmentDuesPopupTitle,
                            Constants.DefaultTextForAlertButton,  async () => 
                            {
                                if (!IsSaveForLaterButtonClicked)
                                {
                                    await NaviagteToNextScreen();
                                }
                                else
                                {
                                    await SaveForLaterAsync();
                                }
                            });
                    }
                    else
                    {
                        // No lease appears at all, so the flow continues without any lease step.
                        if (!IsSaveForLaterButtonClicked)
                        {
                            await NaviagteToNextScreen();
                        }
                        else
                        {
                            await SaveForLaterAsync();
                        }
                    }
                }
                else
                {
                    await ShowAlertDialog("No Services to Start.");
                }
            }
            catch (Exception ex)
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                App.Telemetry.Error(ex, this.GetType());
            }
            IsActivityInProgress = false;
        }
        /// <summary>
        /// Saves the application draft tagged with this page's name so it can be resumed here. The
        /// busy indicator is cleared before navigating, and success leads to the applications list,
        /// passing true to the navigation call.
        /// </summary>
        public async Task SaveForLaterAsync()
        {
            IsActivityInProgress = true;
            bool isSuccess = await ApplicationDraftsHandler.Instance(customerService).SaveForLaterAsync("LeasedServicesInstallationPage");
            IsActivityInProgress = false;
            if (isSuccess)
            {
                await navigationService.NavigateToAsync("ManageApplicationsPage", true);
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
        }
        /// <summary>
        /// Detects whether the ticked set differs from the previously stored ActiveInstallations in
        /// either direction, using InstallationWrapper's equality. On any difference, it resets the
        /// lease screen data and the start-date/renewables view model so stale choices are not
        /// reused. Any exception, such as a null ActiveInstallations list, is ignored and the
        /// session is left unchanged.
        /// </summary>
        void CheckWhetherInstallationUpdatedWhileReviewingAndUpdateSession()
        {
            try
            {
                List<InstallationWrapper> serviceInstallations = StartServiceManager.Instance.ActiveInstallations;
                List<InstallationWrapper> userSelectedInstallations = Installations.Where(q => { return q.IsTermsAndConditionsAccepted; }).ToList();
                IEnumerable<InstallationWrapper> result1 = serviceInstallations.Except(userSelectedInstallations).ToList();
                IEnumerable<InstallationWrapper> result2 = userSelectedInstallations.Except(serviceInstallations).ToList();
                if (result1.Any() || result2.Any())
                {
                    StartServiceManager.Instance.LeasedServicesScreenData = new TypeOfLeaseAndCharge();

                    App.Locator.StartServiceDateRenewableViewModel.ResetContent();
                }
            }
            catch
            {
                //Do nothing
            }
        }
        /// <summary>
        /// Move workflows skip the customer-information page. They reuse the residential
        /// information captured by the stop-service flow, load contact preferences, and then run
        /// the premise eligibility check.
        /// </summary>
        async Task NaviagteToNextScreen()
        {
            if (StartServiceManager.Instance.Workflow != WorkflowType.Move)
            {
                await navigationService.NavigateToAsync("StartServiceLeasedServicesCustomerInformationPage", false);
            }
            else
            {
                StartServiceManager.Instance.ResidentialInformation = StopServiceManager.StopServiceManagerInstance.ResidentialInformation;
                await App.Locator.StartServiceAccountAdditionsViewModel.SetPreferenceContactValuesAsync();
                await CheckPremiseEligibilityForMoveServiceAndProceed();
            }
        }
        /// <summary>
        /// Precedence is street light, then lease, then division. For example, an item with both a
        /// Lease value and DivisionId "10" is LEASE, not ELECTRIC. Division "10" is electric, "20"
        /// is gas, and any other division is OTHER. Every branch assigns, so UNKNOWN is never
        /// returned.
        /// </summary>
        InstallationType GetInstallationType(Installation installation)
        {
            InstallationType installationType = InstallationType.UNKNOWN;
            if (!string.IsNullOrEmpty(installation.StreetLight))
            {
                installationType = InstallationType.INTOLIGHT;
            }
            else if (!string.IsNullOrEmpty(installation.Lease))
            {
                installationType = InstallationType.LEASE;
            }
            else
            {
                switch (installation.DivisionId)
                {
                    case "10":
                        installationType = InstallationType.ELECTRIC;
                        break;
                    case "20":
                        installationType = InstallationType.GAS;
                        break;
                    default:
                        installationType = InstallationType.OTHER;
                        break;
                }
            }
            return installationType;
        }

        async Task NavigateToStartDateAndRenewablesPageAsync()
        {
            await navigationService.NavigateToAsync("StartServiceStartDateRenewablePage");
        }
        /// <summary>
        /// Same popup for all three storm-mode disconnect results. Confirming continues to the
        /// start date page, and cancelling ends the workflow.
        /// </summary>
        async Task DisplayPopupForDisconnectedServicesInStormMode(PremiseCheckFailureType disconnectedServiceType)
        {
                    await ShowAlertDialog(AppResources.InStormModeDisconnectedServicesMessage, AppResources.StormModeDisconnectedServicesOkBtn, AppResources.PremiseCheckCancelBtn,Constants.AlertTitle, async (status) =>
                    {
                        if (status)
                        {
                            await NavigateToStartDateAndRenewablesPageAsync();
                        }
                        else
                        {
                            EndWorkFlow();
                        }
                    }
            );
        }
        void OnActivatedClickCommand(object a)
        {
        }
        /// <summary>
        /// Premise id comes from the selected service address. If it does not parse, only a generic
        /// alert is shown and no load or busy indicator happens. Connectivity is checked before any
        /// service call. A service error with details shows its own message, while other errors are
        /// logged and shown generically.
        /// </summary>
        public async Task GetPremiseInstallations()
        {
            bool isSuccess = long.TryParse(StartServiceManager.Instance.ServiceAddress.PremiseId, out long premiseId);
            if (isSuccess)
            {
                try
                {
                    IsActivityInProgress = true;
                    string netWorkstate = App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected;
                    if (netWorkstate == AppResources.NetworkNotConnected)
                    {
                        await ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert, AppResources.OKParameter);
                    }
                    else
                    {
                        await DisplayInstallations(premiseId);
                    }
                }
                catch (HttpRequestExceptionEx ex)
                {
                    await ShowAlertDialog(ex?.ErrorDetails?.Message ?? "We’re experiencing system issues. Please try again later.");
                }
                catch (Exception ex)
                {
                    await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
                    App.Telemetry.Error(ex, this.GetType());
                }
                IsActivityInProgress = false;
            }
            else
            {
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.");
            }
        }
        /// <summary>
        /// Stores the premise data and history on StartServiceManager before the null check, so a
        /// null result also clears PremiseDetails. The list is cleared first, so a premise with no
        /// installations leaves it empty and shows an alert.
        /// </summary>
        public async Task DisplayInstallations(long premiseId)
        {
            PremiseInstallation premiseInstallation = await installationService.GetPremiseInstallations(premiseId, false);
            StartServiceManager.Instance.PremiseDetails = premiseInstallation;
            List<InstallationHistoryItem> installationHistoryList = await installationService.GetPremiseInstallationHistory(premiseId, false);
            StartServiceManager.Instance.InstallationHistory = installationHistoryList;
            if (premiseInstallation != null)
            {
                ServiceAddress = helper.GetFormattedAddrress(premiseInstallation.ServiceAddress);
            }

            Installations.Clear();
            List<InstallationWrapper> listOfOtherInstallation = new List<InstallationWrapper>();
            List<InstallationWrapper> listOfUtilityInstallations = new List<InstallationWrapper>();
            // Every wrapper starts ticked. Electric and gas are always listed, while leases are
            // listed only for owners; street lights and other types are listed for everyone.
            if (premiseInstallation != null && premiseInstallation.Installations?.Count > 0)
            {
                foreach (Installation item in premiseInstallation.Installations)
                {
                    InstallationType installationType = GetInstallationType(item);
                    if (installationType == InstallationType.ELECTRIC || installationType == InstallationType.GAS)
                    {
                        listOfUtilityInstallations.Add(new InstallationWrapper()
                        {
                            InstallationId = item.InstallationId,
                            InstallationType = installationType,
                            Name = $"{item.LeaseType},{installationType.ToString()}",
                            InstallationIdFormatted = item.InstallationId.ToString(),
                            IsTermsAndConditionsAccepted = true
                        });
                    }
                    else if (StartServiceManager.Instance.IsOwner || installationType != InstallationType.LEASE)
                    {
                        listOfOtherInstallation.Add(new InstallationWrapper()
                        {
                            InstallationId = item.InstallationId,
                            InstallationType = installationType,
                            Name = $"{item.LeaseType},{installationType.ToString()}",
                            InstallationIdFormatted = item.InstallationId.ToString(),
                            IsTermsAndConditionsAccepted = true
                        });
                    }
                }
                // Concat keeps utilities ahead of everything else in display order.
                foreach (InstallationWrapper item in listOfUtilityInstallations.Concat(listOfOtherInstallation))
                {
                    installations.Add(item);
                }
                // Reassigning the same collection triggers the setter so ListViewHeight matches
                // the new row count.
                Installations = installations;
            }
            else
            {
                await ShowAlertDialog("No available installation at the premise");
            }
        }
        /// <summary>
        /// Runs the premise check only on the installations the user kept active. Storm mode is on
        /// when StormModeAct equals "X". The electric reconnection fee flag is reset first and is
        /// set again only when the user accepts the electric-disconnect prompt. Results without a
        /// case here leave the screen as is.
        /// </summary>
        public async Task CheckPremiseEligibilityForMoveServiceAndProceed()
        {
            StartServiceManager.Instance.IsElectricReconnectingWithFee = false;
            List<Installation> selectedInstallations = StartServiceManager.Instance.PremiseDetails.Installations.FindAll(q => { return StartServiceManager.Instance.ActiveInstallations.Any(p => p.InstallationId == q.InstallationId); });
            bool isStormMode = StartServiceManager.Instance.PremiseDetails.StormModeAct == "X";
            PremiseCheckFailureType premiseCheckResult = premiseCheck.PerformPremiseCheck(selectedInstallations, isStormMode);

            switch (premiseCheckResult)
            {
                // Blocking results end the workflow before the alert, so the submit button is
                // already disabled while the message is shown.
                case PremiseCheckFailureType.PremiseIneligible:
                    {
                        EndWorkFlow();
                        await ShowAlertDialog(AppResources.PremiseIneligibleMessageForStartService, Constants.AlertTitle, Constants.DefaultTextForAlertButton);
                    }
                    break;

                case PremiseCheckFailureType.FraudExists:
                    {
                        EndWorkFlow();
                        await ShowAlertDialog(AppResources.FraudExistsAtPremiseForStartServiceMessage, Constants.AlertTitle, Constants.DefaultTextForAlertButton);
                    }
                    break;

                case PremiseCheckFailureType.StormMode_DualFuelDisconnect:
                    await DisplayPopupForDisconnectedServicesInStormMode(PremiseCheckFailureType.StormMode_DualFuelDisconnect);
                    break;

                case PremiseCheckFailureType.StormMode_GasDisconnect:
                    await DisplayPopupForDisconnectedServicesInStormMode(PremiseCheckFailureType.StormMode_GasDisconnect);
                    break;

                case PremiseCheckFailureType.StormMode_ElectricDisconnect:
                    await DisplayPopupForDisconnectedServicesInStormMode(PremiseCheckFailureType.StormMode_ElectricDisconnect);
                    break;

                case PremiseCheckFailureType.DualFuelDisconnect:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.PremiseCheckDualFuelDisconnectMessage);
                    break;

                case PremiseCheckFailureType.DisconnectedAtSource:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.ServiceDisconnectedAtSourceContent);
                    break;

                // The user may accept an electric reconnection. Accepting records that a fee
                // applies and continues; cancelling ends the workflow.
                case PremiseCheckFailureType.ElectricDisconnect:
                    await
                        ShowAlertDialog(AppResources.OnlyElectricServiceDisconnectedContent,
                            AppResources.PremiseCheckAcknowledgeAndContinueButton,
                            AppResources.PremiseCheckCancelBtn, Constants.AlertTitle, 
                            async (status) =>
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
                            }
                        );

                    break;

                // Same choice as the electric case, but continuing does not set the fee flag.
                case PremiseCheckFailureType.GasDisconnect:
                    await
                         ShowAlertDialog(AppResources.OnlyGasServiceDisconnectedContent,
                             AppResources.PremiseCheckAcknowledgeAndContinueButton,
                             AppResources.PremiseCheckCancelBtn, Constants.AlertTitle, async (status) =>
                             {
                                 if (status)
                                 {
                                     await NavigateToStartDateAndRenewablesPageAsync();
                                 }
                                 else
                                 {
                                     EndWorkFlow();
                                 }
                             }
                         );

                    break;

                case PremiseCheckFailureType.None:
                    await NavigateToStartDateAndRenewablesPageAsync();
                    break;
            }


        }
        /// <summary>
        /// Locks the screen after a blocking result: submit is disabled and the back button is
        /// hidden.
        /// </summary>
        void EndWorkFlow()
        {
            CanEnableSubmitButton = false;
            CanHideBackButton = true;
        }
        /// <summary>
        /// Bound height of the installations list, set through the Installations setter.
        /// </summary>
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

    }
}
