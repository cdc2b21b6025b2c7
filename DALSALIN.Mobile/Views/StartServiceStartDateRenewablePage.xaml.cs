/*
 * Shows a renewable-energy start-date step bound to a view model taken from App.Locator, clearing
 * the date and form validity each time the page appears. A terms-and-conditions popup overlay
 * reports its buttons through two events, and the page turns each answer into an acceptance flag
 * on the view model for carbon balance or for green power and solar. The handlers are attached on
 * appearing, after being removed first, and detached on disappearing, so a page that appears many
 * times keeps one subscription per event.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartServiceStartDateRenewablePage : BaseContentPage
    {
        #region private variables
        /// <summary>
        /// Comes from App.Locator rather than being created here, so its state can outlive this
        /// page, which is why OnAppearing resets the date and validity.
        /// </summary>
        StartServiceStartDateRenewableViewModel startServiceStartDateRenewableViewModel;
        #endregion

        #region Ctors
        public StartServiceStartDateRenewablePage()
        {
            try
            {
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                startServiceStartDateRenewableViewModel = App.Locator.StartServiceDateRenewableViewModel;
                // Hidden before binding so the page never opens with the popup already shown.
                startServiceStartDateRenewableViewModel.CanVisisbleTermsAndConditionsPopup = false;
                // Set before InitializeComponent so the bindings created from the XAML find the
                // view model straight away.
                BindingContext = startServiceStartDateRenewableViewModel;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        #endregion

        #region Overridden methods
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // The load is awaited before the reset so the cleared date and the invalid form
                // are what the user sees after loading.
                await startServiceStartDateRenewableViewModel.OnLoadAsync();
                startServiceStartDateRenewableViewModel.VerifiedStartDate.Value = string.Empty;
                startServiceStartDateRenewableViewModel.IsFormValid = false;
                startServiceStartDateRenewableViewModel.SetDefaultDate();
                // Removing first keeps a single subscription when OnAppearing runs again, and
                // removing a handler that was never added does nothing.
                termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
                termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
                termsAndConditionsPopupOverlay.PostiveButtonEventHandler += TermsAndConditionsPostiveButtonHandler;
                termsAndConditionsPopupOverlay.NegativeButtonEventHandler += TermsAndConditionsNegativeButtonHandler;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OnAppearing));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            startServiceStartDateRenewableViewModel.CanVisisbleTermsAndConditionsPopup = false;
            // Detached so the overlay cannot call back into the view model while the page is off
            // screen.
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
        }

        #endregion

        #region Event Handlers
        void TermsAndConditionsPostiveButtonHandler(object sender, TermsAndConditionsEventArgs args)
        {
            // The popup is hidden for every answer, including types with no case below.
            startServiceStartDateRenewableViewModel.CanVisisbleTermsAndConditionsPopup = false;
            switch (args.TCType)
            {
                case TermsAndConditionsType.CarbonBalance:
                    // Acceptance counts only when a purchase amount was chosen; with an empty
                    // amount IsCarbonTC keeps its old value.
                    if (!string.IsNullOrEmpty(startServiceStartDateRenewableViewModel.SelectedPurchaseAmountForCarbonBalance))
                    {
                        startServiceStartDateRenewableViewModel.IsCarbonTC = true;
                    }
                    break;
                case TermsAndConditionsType.GreenPowerAndSolar:
                    // Either amount is enough: an empty green amount with a solar amount of "10"
                    // still sets the flag.
                    if (!string.IsNullOrEmpty(startServiceStartDateRenewableViewModel.SelectedPurchaseAmountForGreenPower) || !string.IsNullOrEmpty(startServiceStartDateRenewableViewModel.SelectedPurchaseAmountForSolarPower))
                    {
                        startServiceStartDateRenewableViewModel.IsGreenSolarHouseTC = true;
                    }
                    break;
            }
        }

        void TermsAndConditionsNegativeButtonHandler(object sender, TermsAndConditionsEventArgs args)
        {
            startServiceStartDateRenewableViewModel.CanVisisbleTermsAndConditionsPopup = false;
            switch (args.TCType)
            {
                case TermsAndConditionsType.CarbonBalance:
                    // Declining clears the flag whether or not an amount was chosen.
                    startServiceStartDateRenewableViewModel.IsCarbonTC = false;
                    break;
                case TermsAndConditionsType.GreenPowerAndSolar:
                    startServiceStartDateRenewableViewModel.IsGreenSolarHouseTC = false;
                    break;
            }
        }
        #endregion
    }
}
