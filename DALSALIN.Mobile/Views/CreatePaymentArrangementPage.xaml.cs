/*
 * Code-behind for a page that sets up a payment arrangement from an ArrangementModel. The
 * constructor copies the balance and statement due date into the shared
 * CreatePaymentArrangementViewModel from App.Locator and into a nested balance view model, then
 * binds both. Appearing and disappearing are passed on to the view model. When an installment's
 * amount entry or date picker loses focus, the handler takes the installment index from the
 * leading number of the first label in the control's parent grid. It compares the new value with
 * LastUnmodifiedPaymentInstallments and asks the view model to recalculate only when the value
 * differs.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePaymentArrangementPage : BaseContentPage
    {
        private CreatePaymentArrangementViewModel paymentArrangementViewModel;
        public CreatePaymentArrangementPage(ArrangementModel arrangementModel)
        {
            try
            {
                InitializeComponent();
                // The handlers below cast each entry's and picker's Parent to Grid and read
                // Children[0] as a Label, so the row template must keep that layout.
                PaymentInstallmentsListView.ItemTemplate = LoadDataTemplate();
                this.CurrentNavIcon = NavigationBarIconType.MyBill;
                // Load CreatePaymentArrangementViewModel
                this.paymentArrangementViewModel = App.Locator.CreatePaymentArrangementViewModel;

                //Assign PAAccountBalanceView ViewModel
                paymentArrangementViewModel.PAAccountBalanceViewModel = new PAAccountBalanceViewModel(App.Locator.Navigation)
                {
                    CanMakePaymentButtonVisible = false,
                    DueAmount = arrangementModel.BalanceDue.amountDue,
                    DueDate = arrangementModel.StatementDetails.statementDueDate.ToString("dddd MM/dd/yyyy"),
                    FormattedDueDate = arrangementModel.StatementDetails.statementDueDate.ToString("dddd MM/dd/yyyy"),
                    MissedBillAlert = AppResources.CreatePaymentWarningMessage
                };
                // The balance view gets its own binding context, separate from the page's, so it
                // binds to PAAccountBalanceViewModel rather than to the page view model.
                PAAccountBalanceView.BindingContext = paymentArrangementViewModel.PAAccountBalanceViewModel;

                paymentArrangementViewModel.BillDueDate = arrangementModel.StatementDetails.statementDueDate;
                paymentArrangementViewModel.TotalAmountDue = arrangementModel.BalanceDue.amountDue;
                paymentArrangementViewModel.InstallmentEligibility = arrangementModel.InstallmentEligibility;

                // The page context is set last, after the view model has been filled from the
                // arrangement.
                BindingContext = paymentArrangementViewModel;
            }
            catch (Exception ex)
            {
                // Setup failures are logged and not rethrown, so the page is still created even if
                // the arrangement data is incomplete.
                App.Telemetry.Error(ex, GetType());
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The base call runs first, then the view model's asynchronous appearing work is
            // awaited.
            await this.paymentArrangementViewModel.OnAppearingAsync();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await this.paymentArrangementViewModel.OnDisappearingAsync();
        }

        private void Entry_Completed(object sender, EventArgs e)
        {

        }

        private async void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Amount edits are handled on focus loss, not on Completed, which does nothing.
            await GetEditedAmoutAsync(sender);
        }

        private async Task GetEditedAmoutAsync(object sender)
        {
            CustomEntryWithBottomBorder entry = (CustomEntryWithBottomBorder)sender;
            if (entry.Text != null)
            {
                Grid grid = (Grid)entry.Parent;
                var sampleLabel = grid.Children[0] as Label;
                // A label such as "2. Installment" splits to heading[0] = "2", which the caller
                // turns into index 1.
                string[] heading = sampleLabel.Text.ToString().Split('.');
                await FormatAmountDueAsync(entry, heading);
            }
        }

        private async Task FormatAmountDueAsync(CustomEntryWithBottomBorder objEntry, string[] heading)
        {
            string formattedAmmount = "";
            // Format the amount if the string is not empty
            if (!string.IsNullOrEmpty(objEntry.Text))
            {
                // A "$" is added only if missing, so "25" becomes "$25" and "$25" stays as it is.
                formattedAmmount = objEntry.Text.Contains("$") ? objEntry.Text.ToString() : "$" + objEntry.Text.ToString();
            } 
            else
            {
                // If txt is empty, displays $0.00
                formattedAmmount = "$0.00";
            }

            // Both "$0" and a lone "$" are treated as zero.
            if (objEntry.Text == "$0" || objEntry.Text == "$")
            {
                // If txt is $0, displays $0.00
                formattedAmmount = "$0.00";
            }

            // Recalculate the dates if the user modified the Amount
            if (paymentArrangementViewModel.LastUnmodifiedPaymentInstallments[Convert.ToInt16(heading[0].ToString()) - 1].Amount.ToString() != formattedAmmount)
            {
                // Recalculate the dates if the user modified the Amount
                await paymentArrangementViewModel.RecalculateDueAmountAsync(formattedAmmount, Convert.ToInt16(heading[0].ToString()) - 1);
            }
            else if (!objEntry.Text.Contains('$')) // Modifing the amount just because add $, doesn´t recalculate the dates
            {
                // This branch is reached only when the formatted amount equals the stored one. For
                // example, stored "$25" and typed "25" give "$25", so the text just gains the sign
                // and no recalculation happens.
                objEntry.Text = "$" + objEntry.Text;
            }

            // This runs after any recalculation. An empty, blank or "$" entry resets both the
            // field and the live installment to "$0.00".
            if (string.IsNullOrEmpty(objEntry.Text) || string.IsNullOrWhiteSpace(objEntry.Text) || objEntry.Text == "$")
            {
                objEntry.Text = "$0.00";
                this.paymentArrangementViewModel.PaymentInstallments[Convert.ToInt16(heading[0].ToString()) - 1].Amount = "$0.00";
            }
        }

        // Let's check to see if the date is a valid Due date or not
        private void picDateSelection_Unfocused(object sender, FocusEventArgs e)
        {
            CustomPickerWithBottomBorder objPicker = (CustomPickerWithBottomBorder)sender;
            if(objPicker.SelectedItem != null)
            {
                Grid grid = (Grid)objPicker.Parent;
                var sampleLabel = grid.Children[0] as Label;
                string[] heading = sampleLabel.Text.ToString().Split('.');

                // This uses the same label-number rule as amounts, so heading[0] must be numeric
                // or Convert.ToInt16 throws.
                int installment = Convert.ToInt16(heading[0].ToString()) - 1;
                // Let's check to see if the user selected the same date
                if (paymentArrangementViewModel.LastUnmodifiedPaymentInstallments[installment].SelectedDate == objPicker.SelectedItem.ToString())
                {
                    // If the same date is picked again, the method returns early and the due dates
                    // are not recalculated.
                    return;
                }

                // Recalculate the Due Dates (if needed)
                paymentArrangementViewModel.RecalculateDueDates(objPicker.SelectedItem.ToString(), installment);
            }
        }
    }
}
