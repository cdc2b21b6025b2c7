/*
 * Code-behind for the mailing address step of start service. The page shares the view model held
 * by App.Locator, which it resets on construction: it clears field validation, hides the select
 * button, and sets stop-flow and visibility flags. Taps on either address list run through
 * PerformUIUpdates. That method keeps one highlighted row across both lists and passes the tapped
 * row's address to the view model as SelectedAddress. The zip code keyboard switches on a
 * view-model event, which is subscribed in OnAppearing and removed in OnDisappearing.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartServiceMailingAddressPage : BaseContentPage
    {
        /// <summary>
        /// The row currently highlighted, in either list. It lets the next tap restore that row's
        /// plain style before the new row is highlighted.
        /// </summary>
        StackLayout previousCell;
        StartServiceMailingAddressViewModel startServiceMailingAddressViewModel;

        /// <summary>
        /// isStopFlow is copied onto the view model after the BindingContext is set.
        /// </summary>
        public StartServiceMailingAddressPage(bool isStopFlow = false)
        {
            // An exception from InitializeComponent or the template setup is caught here, so
            // construction still reaches the view model setup below.
            try
            {
                InitializeComponent();
                validatedAddressList.ItemTemplate = CreateValidatedAddressTemplate();
                enteredAddressList.ItemTemplate = CreateNonValidatedAddressTemplate();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }

            // Every field and picker starts marked valid, so the page opens with no validation
            // errors shown, whatever state the view model carries.
            App.Locator.StartServiceMailingAddressViewModel.City.IsValid = true;
            App.Locator.StartServiceMailingAddressViewModel.ZipCode.IsValid = true;
            App.Locator.StartServiceMailingAddressViewModel.Line1.IsValid = true;
            App.Locator.StartServiceMailingAddressViewModel.Line2.IsValid = true;
            App.Locator.StartServiceMailingAddressViewModel.CountrySelectedItem.IsValid = true;
            App.Locator.StartServiceMailingAddressViewModel.StateSelectedItem.IsValid = true;

            startServiceMailingAddressViewModel = App.Locator.StartServiceMailingAddressViewModel;
            startServiceMailingAddressViewModel.IsMoveFlowPopupForAllAccountsOptedDisplayed = false;
            startServiceMailingAddressViewModel.IsScreenLoading = true;
            if (StopServiceManager.StopServiceManagerInstance.Workflow == WorkflowType.Move && StopServiceManager.StopServiceManagerInstance.IsStopSuccessful && !StartServiceManager.Instance.IsInEditMode)
            {
                startServiceMailingAddressViewModel.IsValidatedMailingAddressVisible = false;
            }
            // Outside edit mode the validated address section always starts hidden. When edit mode
            // is on, the flag keeps whatever value the view model already had.
            if (!StartServiceManager.Instance.IsInEditMode)
            {
                startServiceMailingAddressViewModel.IsValidatedMailingAddressVisible = false;
            }
            BindingContext = startServiceMailingAddressViewModel;
            startServiceMailingAddressViewModel.IsStopFlow = isStopFlow;
            // The select button stays hidden until PerformUIUpdates turns it on after a row is
            // tapped.
            startServiceMailingAddressViewModel.IsSelectButtonVisible = false;
        }

        /// <summary>
        /// IsScreenLoading was set to true in the constructor and is cleared here once the page is
        /// shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            startServiceMailingAddressViewModel.IsScreenLoading = false;
            // Picker Behaviour
            if(mailingStateOutageAndroid.Behaviors.Count == 0)
            {
                mailingStateOutageAndroid.Behaviors.Add(pickSelectedStateBehvaiorandroid);
            }

            // This is paired with the removal in OnDisappearing, so every appear and disappear
            // cycle leaves exactly one subscription.
            startServiceMailingAddressViewModel.ZipCodeKeyboardChangeEventHandler += ChangeKeyboardForZipCode;

            startServiceMailingAddressViewModel.IsApplicationResumed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Remove binding when page in navigation stack
            mailingStateOutageAndroid.Behaviors.Clear();

            startServiceMailingAddressViewModel.ZipCodeKeyboardChangeEventHandler -= ChangeKeyboardForZipCode;
        }
        /// <summary>
        /// Choosing the validated address is what makes the save-for-later button visible.
        /// </summary>
        void ValidatedAddressSelected(object sender, EventArgs e)
        {
            startServiceMailingAddressViewModel.IsSaveForLaterButtonVisible = true;
            PerformUIUpdates(sender);
        }

        /// <summary>
        /// The row is highlighted and selected before the alert is awaited, so the selection stands
        /// whatever the user does with the dialog.
        /// </summary>
        async void NonValidatedAddressSelected(object sender, EventArgs e)
        {
            PerformUIUpdates(sender);

            await startServiceMailingAddressViewModel.ShowAlertDialog("The address entered cannot be verified by USPS. Mail from DALSALIN may not be delivered as expected.", "Please Note", "", null);
        }

        /// <summary>
        /// sender is the row StackLayout built by CreateAddressTemplate. The method restyles the
        /// old row, highlights the new one, shows the select button and stores the row's address.
        /// It reads colours through the page's Resources indexer, not through LookupResource. A key
        /// missing from the page throws, and the exception is logged by the catch, which skips
        /// every step after the failing one.
        /// </summary>
        private void PerformUIUpdates(object eventRaiser)
        {
            try
            {
                // If a previous cell was selected, unhighlight it then proceed to highlight the newly selected cell
                if (previousCell != null)
                {
                    previousCell.BackgroundColor = Color.Transparent;
                    var lbl = previousCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
                    if (lbl != null)
                    {
                        lbl.FontAttributes = FontAttributes.None;
                        lbl.TextColor = (Color)Resources["DefaultTextColor"];
                    }
                }

                var currentCell = (StackLayout)eventRaiser;
                currentCell.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];

                var currentLbl = currentCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
                if (currentLbl != null)
                {
                    currentLbl.FontAttributes = FontAttributes.Bold;
                    currentLbl.TextColor = (Color)Resources["AddressSelecctedTextColor"];
                }

                previousCell = currentCell;

                // Show select button
                startServiceMailingAddressViewModel.IsSelectButtonVisible = true;

                // The StackLayout's parent is the ViewCell, whose BindingContext is the list item.
                // Any item that is not a FormattedMailingAddress becomes null, and that null is
                // stored as SelectedAddress.
                var selectedAddress = currentCell.Parent.BindingContext as FormattedMailingAddress;
                startServiceMailingAddressViewModel.SelectedAddress = selectedAddress;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "PerformUIUpdates");
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive string "Numeric" selects the numeric keyboard. Any other
        /// value gives the default keyboard.
        /// </summary>
        private void ChangeKeyboardForZipCode(object sender, string e)
        {
            if (e.Equals("Numeric"))
            {
                entZipCodeMailingAddress.Keyboard = Keyboard.Numeric;
            }
            else
            {
                entZipCodeMailingAddress.Keyboard = Keyboard.Default;
            }
        }
    }
}
