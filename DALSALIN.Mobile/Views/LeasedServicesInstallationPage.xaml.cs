/*
 * Code-behind for a page bound to the installation view model taken from App.Locator, which
 * reloads premise installations on appearing when the stored premise differs from the service
 * address premise. A bindable property mirrors the view model's CanHideBackButton: when it becomes
 * true the navigation back button is removed, and while it stays true the hardware back press is
 * swallowed.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// Page to select leased Services
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeasedServicesInstallationPage
    {
        private readonly LeasedServicesInstallationViewModel leasedServicesInstallationViewModel;
        /// <summary>
        /// Defaults to false. The change callback acts only on true, so setting it back to false
        /// does not restore the navigation back button.
        /// </summary>
        public static readonly BindableProperty CanHideOrDisableBackButtonProperty = BindableProperty.Create(nameof(CanHideOrDisableBackButton), typeof(bool), typeof(LeasedServicesInstallationPage), false, BindingMode.Default, null, OnBackButtonVisibilityUpdate);
        public bool CanHideOrDisableBackButton
        {
            get { return (bool)GetValue(CanHideOrDisableBackButtonProperty); }
            set { SetValue(CanHideOrDisableBackButtonProperty, value); }
        }
        public LeasedServicesInstallationPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            leasedServicesInstallationViewModel = App.Locator.LeasedServicesInstallationViewModel;
            BindingContext = leasedServicesInstallationViewModel;
            // These flags are reset on the view model before the binding below first reads
            // CanHideBackButton.
            leasedServicesInstallationViewModel.CanEnableSubmitButton = true;
            leasedServicesInstallationViewModel.CanHideBackButton = false;

            // The binding path resolves against the BindingContext assigned above, so this must
            // come after that assignment.
            SetBinding(CanHideOrDisableBackButtonProperty, new Binding(nameof(leasedServicesInstallationViewModel.CanHideBackButton)));
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The address PremiseId is converted to long before comparing. For example, details
            // 100 against address 200 triggers a reload, while equal ids skip it.
            if (StartServiceManager.Instance.PremiseDetails.PremiseId != Convert.ToInt64(StartServiceManager.Instance.ServiceAddress.PremiseId))
            {

                await leasedServicesInstallationViewModel.GetPremiseInstallations();

            }
            leasedServicesInstallationViewModel.IsApplicationResumed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if(CanHideOrDisableBackButton)
            {
                // Returning true marks the press as handled, so no back navigation occurs.
                return true;
            }
            else
            {
                // system will handle the normal back operation
                return base.OnBackButtonPressed();
            }
        }

        private static void OnBackButtonVisibilityUpdate(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                if ((bool)newValue)
                {
                    if (bindable is LeasedServicesInstallationPage element)
                    {
                        NavigationPage.SetHasBackButton(element, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the cast or the navigation call are logged here and not rethrown.
                App.Telemetry.Error(ex, typeof(LeasedServicesInstallationPage), nameof(OnBackButtonVisibilityUpdate));
            }
        }
    }
}
