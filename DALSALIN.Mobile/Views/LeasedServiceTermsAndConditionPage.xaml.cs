/*
 * Shows the leased-service terms and conditions page, bound to a shared view model from the app
 * locator and filled with the leased-services screen data. A popup overlay's positive and negative
 * buttons close the popup and record whether the terms were accepted. A bindable property bound to
 * the view model's CanHideBackButton hides the navigation back button and blocks the hardware back
 * press while it is true.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DALSALIN.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LeasedServiceTermsAndConditionPage : BaseContentPage
    {
        /// <summary>
        /// Defaults to false; the change callback acts only when the new value is true, removing
        /// the navigation bar back button.
        /// </summary>
        public static readonly BindableProperty CanHideOrDisableBackButtonProperty =
            BindableProperty.Create(nameof(CanHideOrDisableBackButton),
                                        typeof(bool),
                                        typeof(LeasedServiceTermsAndConditionPage), false, BindingMode.Default,
                                         propertyChanged: OnBackButtonVisibilityUpdate);

        public bool CanHideOrDisableBackButton
        {
            get
            {
                return (bool)GetValue(CanHideOrDisableBackButtonProperty);
            }
            set
            {
                SetValue(CanHideOrDisableBackButtonProperty, value);
            }
        }
        ViewModels.LeasedServiceTermsAndConditionViewModel leasedServiceTermsAndConditionViewModel;

        public LeasedServiceTermsAndConditionPage()
        {
            InitializeComponent();
            CurrentNavIcon = Enums.NavigationBarIconType.MyAccount;
            leasedServiceTermsAndConditionViewModel = App.Locator.LeasedServiceTermsAndConditionViewModel;
            BindingContext = leasedServiceTermsAndConditionViewModel;
            // The flags below are set after this call, so their values override anything the
            // initialization gave them.
            leasedServiceTermsAndConditionViewModel.InitializeWithData(Utilities.StartServiceManager.Instance.LeasedServicesScreenData);
            leasedServiceTermsAndConditionViewModel.CanEnableSubmitButton = true;
            // Declare these settings befor Set Binding of CanHideOrDisableBackButton.
            // And if below settings are internally set true, Back Button would become invisible.
            leasedServiceTermsAndConditionViewModel.CanHideBackButton = false;
            leasedServiceTermsAndConditionViewModel.CanVisibleTermsAndConditionsPopup = false;
            // Binds to CanHideBackButton on the BindingContext, so later view model changes run
            // OnBackButtonVisibilityUpdate through the property.
            SetBinding(CanHideOrDisableBackButtonProperty, new Binding("CanHideBackButton"));
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps one subscription per handler when the page appears
            // repeatedly; removing a handler that was never attached does nothing.
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler += TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler += TermsAndConditionsNegativeButtonHandler;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaching while the page is hidden stops the overlay from calling into this page's
            // view model.
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so the page stays on the
            // navigation stack.
            if (CanHideOrDisableBackButton)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private void TermsAndConditionsPostiveButtonHandler(Object sender, EventArgs args)
        {
            leasedServiceTermsAndConditionViewModel.CanVisibleTermsAndConditionsPopup = false;
            // Accepting closes the popup and marks the terms as accepted on the current lease and
            // charge data.
            leasedServiceTermsAndConditionViewModel.TypeOfLeaseAndCharge.IsTermsAndConditionsAccepted = true;
        }

        private void TermsAndConditionsNegativeButtonHandler(Object sender, EventArgs args)
        {
            leasedServiceTermsAndConditionViewModel.CanVisibleTermsAndConditionsPopup = false;
            // Declining also closes the popup but records the terms as not accepted.
            leasedServiceTermsAndConditionViewModel.TypeOfLeaseAndCharge.IsTermsAndConditionsAccepted = false;
        }

        private static void OnBackButtonVisibilityUpdate(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                // A false value is ignored here, so this callback only ever hides the back button.
                if ((bool)newValue)
                {
                    var termsAndConditionPage = bindable as LeasedServiceTermsAndConditionPage;
                    if (termsAndConditionPage != null)
                    {
                        NavigationPage.SetHasBackButton(termsAndConditionPage, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged to telemetry and not rethrown, so a failure here does not
                // crash the property change.
                App.Telemetry.Error(ex, typeof(LeasedServiceTermsAndConditionPage),nameof(OnBackButtonVisibilityUpdate));
            }
        }
    }
}
