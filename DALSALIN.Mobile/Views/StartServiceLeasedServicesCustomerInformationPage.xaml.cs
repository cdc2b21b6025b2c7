/*
 * Code-behind for the customer information page of the leased-services start-service flow. The
 * constructor binds the page to a view model taken from App.Locator, loads the existing profile
 * unless StartServiceManager is in edit mode, and sets the stop-workflow flags. Each time the page
 * appears, it awaits the view model's appearing work and then attaches validation and formatting
 * behaviors to the entries. Each time it disappears, it clears those behaviors again, so they are
 * attached once per appearance.
 */
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// Start service leased services customer information page xaml cs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartServiceLeasedServicesCustomerInformationPage : BaseContentPage
    {
        /// <summary>
        /// The start service leased services customer information view model for displaying leased service home page.
        /// </summary>
        private StartServiceLeasedServicesCustomerInformationViewModel startServiceLeasedServicesCustomerInformationViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartServiceLeasedServicesCustomerInformationPage"/> class.
        /// </summary>
        /// <param name="isStopFlow">Is stop service wrkflow flag.</param>
        public StartServiceLeasedServicesCustomerInformationPage(bool isStopFlow = false)
        {
            InitializeComponent();

            this.CurrentNavIcon = Enums.NavigationBarIconType.MyAccount;
            this.startServiceLeasedServicesCustomerInformationViewModel = App.Locator.StartServiceLeasedServicesCustomerInformationViewModel;
            this.BindingContext = this.startServiceLeasedServicesCustomerInformationViewModel;
            // In edit mode the profile load is skipped, so whatever the view model already holds
            // is left as is.
            if (!StartServiceManager.Instance.IsInEditMode)
            {
                this.startServiceLeasedServicesCustomerInformationViewModel.LoadExistingProfileDetails();
            }

            // Passing isStopFlow true sets IsStopWorkflow true and hides Save for Later; the
            // default false shows the button.
            this.startServiceLeasedServicesCustomerInformationViewModel.IsStopWorkflow = isStopFlow;
            this.startServiceLeasedServicesCustomerInformationViewModel.IsSaveForLaterButtonVisible = !isStopFlow;
        }

        /// <summary>
        /// On appearing triggers when the page is visible.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Behaviors are attached only after the view model's appearing work has finished.
            await this.startServiceLeasedServicesCustomerInformationViewModel.OnAppearingAsync();

            // The email entry's behavior count acts as the guard for all six entries.
            // OnDisappearing empties every entry, so the count is zero again on the next
            // appearance and the behaviors are never added twice.
            if (this.emailEntry.Behaviors.Count == 0)
            {
                this.emailEntry.Behaviors.Add(this.emailTextChangedBehaviour);
                this.emailEntry.Behaviors.Add(this.emailEditingCompletedBehaviour);
                this.confirmEmailEntry.Behaviors.Add(this.confirmEmailTextChangedBehaviour);
                this.extensionEntry.Behaviors.Add(this.extensionTextChangedBehaviour);
                this.homeNumberEntry.Behaviors.Add(this.homeNumberTextChangedBehaviour);
                this.homeNumberEntry.Behaviors.Add(this.homeNumberFormatterBehavior);
                this.mobileNumberEntry.Behaviors.Add(this.mobileNumberTextChangedBehaviour);
                this.mobileNumberEntry.Behaviors.Add(this.mobileNumberFormatterBehavior);
                this.phoneNumberEntry.Behaviors.Add(this.phoneNumberTextChangedBehaviour);
                // The general phone entry is formatted by the work-number formatter.
                this.phoneNumberEntry.Behaviors.Add(this.workNumberFormatterBehavior);
            }
        }

        /// <summary>
        /// Virtual function that triggers on disappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing here resets the guard checked in OnAppearing.
            this.RemoveBehaviors();
        }

        /// <summary>
        /// Removes the behaviors.
        /// </summary>
        private void RemoveBehaviors()
        {
            // Clear removes every behavior on these entries, not only the ones OnAppearing added.
            this.emailEntry.Behaviors.Clear();
            this.confirmEmailEntry.Behaviors.Clear();
            this.homeNumberEntry.Behaviors.Clear();
            this.mobileNumberEntry.Behaviors.Clear();
            this.phoneNumberEntry.Behaviors.Clear();
            this.extensionEntry.Behaviors.Clear();
        }
    }
}
