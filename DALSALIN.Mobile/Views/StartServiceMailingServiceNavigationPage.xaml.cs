/*
 * Drives the mailing-address choice in the start-service flow. The page takes its view model from
 * App.Locator, marks whether this is a stop flow, and copies the update-address and keep-address
 * flags from the shared StartServiceManager singleton into the view model's
 * IsUpdatingMailingAddress, IsKeepingMailingAddress and IsNextButtonEnabled. The constructor sets
 * these flags once. OnAppearing reloads the view model and then sets them again, so the
 * singleton's state decides what each appearance shows.
 */
using DALSALIN.Mobile.Utilities;
using System;
using Xamarin.Forms;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceMailingServiceNavigationPage : BaseContentPage
    {
        /// <summary>
        /// Shared view model from App.Locator. Every handler writes to it, and it becomes the
        /// BindingContext at the end of the constructor.
        /// </summary>
        private StartServiceMailingServiceNavigationPageVM startServiceMailingServiceNavigationPageVM;

        public StartServiceMailingServiceNavigationPage(bool isStopFlow = false)
        {
            try
            {
                InitializeComponent();
                this.btnNext.IsEnabled = false;
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                this.startServiceMailingServiceNavigationPageVM = App.Locator.StartServiceMailingServiceNavigationPageVM;
                this.startServiceMailingServiceNavigationPageVM.IsStopFlow = isStopFlow;
                // Save-for-later is shown only outside the stop flow; for example, isStopFlow true
                // hides it.
                this.startServiceMailingServiceNavigationPageVM.IsSaveForLaterButtonVisible = !isStopFlow;

                // When user edit the communication preferences for the same flow then update the flags from singleton instance.
                // Preexisting flags in the view model are not up-to-date in that scenario.
                if (StartServiceManager.Instance.IsInEditMode &&
                (StartServiceManager.Instance.IsStartServiceUpdateAccount || StartServiceManager.Instance.IsStartServiceKeepAccount))
                {
                    // Update is checked before keep, so if the singleton has both flags set, only
                    // the update choice is applied.
                    if (StartServiceManager.Instance.IsStartServiceUpdateAccount)
                    {
                        this.OnUpdateAccount(this, new EventArgs());
                    }
                    else if (StartServiceManager.Instance.IsStartServiceKeepAccount)
                    {
                        // Keep takes effect only if the view model already has a non-empty
                        // CompleteAddress; otherwise the flags are left unchanged.
                        this.KeepAccountTapped(this, new EventArgs());
                    }
                }
                else if (!StartServiceManager.Instance.IsInEditMode)
                {
                    // Outside edit mode, any earlier choice left on the shared view model is
                    // cleared. In edit mode with neither flag set, neither branch runs and the
                    // flags stay as they were.
                    startServiceMailingServiceNavigationPageVM.IsUpdatingMailingAddress = false;
                    startServiceMailingServiceNavigationPageVM.IsKeepingMailingAddress = false;
                    startServiceMailingServiceNavigationPageVM.IsNextButtonEnabled = false;
                }
                // Not reached if an earlier step throws, so in that case the binding context is
                // not assigned here.
                BindingContext = startServiceMailingServiceNavigationPageVM;
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so this block never makes construction
                // fail.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        /// <summary>
        /// This will handle After Screen showing
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The flags below are set only after this load completes.
            await startServiceMailingServiceNavigationPageVM.OnLoadInitializerAsync(true);

            if (StartServiceManager.Instance.IsInEditMode)
            {
                if (StartServiceManager.Instance.IsStartServiceKeepAccount || StartServiceManager.Instance.IsStartServiceUpdateAccount)
                {
                    if (StartServiceManager.Instance.IsStartServiceUpdateAccount)
                    {
                        startServiceMailingServiceNavigationPageVM.IsUpdatingMailingAddress = true;
                    }
                    else if (StartServiceManager.Instance.IsStartServiceKeepAccount)
                    {
                        // Unlike KeepAccountTapped, this path does not require a non-empty
                        // CompleteAddress.
                        startServiceMailingServiceNavigationPageVM.IsKeepingMailingAddress = true;
                    }
                    startServiceMailingServiceNavigationPageVM.IsNextButtonEnabled = true;
                }

            }
            else
            {
                startServiceMailingServiceNavigationPageVM.IsUpdatingMailingAddress = false;
                startServiceMailingServiceNavigationPageVM.IsKeepingMailingAddress = false;
                startServiceMailingServiceNavigationPageVM.IsNextButtonEnabled = false;
            }

            // When a mailing address is stored, this block runs last and copies both flags
            // directly, false values included, so it overrides the settings above. For example,
            // keep true and update false gives IsKeepingMailingAddress true,
            // IsUpdatingMailingAddress false and Next enabled.
            if (StartServiceManager.Instance != null && StartServiceManager.Instance.MailingAddress != null)
            {
                startServiceMailingServiceNavigationPageVM.IsUpdatingMailingAddress = StartServiceManager.Instance.IsStartServiceUpdateAccount;
                startServiceMailingServiceNavigationPageVM.IsKeepingMailingAddress = StartServiceManager.Instance.IsStartServiceKeepAccount;
                startServiceMailingServiceNavigationPageVM.IsNextButtonEnabled = StartServiceManager.Instance.IsStartServiceKeepAccount || StartServiceManager.Instance.IsStartServiceUpdateAccount;
            }
        }

        /// <summary>
        /// Also called from the constructor. It sets the update flag without any address check.
        /// </summary>
        private void OnUpdateAccount(object sender, EventArgs e)
        {
            this.UpdateStatesWhenUpdateAddressOpted();
        }

        private void KeepAccountTapped(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(startServiceMailingServiceNavigationPageVM.CompleteAddress))
            {
                this.UpdateStatesWhenKeepAddressOpted();
            }
        }

        private void UpdateStatesWhenKeepAddressOpted()
        {
            // Only the keep flag is set; an update flag set earlier is not cleared.
            this.startServiceMailingServiceNavigationPageVM.IsKeepingMailingAddress = true;
        }

        private void UpdateStatesWhenUpdateAddressOpted()
        {
            // Only the update flag is set; a keep flag set earlier is not cleared.
            this.startServiceMailingServiceNavigationPageVM.IsUpdatingMailingAddress = true;
        }
    }
}
