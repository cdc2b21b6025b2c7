/*
 * Shows a payment arrangement page. The constructor takes an arrangement model and connects the
 * view model from the app locator to the page and to its account info control, with the payment
 * balance content hidden. The page lifecycle events are passed on to the view model's async
 * appearing and disappearing handlers.
 */
using System;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentArrangementPage : BaseContentPage
    {
        PaymentArrangementViewModel paymentArrangementViewModel;
        public PaymentArrangementPage(ArrangementModel arrangementModel)
        {
            // Any setup exception is logged through telemetry and swallowed, so the page is still
            // created.
            try
            {
                InitializeComponent();
                CurrentNavIcon = Enums.NavigationBarIconType.MyBill;
                paymentArrangementViewModel = App.Locator.PaymentArrangementViewModel;
                AccountInfoControl.BindingContext = paymentArrangementViewModel.AccountInfoControlViewModel;
                paymentArrangementViewModel.AccountInfoControlViewModel.IsMakePaymentBalanceControlContentVisible = false;
                BindingContext = paymentArrangementViewModel;
                paymentArrangementViewModel.ArrangementModel = arrangementModel;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }
        /// <summary>
        /// Because this override is async void, Xamarin.Forms cannot await it or observe exceptions
        /// from the awaited view model call.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ((NavigationService)App.Locator.Navigation).RemovePageFromStackBasedOnPageKey("CreatePaymentArrangementPage");
            await paymentArrangementViewModel.OnAppearingAsync();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await paymentArrangementViewModel.OnDisappearingAsync();
        }
    }
}
