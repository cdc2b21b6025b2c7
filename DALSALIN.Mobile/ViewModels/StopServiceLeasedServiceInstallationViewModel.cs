/*
 * Builds the installation list for the stop-service flow and chooses the page that follows it.
 * When the page appears, it reads the premise held by the shared StopServiceManager singleton and
 * writes the formatted address back to that manager. It then turns each installation into a
 * display row, classed as leased, street lighting, electric, gas or other. The Next command reads
 * the manager's installations and contract account ID to pick the next page: the Intolight page if
 * its validation allows, otherwise the leased equipment page when leased installations are found,
 * otherwise date selection.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Interfaces.Services;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class StopServiceLeasedServiceInstallationViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// These are the row names and prefixes. Intolight rows always show "N/A" after their
        /// prefix, and meter rows show all their meter numbers after the "#".
        /// </summary>
        private const string IntoLightText = "Street and Area Lighting";
        private const string LeasedServiceText = "Leased Service";
        private const string ErrorMessage = "No available instllations at the premise.";
        private const string MeterNumberText = "Meter Number: #";
        private const string EquipmentNumberText = "Equipment Number: #";
        private const string IntoLightNumberText = "Intolight Number: ";

        private string serviceAddress;
        private IInstallationService installationService;
        private ObservableCollection<InstallationWrapper> installations;
        private IHelper helper;
        private double listViewHeight;
        private IIntoLightPageValidation intoLightPageValidation;
        private ILeasedServiceAvailabilityValidation leasedServiceAvailabilityValidation;

        public StopServiceLeasedServiceInstallationViewModel(
            IDalsalinNavigationService navigationService,
            IDialogService dialogService,
            IInstallationService installationService,
            IHelper helper,
            IIntoLightPageValidation intoLightPageValidation,
            ILeasedServiceAvailabilityValidation leasedServiceAvailabilityValidation)
            : base(navigationService, dialogService)
        {
            this.installationService = installationService;
            this.helper = helper;
            this.intoLightPageValidation = intoLightPageValidation;
            this.leasedServiceAvailabilityValidation = leasedServiceAvailabilityValidation;
            // ExecuteOnTapNextAsync catches and logs its own exceptions. That matters because this
            // async lambda becomes a fire-and-forget delegate, and an escaping exception would
            // surface on the calling context.
            OnTapNext = new RelayCommand(async () => await ExecuteOnTapNextAsync());
            // Starting with an empty collection lets PopulateInstallationsAtPremise call Clear
            // without a null check.
            Installations = new ObservableCollection<InstallationWrapper>();
        }

        public RelayCommand OnTapNext { get; set; }

        public string ServiceAddress
        {
            get { return serviceAddress; }
            set { Set(ref serviceAddress, value); }
        }

        public ObservableCollection<InstallationWrapper> Installations
        {
            get { return installations; }
            set { Set(ref installations, value); }
        }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // The list is rebuilt on every appearance from whatever premise the manager holds at
            // that moment.
            PopulateInstallationsAtPremise();
        }

        /// <summary>
        /// Resets the content.
        /// </summary>
        public void ResetContent()
        {
            // Replacing the collection instead of clearing it raises a change notification, so
            // bound views rebind to the new instance. ListViewHeight keeps its last value.
            Installations = new ObservableCollection<InstallationWrapper>();
            ServiceAddress = string.Empty;
        }

        /// <summary>
        /// Executes the on tap next asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task ExecuteOnTapNextAsync()
        {
            try
            {
                // The leased list is computed before the Intolight check, even though only the
                // second branch uses it.
                var leasedInstallatons = leasedServiceAvailabilityValidation.GetInstallationOfLeasedAndInCustomerName(StopServiceManager.StopServiceManagerInstance.Installations, StopServiceManager.StopServiceManagerInstance.ContractAccountID);

                // The branch order sets priority: when both Intolight and leased installations
                // apply, the Intolight page wins.
                if (intoLightPageValidation.CanStopFlowNavigateToIntoLightPage(StopServiceManager.StopServiceManagerInstance.Installations))
                {
                    await navigationService.NavigateToAsync("StopServiceIntolightPage");
                }
                else if (leasedInstallatons?.Count > 0)
                {
                    leasedServiceAvailabilityValidation.CanStopFlowNavigateToNoBalancePage(leasedInstallatons);
                    await navigationService.NavigateToAsync("StopServiceLeasedEquipmentPage");
                }
                else
                {
                    await navigationService.NavigateToAsync("StopServiceDateSelectionPage");
                }
            }
            catch(Exception ex)
            {
                // Errors, including navigation failures, are logged to telemetry and swallowed, so
                // the user stays on this page with no message.
                App.Telemetry.Error(ex, GetType(), nameof(ExecuteOnTapNextAsync));
            }
        }

        public void PopulateInstallationsAtPremise()
        {
            // Clearing keeps the same collection instance, so bound views see item removals rather
            // than a new collection.
            Installations.Clear();

            PremiseInstallation premiseInstallation = StopServiceManager.StopServiceManagerInstance.PremiseDetails;

            // The address is written to the manager even when it is empty, so a missing premise
            // also clears any address stored earlier.
            ServiceAddress = premiseInstallation != null ? helper.GetFormattedAddrress(premiseInstallation.ServiceAddress) : string.Empty;
            StopServiceManager.StopServiceManagerInstance.Address = ServiceAddress;

            // The alert is shown when the premise is null or has no installations.
            if (premiseInstallation != null && premiseInstallation.Installations?.Count > 0)
            {
                foreach (var installation in premiseInstallation.Installations)
                {
                    InstallationType installationType = GetInstallationType(installation);

                    switch (installationType)                    
                    {
                        case InstallationType.LEASE:
                            Installations.Add(new InstallationWrapper
                            {
                                Name = LeasedServiceText,
                                InstallationIdFormatted = string.Format("{0}{1}", EquipmentNumberText, installation.InstallationId)
                            });
                            break;
                        case InstallationType.INTOLIGHT:
                            Installations.Add(new InstallationWrapper
                            {
                                Name = IntoLightText,
                                InstallationIdFormatted = string.Format("{0}{1}", IntoLightNumberText, "N/A")
                            });
                            break;
                        case InstallationType.GAS:
                        case InstallationType.ELECTRIC:
                            Installations.Add(new InstallationWrapper
                            {
                                Name = installationType.ToString(),
                                InstallationIdFormatted = string.Format("{0}{1}", MeterNumberText, ConcatenateListItems(installation.MeterNumbers))
                            });
                            break;
                        // OTHER and UNKNOWN installations get no row, so the list can be shorter
                        // than the premise's installation count.
                        default:
                            break;
                    }
                }
                // The height is only recalculated when at least one row was added; for example, 3
                // rows give 3 × ServicesListViewRowHeight. If every installation was skipped, the
                // previous height stays.
                if(Installations.Count > 0)
                {
                    ListViewHeight = Installations.Count * Constants.ServicesListViewRowHeight;
                }
            }
            else
            {
                // The alert task is not awaited, so this method returns without waiting for the
                // dialog to be dismissed.
                ShowAlertDialog(ErrorMessage, string.Empty, string.Empty, null).ConfigureAwait(false);
            }
        }



        /// <summary>
        /// Gets the type of the installation.
        /// </summary>
        /// <param name="installation">The installation.</param>
        /// <returns>InstallationType.</returns>
        private InstallationType GetInstallationType(Installation installation){

            // Lease takes precedence over StreetLight, and StreetLight over DivisionId. Every
            // branch assigns a value, so this method never returns UNKNOWN.
            InstallationType installationType = InstallationType.UNKNOWN;

            if(!string.IsNullOrEmpty(installation.Lease)){
                installationType = InstallationType.LEASE;
            }
            else if(!string.IsNullOrEmpty(installation.StreetLight)){
                installationType = InstallationType.INTOLIGHT;
            }
            else {
                switch (installation.DivisionId)
                {
                    // Only division "10" maps to ELECTRIC and "20" to GAS; any other value,
                    // including null, becomes OTHER.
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

        private string ConcatenateListItems(List<string> list)
        {
            // For example, meters ["A1", "B2"] produce "A1, B2", so the row reads "Meter Number:
            // #A1, B2". An empty list gives "Meter Number: #", and a null list makes string.Join
            // throw ArgumentNullException.
            return string.Join(", ", list);
        }

        /// <summary>
        /// Set raises a property-changed notification only when the new height differs from the
        /// stored one.
        /// </summary>
        public double ListViewHeight
        {
            get { return listViewHeight; }
            set { Set(ref listViewHeight, value); }
        }
    }
}
