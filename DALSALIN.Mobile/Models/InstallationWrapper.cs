/*
 * Display model for an installation row. Its terms-acceptance setter can show a leased-equipment
 * dues dialog.
 */
using DALSALIN.Mobile.Enums;
using System;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// To wrap Installations
    /// </summary>
    public class InstallationWrapper
    {
        private string _name;
        private string _num;
        /// <summary>
        /// Backing field for IsTermsAndConditionsAccepted.
        /// </summary>
        private bool _imgsource;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string InstallationIdFormatted
        {
            get => _num;
            set => _num = value;
        }

        public long InstallationId { get; set; }

        public InstallationType InstallationType { get; set; }

        /// <summary>
        /// Setting false on a LEASE installation shows the dues dialog on every such set, even when
        /// the value was already false. InstallationType is read at that moment, so it must be set
        /// before this flag for the check to see LEASE.
        /// </summary>
        public bool IsTermsAndConditionsAccepted
        {
            get => _imgsource;
            set
            {
                _imgsource = value;
                if ((!value) && (InstallationType == InstallationType.LEASE))
                {
                    try
                    {
                        // The value is already stored before the dialog is shown, so a failure to
                        // show it is only logged and the new value stays.
                        App.Locator.DialogService.ShowMessage(AppResources.StartServiceLeasedEquipmentDuesPopupMessage, AppResources.StartServiceLeasedEquipmentDuesPopupTitle);
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, GetType(), nameof(IsTermsAndConditionsAccepted));
                    }
                }
            }
        }
    }
}
