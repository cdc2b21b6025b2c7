/*
 * Code-behind for a notification-preferences page that binds its switches two-way to a view model
 * from App.Locator and drives a terms-and-conditions popup overlay whose positive and negative
 * buttons confirm or roll back a pending preference change. OnAppearing subscribes the overlay
 * handlers, reattaches the bindings, awaits the view model's appearing logic, hides
 * feature-toggled sections and then runs its initializer. OnDisappearing undoes the subscriptions
 * and bindings before awaiting the view model's disappearing logic. Both lifecycle methods do
 * nothing else while the overlay reports a clicked hyperlink. The handlers decide which switch
 * group to act on from the view model's CurrentPreferenceType and WhichTermsAndConditions.
 */
using GalaSoft.MvvmLight;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.FeatureToggle;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : BaseContentPage
    {
        /// <summary>
        /// This instance is also the BindingContext, and the popup handlers read and write it
        /// directly rather than through bindings.
        /// </summary>
        NotificationsViewModel notificationsViewModel;
        public NotificationsPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            notificationsViewModel = App.Locator.NotificationsViewModel;
            BindingContext = notificationsViewModel;
        }

        /// <summary>
        /// This is async void, and unlike OnDisappearing nothing here catches exceptions from the
        /// awaited view model calls.
        /// </summary>
        protected override async void OnAppearing()
        {
            // When the overlay's hyperlink was clicked, the page reappears after the linked
            // content closes, so the flag is cleared and all reloading is skipped, including
            // base.OnAppearing. Popup and toggle state are left as they were.
            if (termsAndConditionsPopupOverlay.IsHyperLinkClicked)
            {
                termsAndConditionsPopupOverlay.IsHyperLinkClicked = false;
            }
            else
            {
                base.OnAppearing();
                // Unsubscribing before subscribing keeps repeated appearances from attaching a
                // second copy of each handler.
                termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
                termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
                termsAndConditionsPopupOverlay.PostiveButtonEventHandler += TermsAndConditionsPostiveButtonHandler;
                termsAndConditionsPopupOverlay.NegativeButtonEventHandler += TermsAndConditionsNegativeButtonHandler;
                // OnDisappearing strips these bindings, so they are reattached here before
                // OnAppearingAsync, letting values loaded there reach the switches.
                RemoveCustomeBindings();
                AddCustomeBindings();
                await notificationsViewModel.OnAppearingAsync();
                // Feature flags can only hide a section and its separator here; when a flag is
                // enabled the visibility from the XAML is left unchanged.
                if (!Features.UsageAlerts.Enabled)
                {
                    grdBillingAlertPrefs.IsVisible = false;
                    boxBillingAlertSeparator.IsVisible = false;
                }
                if (!Features.BillDueReminderNotification.Enabled)
                {
                    gridBillDueRedminderPreferences.IsVisible = false;
                    boxBillDueRedminderPreferencesSeparator.IsVisible = false;
                }
                // Runs last, after bindings, handlers and section visibility are in place.
                await notificationsViewModel.OnLoadInitializerAsync(false);
            }
        }
        /// <summary>
        /// Skipped while the hyperlink flag is set, so leaving for the linked content keeps
        /// handlers and bindings attached. The flag itself is reset only in OnAppearing.
        /// </summary>
        protected override async void OnDisappearing()
        {
            if (!termsAndConditionsPopupOverlay.IsHyperLinkClicked)
            {
                base.OnDisappearing();
                termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
                termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
                // Removing the bindings first means whatever OnDisappearingAsync changes in the
                // view model no longer flows into the switches.
                RemoveCustomeBindings();
                try
                {
                    await notificationsViewModel.OnDisappearingAsync();
                }
                catch (Exception exc)
                {
                    // The exception is logged and swallowed, because an async void method has no
                    // caller to pass it to.
                    App.Telemetry.Error(exc, GetType(), nameof(OnDisappearing));
                }
            }
        }
        #region Commands

        /// <summary>
        /// Each switch's IsToggled, and for the four Dnd switches also IsEnabled, resolves against
        /// the BindingContext by property name. The billing-alert switches bind to the Usg
        /// properties and the Bdrn switches to the Bdrn properties.
        /// </summary>
        void AddCustomeBindings()
        {
            swUnEmail.SetBinding(Switch.IsToggledProperty, new Binding("IsUnEmailToggled", BindingMode.TwoWay));
            swUnSms.SetBinding(Switch.IsToggledProperty, new Binding("IsUnSmsToggled", BindingMode.TwoWay));
            swUnCall.SetBinding(Switch.IsToggledProperty, new Binding("IsUnCallToggled", BindingMode.TwoWay));
            swUnPush.SetBinding(Switch.IsToggledProperty, new Binding("IsUnPushToggled", BindingMode.TwoWay));
            swUnDnd.SetBinding(Switch.IsToggledProperty, new Binding("IsUnDndToggled", BindingMode.TwoWay));
            swUnDnd.SetBinding(Switch.IsEnabledProperty, new Binding("IsUnDndEnabled", BindingMode.TwoWay));
            swAccSms.SetBinding(Switch.IsToggledProperty, new Binding("IsAccSmsToggled", BindingMode.TwoWay));
            swAccPush.SetBinding(Switch.IsToggledProperty, new Binding("IsAccPushToggled", BindingMode.TwoWay));
            swAccDnd.SetBinding(Switch.IsToggledProperty, new Binding("IsAccDndToggled", BindingMode.TwoWay));
            swAccDnd.SetBinding(Switch.IsEnabledProperty, new Binding("IsAccDndEnabled", BindingMode.TwoWay));
            swPromoEmail.SetBinding(Switch.IsToggledProperty, new Binding("IsPromoEmailToggled", BindingMode.TwoWay));

            swBillingAlertEmail.SetBinding(Switch.IsToggledProperty, new Binding("IsUsgEmailToggled", BindingMode.TwoWay));
            swBillingAlertSms.SetBinding(Switch.IsToggledProperty, new Binding("IsUsgSmsToggled", BindingMode.TwoWay));
            swBillingAlertDnd.SetBinding(Switch.IsToggledProperty, new Binding("IsUsgDndToggled", BindingMode.TwoWay));
            swBillingAlertDnd.SetBinding(Switch.IsEnabledProperty, new Binding("IsUsgDndEnabled", BindingMode.TwoWay));
            swBdrnEmail.SetBinding(Switch.IsToggledProperty, new Binding("IsBdrnEmailToggled", BindingMode.TwoWay));
            swBdrnSms.SetBinding(Switch.IsToggledProperty, new Binding("IsBdrnSmsToggled", BindingMode.TwoWay));
            swBdrnDnd.SetBinding(Switch.IsToggledProperty, new Binding("IsBdrnDndToggled", BindingMode.TwoWay));
            swBdrnDnd.SetBinding(Switch.IsEnabledProperty, new Binding("IsBdrnDndEnabled", BindingMode.TwoWay));
        }
        /// <summary>
        /// Clears the same properties AddCustomeBindings sets. Any exception is logged and ends the
        /// method, leaving the later bindings in place.
        /// </summary>
        void RemoveCustomeBindings()
        {
            try
            {
                swUnSms.RemoveBinding(Switch.IsToggledProperty);
                swAccSms.RemoveBinding(Switch.IsToggledProperty);
                swBillingAlertSms.RemoveBinding(Switch.IsToggledProperty);

                swUnEmail.RemoveBinding(Switch.IsToggledProperty);
                swUnCall.RemoveBinding(Switch.IsToggledProperty);
                swUnDnd.RemoveBinding(Switch.IsToggledProperty);
                swUnSms.RemoveBinding(Switch.IsToggledProperty);
                swUnPush.RemoveBinding(Switch.IsToggledProperty);
                swUnDnd.RemoveBinding(Switch.IsEnabledProperty);


                swAccPush.RemoveBinding(Switch.IsToggledProperty);
                swAccDnd.RemoveBinding(Switch.IsToggledProperty);
                swAccDnd.RemoveBinding(Switch.IsEnabledProperty);
                swAccSms.RemoveBinding(Switch.IsToggledProperty);

                swPromoEmail.RemoveBinding(Switch.IsToggledProperty);

                swBillingAlertEmail.RemoveBinding(Switch.IsToggledProperty);
                swBillingAlertDnd.RemoveBinding(Switch.IsToggledProperty);
                swBillingAlertDnd.RemoveBinding(Switch.IsEnabledProperty);
                swBillingAlertSms.RemoveBinding(Switch.IsToggledProperty);
                swBdrnEmail.RemoveBinding(Switch.IsToggledProperty);
                swBdrnSms.RemoveBinding(Switch.IsToggledProperty);
                swBdrnDnd.RemoveBinding(Switch.IsToggledProperty);
                swBdrnDnd.RemoveBinding(Switch.IsEnabledProperty);
            }
            catch (Exception exc)
            {
                App.Telemetry.Error(exc, GetType(), nameof(RemoveCustomeBindings));
            }
        }
        /// <summary>
        /// Accepting the popup enables the pending group's Dnd switch and sends the update. The
        /// interaction type stays "SMS" unless an outage preference is pending with call-me terms.
        /// For example, "UOUTAGE" with NotificationCallMe sets IsUnDndEnabled and passes "CALLME".
        /// </summary>
        async void TermsAndConditionsPostiveButtonHandler(object sender, EventArgs args)
        {
            var termsAndConditionInteractionType = "SMS";
            notificationsViewModel.CanShowTermsAndConditions = false;
            switch (notificationsViewModel.CurrentPreferenceType)
            {
                case "ACCTSERV":
                    notificationsViewModel.IsAccDndEnabled = true;
                    break;

                case "USGALT":
                    notificationsViewModel.IsUsgDndEnabled = true;
                    notificationsViewModel.ThresholdAmount.Validate();
                    // IsValid is a nullable bool, and null counts as invalid. In that case editing
                    // mode is turned on and no update is sent, although the popup has already been
                    // hidden.
                    if (notificationsViewModel.ThresholdAmount.IsValid == null || !(bool)notificationsViewModel.ThresholdAmount.IsValid)
                    {
                        notificationsViewModel.IsEditingAmount = true;
                        // Raised by hand through the MvvmLight expression overload, so listeners
                        // are told of the change regardless of how the property's setter behaves.
                        notificationsViewModel.RaisePropertyChanged(() => notificationsViewModel.IsEditingAmount);

                        return;
                    }
                    break;

                case "UOUTAGE":
                    notificationsViewModel.IsUnDndEnabled = true;
                    if (notificationsViewModel.WhichTermsAndConditions == TermsAndConditionsType.NotificationCallMe)
                    {
                        termsAndConditionInteractionType = "CALLME";
                    }
                    break;

                case "BILLING":
                    notificationsViewModel.IsBdrnDndEnabled = true;
                    break;

                default:
                    break;
            }

            // Set right before the update; CurrentPreferenceType is not cleared on this path,
            // unlike in the negative handler.
            notificationsViewModel.PreferenceUpdateCount = 1;
            await notificationsViewModel.UpdatePreferencesAsync(true, termsAndConditionInteractionType, notificationsViewModel.CurrentPreferenceType, false);
        }
        /// <summary>
        /// Declining the popup turns off the SMS switch of the pending group and disables its Dnd
        /// switch. ShouldSkipUpdatingToService is true only while those properties are written.
        /// </summary>
        void TermsAndConditionsNegativeButtonHandler(object sender, EventArgs args)
        {
            notificationsViewModel.CanShowTermsAndConditions = false;
            notificationsViewModel.ShouldSkipUpdatingToService = true;
            switch (notificationsViewModel.CurrentPreferenceType)
            {
                case "ACCTSERV":
                    notificationsViewModel.IsAccSmsToggled = false;
                    notificationsViewModel.IsAccDndEnabled = false;
                    break;

                case "USGALT":
                    notificationsViewModel.IsUsgSmsToggled = false;
                    notificationsViewModel.IsUsgDndEnabled = false;
                    break;

                case "UOUTAGE":
                    // For outages the declined terms decide which switch is reverted: SMS terms
                    // turn off SMS, any other terms turn off the call switch.
                    if (notificationsViewModel.WhichTermsAndConditions == TermsAndConditionsType.NotificationSMS)
                    {
                        notificationsViewModel.IsUnSmsToggled = false;
                    }
                    else
                    {
                        notificationsViewModel.IsUnCallToggled = false;

                    }
                    notificationsViewModel.IsUnDndEnabled = false;
                    break;
                case "BILLING":
                    notificationsViewModel.IsBdrnSmsToggled = false;
                    notificationsViewModel.IsBdrnDndEnabled = false;
                    break;

                default:
                    break;
            }

            notificationsViewModel.ShouldSkipUpdatingToService = false;
            // Clearing the pending type means a later positive press with no new selection falls
            // into the default case and only sends an update.
            notificationsViewModel.CurrentPreferenceType = string.Empty;
        }

        #endregion Commands


        #region event Handler
        /// <summary>
        /// Returning false lets the platform handle back only when the navigation stack holds
        /// exactly one page. Otherwise, including when the cast or lookup throws, true is returned
        /// and the back press is consumed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                if (((DALSALIN.Mobile.Services.NavigationService)App.Locator.Navigation).NavigationPage.Navigation.NavigationStack.Count == 1)
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                App.Telemetry.Error(exc, GetType(), nameof(OnBackButtonPressed));
            }
            return true;
        }
        #endregion        
    }
}
