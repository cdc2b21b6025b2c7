/*
 * Confirmation page shown after a service start is cancelled. It binds to a view model taken from
 * the app's locator, and each time it appears it removes the cancel page from the navigation
 * stack, so going back skips that page. Errors are sent to telemetry instead of being thrown.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CanelStartServiceConfirmationPage : BaseContentPage
    {
        private CanelStartServiceConfirmationViewModel cancelStartServiceConfirmationViewModel;
        public CanelStartServiceConfirmationPage()
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = DALSALIN.Mobile.Enums.NavigationBarIconType.MyAccount;
                this.cancelStartServiceConfirmationViewModel = App.Locator.CanelStartServiceConfirmationViewModel;
                BindingContext = cancelStartServiceConfirmationViewModel;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), ".ctor");
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                var navService = (Services.NavigationService)App.Locator.Navigation;
                // First throws if no page of that type is on the stack, and the catch below logs
                // that. This happens on any later appearance, because the page was already removed
                // the first time.
                var removePage = navService.NavigationPage.Navigation.NavigationStack.First(q => q.GetType().Equals(navService.GetTypeFromKey("CancelStartServicePage")));

                this.Navigation.RemovePage(removePage);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "OnAppearing");
            }
        }
    }
}
