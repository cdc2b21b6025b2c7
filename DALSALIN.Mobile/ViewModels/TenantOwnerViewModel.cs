/*
 * Records whether the user is the owner, then starts the start-service address step. The command
 * puts a new, empty PremiseInstallation on StartServiceManager, copies IsOwner there, and opens
 * the service address page.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using System;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.ViewModels
{
    public class TenantOwnerViewModel : ExtendedViewModelBase
    {
        #region public properties

        /// <summary>
        /// A plain auto-property with no change notification; the view sets it before the command
        /// runs.
        /// </summary>
        public bool IsOwner { get; set; } = false;

        #endregion public properties

        #region commands

        public RelayCommand VerifyAddressCommand { get; set; }

        #endregion commands

        #region constructor

        public TenantOwnerViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService)
          : base(navigationService, dialogService)
        {
            VerifyAddressCommand = new RelayCommand(async () => await NavigateToVerifyAddressPageAsync().ConfigureAwait(false));
        }

        #endregion constructor

        #region private methods

        public async Task NavigateToVerifyAddressPageAsync()
        {
            // A new empty premise ensures the address page does not start with premise data from
            // an earlier flow.
            StartServiceManager.Instance.PremiseDetails = new PremiseInstallation();
            StartServiceManager.Instance.IsOwner = IsOwner;
            await navigationService.NavigateToAsync("StartServiceServiceAddressPage");
        }

        #endregion private methods
    }
}
