/*
 * Payment page for users who are not signed in. It binds to the locator's view model after
 * resetting it, attaches the zip code and account number behaviors while the page is shown,
 * detaches them when hidden, and refreshes the session id on each appearance.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakePaymentUnauthenticatedPage : BaseContentPage {

        MakePaymentUnauthenticatedViewModel viewModel;

        public MakePaymentUnauthenticatedPage() {
            InitializeComponent();

            // The view model comes from App.Locator rather than being created here, so ResetPage
            // runs before binding.
            this.viewModel = App.Locator.MakePaymentUnauthenticatedViewModel;
            this.viewModel.ResetPage();
            BindingContext = this.viewModel;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            // Both entries are cleared together in RemoveBehaviours, so checking one count is
            // enough to avoid adding duplicate behaviors when the page appears again.
            if (accountNumberEntry.Behaviors.Count == 0) {
                zipCodeEntry.Behaviors.Add(textChangedBehaviorOfZipCode);
                accountNumberEntry.Behaviors.Add(textChangedBehaviorOfAccountNumber);
            }
            await this.viewModel.UpdateSessionId();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            RemoveBehaviours();
        }

        private void RemoveBehaviours() {
            zipCodeEntry.Behaviors.Clear();
            accountNumberEntry.Behaviors.Clear();
        }
    }
}
