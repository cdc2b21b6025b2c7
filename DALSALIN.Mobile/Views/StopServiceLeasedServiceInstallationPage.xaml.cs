/*
 * Page that binds to a view model from the app locator and, each time it appears, has the view
 * model fill the premise's installations and then run its async appearing work.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceLeasedServiceInstallationPage : BaseContentPage
    {
        private StopServiceLeasedServiceInstallationViewModel stopServiceLeasedServiceInstallationViewModel;
        public StopServiceLeasedServiceInstallationPage()
        {
            try
            {
                InitializeComponent();

                CurrentNavIcon = NavigationBarIconType.MyAccount;

                stopServiceLeasedServiceInstallationViewModel = App.Locator.StopServiceLeasedServiceInstallationViewModel;

                BindingContext = stopServiceLeasedServiceInstallationViewModel;
            }
            catch (Exception ex)
            {
                // Any failure while building the page goes to telemetry and is swallowed, so the
                // page is still created.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs synchronously, so it finishes before the async appearing work starts.
            stopServiceLeasedServiceInstallationViewModel.PopulateInstallationsAtPremise();

            await stopServiceLeasedServiceInstallationViewModel.OnAppearingAsync();
        }
    }
}
