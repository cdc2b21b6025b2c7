/*
 * Binds the page to the billing view model taken from App.Locator, sets its history range to the
 * 24 months ending today, and hands the page's appearing, disappearing and back-button events to
 * that view model. Constructor errors are logged to telemetry and then rethrown.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingAndPaymentPage : BaseContentPage
    {
        BillingAndPaymentViewModel billingAndPaymentViewModel = null;

        public BillingAndPaymentPage()
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyBill;
                billingAndPaymentViewModel = App.Locator.BillingAndPaymentViewModel;
                BindingContext = billingAndPaymentViewModel;
                //setting default seperator visibility to None in case of billingandpaymentpage 
                AccountHistoryListView.SeparatorVisibility = SeparatorVisibility.None;
                // The range is written onto the located view model on every construction, so each
                // new page resets it.
                billingAndPaymentViewModel.EndDate = DateTime.Today;
                billingAndPaymentViewModel.StartDate = DateTime.Today.AddMonths(-24);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType());
                // Rethrowing keeps construction failing instead of leaving a half-built page.
                throw;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await billingAndPaymentViewModel.OnAppearingAsync();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await billingAndPaymentViewModel.OnDisappearingAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model decides: returning true marks the back press as handled and keeps the
            // page open.
            return billingAndPaymentViewModel.BackButtonPressed();
        }
    }
}
