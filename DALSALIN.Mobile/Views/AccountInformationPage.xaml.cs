/*
 * Code-behind for the account information screen: it binds to the AccountInformationViewModel from
 * App.Locator, attaches entry behaviors when the page appears, removes them when it disappears,
 * and switches the mailing ZIP keyboard whenever the view model raises its keyboard event. Address
 * suggestions are shown in a validated list and a non-validated list. Tapping a row restores the
 * previous row's look, highlights the new one and hands its FormattedMailingAddress to the view
 * model as the selected address. When the page is built with a non-null ManagePremises, it scrolls
 * to the mailing address frame once, after that frame first reports a size.
 */
using System;
using System.Linq;
using DALSALIN.Mobile.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// AccountInformation Logic parts goes here
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountInformationPage : BaseContentPage
    {
        /// <summary>
        /// Assigned in InitialzeAccountInformationViewModel and also set as the BindingContext, so
        /// XAML bindings and this code-behind work on the same object.
        /// </summary>
        private ViewModels.AccountInformationViewModel accountInfoViewModel;
        /// <summary>
        /// StackLayout of the last tapped address row, null until the first tap; PerformUIUpdates
        /// and ValidateClickedHandler restore its normal look before highlighting another row or
        /// starting validation.
        /// </summary>
        private StackLayout previousCell;

        #region Constructors
        public AccountInformationPage()
        {
            InitializeComponent();
            InitialzeAccountInformationViewModel();

        }

        /// <summary>
        /// Only a non-null managePremises turns on the one-time scroll to the mailing address;
        /// otherwise this builds the same page as the parameterless constructor.
        /// </summary>
        public AccountInformationPage(Models.ManagePremises managePremises)
        {
            InitializeComponent();
            InitialzeAccountInformationViewModel();

            if (managePremises != null)
            {
                // The frame's Y is only meaningful after layout, so the scroll waits for the
                // frame's first SizeChanged instead of running here.
                this.frmMailingAddress.SizeChanged += MailingAddressSizeChanged;
            }
        }
        #endregion

        #region Life Cycle
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Removing before adding keeps exactly one subscription, even though OnAppearing can
            // run many times for the same page instance.
            this.accountInfoViewModel.ZipCodeKeyboardChangeEventHandler -= ChangeKeyboardForZipCode;
            this.accountInfoViewModel.ZipCodeKeyboardChangeEventHandler += ChangeKeyboardForZipCode;

            if (this.emailEntry.Behaviors.Count == 0)//For multiple clicking on contact info page.
            {
                this.emailEntry.Behaviors.Add(this.emailTextChangedBahevior);
            }
            // Only the landline entry's count is checked, and its branch also attaches the mobile
            // and work behaviors, so these three entries are filled together; RemoveBehaviors
            // empties them on disappearing so this branch runs again next time.
            if (this.landLinePhoneNumberEntry.Behaviors.Count == 0)//For multiple clicking on contact info page.
            {
                this.landLinePhoneNumberEntry.Behaviors.Add(this.landlineNumberTextChangedBehavior);
                this.landLinePhoneNumberEntry.Behaviors.Add(this.landlineNumberFormatBehavior);
                this.mobilePhoneNumberEntry.Behaviors.Add(this.cellNumberTextChangedBehavior);
                this.mobilePhoneNumberEntry.Behaviors.Add(this.cellNumberFormatBehavior);
                this.workPhoneNumberEntry.Behaviors.Add(this.workNumberTextChangedBehavior);
                this.workPhoneNumberEntry.Behaviors.Add(this.workNumberFormatBehavior);
            }
            await this.accountInfoViewModel.OnAppearingAsync();

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing first makes the Count checks in OnAppearing pass on the next appearance, so
            // each behavior is attached once rather than piling up.
            RemoveBehaviors();
            this.accountInfoViewModel.ZipCodeKeyboardChangeEventHandler -= ChangeKeyboardForZipCode;
            await this.accountInfoViewModel.OnDisappearingAsync();
        }

        /// <summary>
        /// Remove all behavior from pages for avoid multiple clicking in ui
        /// </summary>
        private void RemoveBehaviors()
        {
            this.emailEntry.Behaviors.Clear();
            this.landLinePhoneNumberEntry.Behaviors.Clear();
            this.mobilePhoneNumberEntry.Behaviors.Clear();
            this.workPhoneNumberEntry.Behaviors.Clear();
        }
        #endregion

        #region Privates
        private async void ScrollToMailingAddress()
        {
            // The target offset is the scroll view's own Y plus the frame's Y, scrolled with
            // animation.
            await this.scAccountInformationView.ScrollToAsync(0, scAccountInformationView.Y + frmMailingAddress.Y, true);
        }

        private void MailingAddressSizeChanged(object sender, EventArgs e)
        {
            // Unsubscribing before scrolling limits this to the first size change; later resizes
            // leave the scroll position where the user put it.
            this.frmMailingAddress.SizeChanged -= MailingAddressSizeChanged;
            ScrollToMailingAddress();
        }

        /// <summary>
        /// Create and instance for AccountInformationViewModel
        /// </summary>
        private void InitialzeAccountInformationViewModel()
        {
            CurrentNavIcon = NavigationBarIconType.MyAccount;
			this.accountInfoViewModel = App.Locator.AccountInformationViewModel;
			// Starts true; CustomSwitch_Toggled ignores the switch being turned on while this flag
			// is true.
			this.accountInfoViewModel.IsActivityInProgress = true;
            this.BindingContext = accountInfoViewModel;
            accountInfoViewModel.IsValidatedMailingAddressVisible = false;
            validatedAddressListView.ItemTemplate = ValidatedAddressTemplate;
            nonValidatedAddressListView.ItemTemplate = NonValidatedAddressTemplate;
        }

        /// <summary>
        /// Change keyboard type i.e. Numeric ot Text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeKeyboardForZipCode(object sender, string e)
        {
            // The comparison is exact and case-sensitive: any value other than "Numeric" gives the
            // default keyboard.
            if (e.Equals("Numeric"))
            {
                this.entZipCodeMailingAddress.Keyboard = Keyboard.Numeric;
            }
            else
            {
                this.entZipCodeMailingAddress.Keyboard = Keyboard.Default;
            }
        }

        private void ValidatedAddressSelected(object sender, EventArgs e)
        {
            PerformUIUpdates(sender);
        }

        private async void NonValidatedAddressSelected(object sender, EventArgs e)
        {
            PerformUIUpdates(sender);
            // The address is still selected and highlighted first; the warning dialog is shown
            // afterwards.
            await accountInfoViewModel.ShowAlertDialog("The address entered cannot be verified by USPS. Mail from DALSALIN may not be delivered as expected.", "Please Note");

        }

        private void PerformUIUpdates(object eventRaiser)
        {
            try
            {
                // Undo the previous highlight: transparent background, and its first Label child
                // back to normal weight and DefaultTextColor.
                if (previousCell != null)
                {
                    previousCell.BackgroundColor = Color.Transparent;
                    // GetType() == typeof(Label) matches only plain Label instances, so a child of
                    // a Label subclass is not restyled.
                    if (previousCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) is Label previous)
                    {
                        previous.FontAttributes = FontAttributes.None;
                        previous.TextColor = (Color)this.Resources["DefaultTextColor"];

                    }

                }
                var selectedViewStackLayout = eventRaiser as StackLayout;

                selectedViewStackLayout.BackgroundColor = (Color)this.Resources["AddressSelectedBackgroundColor"];


                if (selectedViewStackLayout.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) is Label label)
                {
                    label.FontAttributes = FontAttributes.Bold;
                    label.TextColor = (Color)this.Resources["AddressSelecctedTextColor"];
                }

                // Remembered so the next selection or validation can undo this highlight.
                previousCell = selectedViewStackLayout;



                // The update action is enabled before the address check; SelectedAddress changes
                // only when the row's parent has a FormattedMailingAddress as its BindingContext.
                this.accountInfoViewModel.CanEnableUpdateMailingAddress = true;
                if (selectedViewStackLayout.Parent.BindingContext is Models.FormattedMailingAddress formattedMailingAddress)
                {
                    this.accountInfoViewModel.SelectedAddress = formattedMailingAddress;
                }
            }
            catch(Exception e)
            {
				// Errors are logged to telemetry and not rethrown, so a failed highlight leaves
				// the page usable.
				App.Telemetry.Error(e, GetType(), nameof(PerformUIUpdates));
            }
        }

        /// <summary>
        /// ValidateCommand runs after the highlight reset, even when that reset threw and was
        /// logged; previousCell keeps its reference.
        /// </summary>
        private void ValidateClickedHandler(object sender, EventArgs arg)
        {
            try
            {
                if (previousCell != null)
                {
                    previousCell.BackgroundColor = Color.Transparent;
                    if (previousCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) is Label previous)
                    {
                        previous.FontAttributes = FontAttributes.None;
                        previous.TextColor = (Color)this.Resources["DefaultTextColor"];
                    }
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(ValidateClickedHandler));
            }
            this.accountInfoViewModel.ValidateCommand.Execute(null);
        }
        #endregion


        /// <summary>
        /// Fingerprint re-authentication functionality
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private async void CustomSwitch_Toggled(object sender, ToggledEventArgs e)
		{
			// Only turning the switch on starts authentication, and not while IsActivityInProgress
			// is true.
			if (e.Value && !this.accountInfoViewModel.IsActivityInProgress)
			{
				await this.accountInfoViewModel.DoBiometricAuthenticationAsync();
            }
		}
	}
}
