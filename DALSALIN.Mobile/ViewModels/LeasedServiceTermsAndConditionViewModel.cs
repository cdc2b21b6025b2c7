/*
 * Drives the leased-service terms-and-conditions step of a start-service flow, holding the lease
 * type, charge and acceptance flag that the page binds to. The next command records whether the
 * terms were accepted in the shared StartServiceManager singleton, and drops leased installations
 * when they were not. It then routes on the workflow type: non-move flows go to the
 * customer-information page, and move flows first run a premise eligibility check. Each outcome of
 * that check shows an alert, ends the flow, or navigates to the start-date page. Before each
 * forward navigation, the current page is popped from the stack.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class LeasedServiceTermsAndConditionViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Bound lease details; InitializeWithData creates it on the first call and then updates it
        /// in place.
        /// </summary>
        private TypeOfLeaseAndCharge typeOfLeaseAndCharge;
        private bool canHideBackButton;
        private IHelper helper;
        private readonly IPremiseCheck premiseCheck;
        /// <summary>
        /// Only set to true in this class, by tapping the terms text; closing the popup is left to
        /// the view.
        /// </summary>
        private bool canVisibleTermsAndConditionsPopup;
        public ICommand OnNextCommand { get; set; }
        public ICommand TapTermsAndConditionText { get; set; }
        public ICommand TapDalsalinLink { get; set; }

        public TypeOfLeaseAndCharge TypeOfLeaseAndCharge
        {
            get { return typeOfLeaseAndCharge; }
            set { Set(ref typeOfLeaseAndCharge, value); }
        }

        public bool CanHideBackButton
        {
            get { return canHideBackButton; }
            set { Set(ref canHideBackButton, value); }
        }

        public bool CanVisibleTermsAndConditionsPopup
        {
            get
            {
                return canVisibleTermsAndConditionsPopup;
            }
            set
            {
                Set(ref canVisibleTermsAndConditionsPopup, value);
            }
        }

        /// <summary>
        /// Starts true so the submit button is usable until EndWorkFlow disables it.
        /// </summary>
        private bool canEnableSubmitButton = true;
        public bool CanEnableSubmitButton
        {
            get { return canEnableSubmitButton; }
            set { Set(ref canEnableSubmitButton, value); }
        }

        /// <summary>
        /// Stores the helper and premise checker, then wires the three bindable commands to their
        /// handlers; OnNextCommand passes its command parameter through unchanged.
        /// </summary>
        public LeasedServiceTermsAndConditionViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper, IPremiseCheck premiseCheck) : base(navigationService, dialogService)
        {
            this.helper = helper;
            this.premiseCheck = premiseCheck;
            TapTermsAndConditionText = new Command(() => { OnTapTermsAndConditionText(); });
            OnNextCommand = new Command(async (x) => { await ExecuteNextCommand(x); });
            TapDalsalinLink = new Command(async () => { await ExecuteTapDalsalinLinkAsync(); });
        }

        /// <summary>
        /// Opens the fixed external page through the helper; any failure is logged to telemetry
        /// rather than rethrown, so the tap never crashes the page.
        /// </summary>
        public async Task ExecuteTapDalsalinLinkAsync()
        {
            try
            {
                await helper.OpenUrlAsync("https://utility.example/leasedservices");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteTapDalsalinLinkAsync));
            }
        }

        /// <summary>
        /// Shows the busy indicator before any shared state changes; the catch clears it, because
        /// the normal path only clears it inside NavigateToNextScreen.
        /// </summary>
        private async Task ExecuteNextCommand(object obj)
        {
            try
            {
                IsActivityInProgress = true;
                // Copies the acceptance flag into the shared screen data, so later steps see the
                // same answer whatever the branch below.
                StartServiceManager.Instance.LeasedServicesScreenData.IsTermsAndConditionsAccepted = TypeOfLeaseAndCharge.IsTermsAndConditionsAccepted;
                if (!TypeOfLeaseAndCharge.IsTermsAndConditionsAccepted)
                {
                    // Loops over the separate list that FindAll returns rather than over
                    // ActiveInstallations itself, so removing entries does not change the
                    // collection being enumerated.
                    List<InstallationWrapper> leaseEquipments = StartServiceManager.Instance.ActiveInstallations.FindAll(q => q.InstallationType == InstallationType.LEASE);
                    foreach (var leasedEquipments in leaseEquipments)
                    {
                        StartServiceManager.Instance.RemoveActiveInstallation(leasedEquipments);
                    }

                    // When the terms were declined, navigation waits in the alert's callback, so
                    // the user sees the dues message before moving on.
                    await ShowAlertDialog(AppResources.StartServiceLeasedEquipmentDuesPopupMessage, AppResources.StartServiceLeasedEquipmentDuesPopupTitle, "", async () =>
                    {
                        await NavigateToNextScreen();
                    });
                }
                else
                {
                    await NavigateToNextScreen();
                }

            }
            catch (Exception ex)
            {
                IsActivityInProgress = false;
                await ShowAlertDialog("We’re experiencing system issues. Please try again later.", "", "", null);
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteNextCommand));
            }
        }

        /// <summary>
        /// Clears the busy flag, then branches on workflow: any workflow other than Move goes
        /// straight to contact information.
        /// </summary>
        private async Task NavigateToNextScreen()
        {
            IsActivityInProgress = false;
            if (StartServiceManager.Instance.Workflow != WorkflowType.Move)
            {
                await NavigatToContactInformationPage();
            }
            else
            {
                // A move reuses the residential details already captured by the stop-service
                // manager, and loads contact preferences into the account-additions view model
                // before the premise check.
                StartServiceManager.Instance.ResidentialInformation = StopServiceManager.StopServiceManagerInstance.ResidentialInformation;
                await App.Locator.StartServiceAccountAdditionsViewModel.SetPreferenceContactValuesAsync();
                await CheckPremiseEligibilityForMoveServiceAndProceed();
            }
        }

        /// <summary>
        /// Pops this page without animation before pushing the next one, so Back from the next page
        /// skips the leased-services screen.
        /// </summary>
        private async Task NavigatToContactInformationPage()
        {
            await RemoveLeasedServicesScreenFromCurrentStack();
            await navigationService.NavigateToAsync("StartServiceLeasedServicesCustomerInformationPage", false);
        }

        private async Task NavigateToStartDateAndRenewablesPage()
        {
            await RemoveLeasedServicesScreenFromCurrentStack();
            await navigationService.NavigateToAsync("StartServiceStartDateRenewablePage");
        }

        /// <summary>
        /// Pops the current top page through the concrete NavigationService's navigation page;
        /// callers run it just before pushing the next page.
        /// </summary>
        private async Task RemoveLeasedServicesScreenFromCurrentStack()
        {
            await (navigationService as NavigationService).NavigationPage.Navigation.PopAsync(false);
        }

        /// <summary>
        /// Accepting the storm-mode alert continues to the start-date page, and cancelling locks
        /// the screen through EndWorkFlow.
        /// </summary>
        private async Task DisplayPopupForDisconnectedServicesInStormMode(PremiseCheckFailureType disconnectedServiceType)
        {
           await ShowAlertDialog(AppResources.InStormModeDisconnectedServicesMessage, AppResources.StormModeDisconnectedServicesOkBtn, AppResources.PremiseCheckCancelBtn, Constants.AlertTitle,
               async (status) =>
               {
                   if (status)
                   {
                       await NavigateToStartDateAndRenewablesPage();
                   }
                   else
                   {
                       EndWorkFlow();
                   }
               });
        }

        /// <summary>
        /// On the first call, a new object is built from the argument's three values, so the view
        /// model does not share the caller's instance. Later calls overwrite the existing object's
        /// fields, so views bound to it see the new values.
        /// </summary>
        public void InitializeWithData(TypeOfLeaseAndCharge typeOfLeaseAndCharge)
        {
            if (TypeOfLeaseAndCharge == null)
            {
                TypeOfLeaseAndCharge = new TypeOfLeaseAndCharge(typeOfLeaseAndCharge.TypeOfLease, typeOfLeaseAndCharge.Charge, typeOfLeaseAndCharge.IsTermsAndConditionsAccepted);
            }
            else
            {
                TypeOfLeaseAndCharge.Charge = typeOfLeaseAndCharge.Charge;
                TypeOfLeaseAndCharge.TypeOfLease = typeOfLeaseAndCharge.TypeOfLease;
                TypeOfLeaseAndCharge.IsTermsAndConditionsAccepted = typeOfLeaseAndCharge.IsTermsAndConditionsAccepted;
            }
        }

        /// <summary>
        /// Shows the terms and conditions popup
        /// </summary>
        public void OnTapTermsAndConditionText()
        {
            CanVisibleTermsAndConditionsPopup = true;
        }

        /// <summary>
        /// Keeps the busy flag set while the check runs and clears it after the switch.
        /// </summary>
        public async Task CheckPremiseEligibilityForMoveServiceAndProceed()
        {
            IsActivityInProgress = true;
            // Reset first so that only the acknowledged ElectricDisconnect branch below can leave
            // this flag true.
            StartServiceManager.Instance.IsElectricReconnectingWithFee = false;
            // Keeps only the premise installations whose InstallationId matches an entry in
            // ActiveInstallations. For example, if the premise has IDs A and B and only B is
            // active, only B is checked.
            List<Installation> activeInstallations = StartServiceManager.Instance.PremiseDetails.Installations.FindAll(q =>
                StartServiceManager.Instance.ActiveInstallations.Any(p => p.InstallationId == q.InstallationId));

            // Storm mode is on only when StormModeAct is exactly "X"; any other value, including
            // null, counts as off.
            bool isStormMode = StartServiceManager.Instance.PremiseDetails.StormModeAct == "X";

            PremiseCheckFailureType premiseCheckFailureStatus = premiseCheck.PerformPremiseCheck(activeInstallations, isStormMode);

            // Hard failures call EndWorkFlow before their alert, while the disconnect cases let
            // the user choose in the alert's callback. A status not listed here takes no action,
            // and the screen stays as it is.
            switch (premiseCheckFailureStatus)
            {
                case PremiseCheckFailureType.PremiseIneligible:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.PremiseIneligibleMessageForStartService, Constants.AlertTitle, Constants.DefaultTextForAlertButton, null);
                    break;

                case PremiseCheckFailureType.FraudExists:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.FraudExistsAtPremiseForStartServiceMessage, Constants.AlertTitle, Constants.DefaultTextForAlertButton, null);
                    break;

                // The three storm-mode disconnect results share one popup, whichever fuel is
                // affected.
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
                    await ShowAlertDialog(AppResources.PremiseCheckDualFuelDisconnectMessage, "", "", null);
                    break;

                case PremiseCheckFailureType.DisconnectedAtSource:
                    EndWorkFlow();
                    await ShowAlertDialog(AppResources.ServiceDisconnectedAtSourceContent, "", "", null);
                    break;

                // Continuing here is the only path that marks the electric service as reconnecting
                // with a fee before moving to the start-date page.
                case PremiseCheckFailureType.ElectricDisconnect:
                   await ShowAlertDialog(AppResources.OnlyElectricServiceDisconnectedContent, AppResources.PremiseCheckAcknowledgeAndContinueButton, AppResources.PremiseCheckCancelBtn, 
                       Constants.AlertTitle, async (status) =>
                       {
                           if (status)
                           {
                               StartServiceManager.Instance.IsElectricReconnectingWithFee = true;
                               await NavigateToStartDateAndRenewablesPage();
                           }
                           else
                           {
                               EndWorkFlow();
                           }
                       });
                    break;

                // Same choice as the electric case, but no fee flag is set before continuing.
                case PremiseCheckFailureType.GasDisconnect:
                   await ShowAlertDialog(AppResources.OnlyGasServiceDisconnectedContent, AppResources.PremiseCheckAcknowledgeAndContinueButton, AppResources.PremiseCheckCancelBtn, 
                       Constants.AlertTitle, async (status) =>
                       {
                           if (status)
                           {
                               await NavigateToStartDateAndRenewablesPage();
                           }
                           else
                           {
                               EndWorkFlow();
                           }
                       });
                    break;

                // A premise with no failure goes straight on to the start-date page.
                case PremiseCheckFailureType.None:
                    await NavigateToStartDateAndRenewablesPage();
                    break;
            }
            IsActivityInProgress = false;
        }

        /// <summary>
        /// Stops the flow on this screen by disabling submit and hiding the back button, so the
        /// user can neither resubmit nor step back.
        /// </summary>
        private void EndWorkFlow()
        {
            CanEnableSubmitButton = false;
            CanHideBackButton = true;
        }
    }
}
