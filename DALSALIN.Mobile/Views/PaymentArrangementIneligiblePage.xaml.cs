/*
 * Shows why a payment arrangement is unavailable by writing the given reason into a view model
 * from the app locator, binding the page and account picker to it, and forwarding appearance
 * changes to it.
 */
using System;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentArrangementIneligiblePage : BaseContentPage
    {
        PAIneligibleViewModel PAIneligibleViewModel;

        public PaymentArrangementIneligiblePage(string ineligibleReasonMessage)
        {
            InitializeComponent();

            CurrentNavIcon = Enums.NavigationBarIconType.MyBill;

            PAIneligibleViewModel = App.Locator.PAIneligibleViewModel;

            // The reason is stored after a fixed run of spaces plus one space, so even an empty
            // message gives a non-empty string.
            PAIneligibleViewModel.IneligibleReason = $"{"               "} {ineligibleReasonMessage}";

            // The account picker binds to the nested account view model, not the page's.
            accountPickerControl.BindingContext = PAIneligibleViewModel.AccountInfoControlViewModel;
            BindingContext = PAIneligibleViewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await PAIneligibleViewModel.OnAppearingAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PAIneligibleViewModel.OnDisappearingAsync();
        }
    }
}
