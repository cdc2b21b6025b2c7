/*
 * Drives the start-service account additions page: the constructor sets the contacts list template
 * and binds the view model. OnAppearing and OnDisappearing form a pair that attaches and then
 * removes the switch bindings, the popup handlers and the input behaviors. Each appearance
 * therefore works with one set of each. Answers from the terms-and-conditions popup decide the SMS
 * and e-bill options: accepting records a local timestamp or checks the billing preference.
 * Declining, or leaving the page while the popup is showing, switches the option off.
 */
using System;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Controls;
using Xamarin.Forms;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceAccountAdditionsPage : BaseContentPage
    {
        #region Declaration
        /// <summary>
        /// View model from App.Locator; every lifecycle step and popup handler below reads or
        /// writes it.
        /// </summary>
        private StartServiceAccountAdditionsViewModel ssAccAdditionVm;

        #endregion
       
        #region Constructor

        public StartServiceAccountAdditionsPage()
        {
            try
            {
                InitializeComponent();
                // LoadDataTemplate builds a new template that wires each row's Remove tap to the
                // view model.
                addedContactsList.ItemTemplate = LoadDataTemplate;
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                
                ssAccAdditionVm = App.Locator.StartServiceAccountAdditionsViewModel;
                BindingContext = ssAccAdditionVm;
            }
            catch (Exception ex)
            {
                string Message = ex.Message;
            }
        }
        #endregion

        #region Page LifeCycle

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps a repeated appearance from stacking a second binding;
            // the -= before += on the popup handlers serves the same purpose.
            RemoveBindings();
            AddBindings();
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler += TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler += TermsAndConditionsNegativeButtonHandler;

            // Behaviors are added only to a control that has none, and OnDisappearing clears them,
            // so each appearance attaches one copy. The email and phone number entries get two
            // behaviors each, added together.
            if (this.FirstNameEntry.Behaviors.Count == 0)
            {
                this.FirstNameEntry.Behaviors.Add(FirstNameTextChangedBehavior);
            }
            if (this.LastNameEntry.Behaviors.Count == 0)
            {
                this.LastNameEntry.Behaviors.Add(LastNameTextChangedBehavior);
            }
            if (this.EmailEntry.Behaviors.Count == 0)
            {
                this.EmailEntry.Behaviors.Add(EmailTextChangedBehavior);
                this.EmailEntry.Behaviors.Add(EmailUnfocusedBehavior);
            }
            if (this.ConfirmEmailEntry.Behaviors.Count == 0)
            {
                this.ConfirmEmailEntry.Behaviors.Add(ConfirmEmailTextChangedBehaviour);
            }
            if (this.phoneTypePicker.Behaviors.Count == 0)
            {
                this.phoneTypePicker.Behaviors.Add(phoneTypeUnfocusedBehaviour);
            }
            if (this.phoneNumberEntry.Behaviors.Count == 0)
            {
                this.phoneNumberEntry.Behaviors.Add(phoneNumberTextChangedBehaviour);
                this.phoneNumberEntry.Behaviors.Add(PhoneNumberFormatBehavior);
            }
            if (this.PhoneNumExtnEntry.Behaviors.Count == 0)
            {
                this.PhoneNumExtnEntry.Behaviors.Add(PhoneNumExtnTextChangedBehaviour);
            }
            if (this.RelationshipEntry.Behaviors.Count == 0)
            {
                this.RelationshipEntry.Behaviors.Add(RelationshipUnfocusedBehaviour);
            }

           ssAccAdditionVm.CheckIsElectricReconnectMeterAccess();
            // Not awaited, so OnAppearing carries on while the scroll runs; passing false makes
            // the view jump to finalStep without animation.
            scrollView.ScrollToAsync(finalStep, ScrollToPosition.Start, false);
            ssAccAdditionVm.IsApplicationResumed();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving while the popup is open counts as declining: the same resets as the negative
            // handler run, so an unanswered SMS or e-bill prompt does not stay switched on.
            if (ssAccAdditionVm.IsTermsAndConditionPopUpVisible)
            {
                ssAccAdditionVm.IsTermsAndConditionPopUpVisible = false;
                switch (ssAccAdditionVm.CurrentTermsAndConditionsType)
                {
                    case TermsAndConditionsType.StartServiceTextSMS:
                        ssAccAdditionVm.AccountsServiceSMSTermsAcceptedDate = string.Empty;
                        ssAccAdditionVm.SMSAccountService = false;                       
                        break;
                    case TermsAndConditionsType.StartServiceEbill:
                        ssAccAdditionVm.IsEbillingSelected = false;
                        break;
                }
            }
            // Detaching keeps popup events from reaching the page while it is hidden and matches
            // the re-attach in OnAppearing.
            termsAndConditionsPopupOverlay.PostiveButtonEventHandler -= TermsAndConditionsPostiveButtonHandler;
            termsAndConditionsPopupOverlay.NegativeButtonEventHandler -= TermsAndConditionsNegativeButtonHandler;
            RemoveBindings();
            // Clearing the behaviors makes the Count == 0 checks in OnAppearing pass on the next
            // appearance.
            this.FirstNameEntry.Behaviors.Clear();
            this.LastNameEntry.Behaviors.Clear();
            this.EmailEntry.Behaviors.Clear();
            this.ConfirmEmailEntry.Behaviors.Clear();
            this.phoneTypePicker.Behaviors.Clear();
            this.phoneNumberEntry.Behaviors.Clear();
            this.PhoneNumExtnEntry.Behaviors.Clear();
            this.RelationshipEntry.Behaviors.Clear();
        }
        private void AddBindings()
        {
            // TwoWay lets a toggle write SMSAccountService or IsEbillingSelected back to the view
            // model, which is how switching an option on reaches it.
            SMSAccountServiceSwitch.SetBinding(Switch.IsToggledProperty, new Binding("SMSAccountService", BindingMode.TwoWay));
            ebillSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsEbillingSelected", BindingMode.TwoWay));
        }

        private void RemoveBindings()
        {
            // A failed RemoveBinding is logged to telemetry and not rethrown, so appearing and
            // disappearing carry on.
            try
            {
                this.SMSAccountServiceSwitch.RemoveBinding(Switch.IsToggledProperty);
                this.ebillSwitch.RemoveBinding(Switch.IsToggledProperty);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(RemoveBindings));
            }
           
        }

        #endregion

        #region TermsAndCondition Button Handlers
        private void TermsAndConditionsPostiveButtonHandler(object sender, TermsAndConditionsEventArgs args)
        {
            this.ssAccAdditionVm.IsTermsAndConditionPopUpVisible = false;
            switch (args.TCType)
            {
                case TermsAndConditionsType.StartServiceTextSMS:
                    // The zzz specifier adds the local UTC offset as sign, hours and minutes, so
                    // the stored acceptance time carries its time zone.
                    this.ssAccAdditionVm.AccountsServiceSMSTermsAcceptedDate = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    break;
                case TermsAndConditionsType.StartServiceEbill:
                    // Accepting e-billing leaves IsEbillingSelected as toggled and passes its
                    // property name to CheckStatusOfBillingPreference.
                    this.ssAccAdditionVm.CheckStatusOfBillingPreference("IsEbillingSelected");
                    break;
            }
        }
        private void TermsAndConditionsNegativeButtonHandler(object sender, TermsAndConditionsEventArgs args)
        {
            this.ssAccAdditionVm.IsTermsAndConditionPopUpVisible = false;
            switch (args.TCType)
            {
                case TermsAndConditionsType.StartServiceTextSMS:
                    // Declining SMS clears the recorded acceptance time as well as the switch, so
                    // no acceptance time stays behind with the option off.
                    this.ssAccAdditionVm.AccountsServiceSMSTermsAcceptedDate = string.Empty;
                    this.ssAccAdditionVm.SMSAccountService = false;                   
                    break;
                case TermsAndConditionsType.StartServiceEbill:
                    this.ssAccAdditionVm.IsEbillingSelected = false;
                    break;
            }
        }
        #endregion
    }
}
