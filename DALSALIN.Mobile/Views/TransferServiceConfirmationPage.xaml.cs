/*
 * Shows the confirmation after a service transfer, built from the CleanMoveInResponse passed in.
 * The constructor keeps the response and its formattedMsg, binds the view model from App.Locator
 * and loads its content. Each OnAppearing sums the deposits per contract, sets the account-number
 * and deposit texts, and shows formattedMsg as an alert when it is not empty. Back navigation is
 * blocked both in the navigation bar and for the hardware button.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferServiceConfirmationPage : BaseContentPage
    {
        TransferServiceConfirmationViewModel transferServiceConfirmationViewModel;
        CleanMoveInResponse cleanMoveInResponse;
        string preferenceUpdatesFailureMessage;

        public TransferServiceConfirmationPage(CleanMoveInResponse cleanMoveInResponse)
        {
            try
            {
                InitializeComponent();
                ServiceList.ItemTemplate = CreateServiceItemTemplate();
                this.cleanMoveInResponse = cleanMoveInResponse;
                transferServiceConfirmationViewModel = App.Locator.TransferServiceConfirmationViewModel;
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                if (cleanMoveInResponse != null)
                {
                    preferenceUpdatesFailureMessage = cleanMoveInResponse?.formattedMsg;
                }
                BindingContext = transferServiceConfirmationViewModel;
                transferServiceConfirmationViewModel.LoadContent();
                NavigationPage.SetHasBackButton(this, false);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recomputed from zero on every appearance, so coming back to the page does not add
            // the deposits twice.
            double deposit = 0.0;
            if (cleanMoveInResponse != null)
            {
                if (cleanMoveInResponse?.depositsByContractId != null)
                {
                    try
                    {
                        foreach (KeyValuePair<string, string> pair in cleanMoveInResponse?.depositsByContractId)
                        {                           
                            // Invariant culture parses "12.50" as 12.5 whatever the device locale
                            // is. A value that fails to parse ends the loop, and the sum of the
                            // pairs before it is kept.
                            deposit += Convert.ToDouble(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, this.GetType(), "OnAppearing");
                    }
                }
                transferServiceConfirmationViewModel.AccountNumber = "Your account number is: " + cleanMoveInResponse?.contractAccountId;
            }
            // A total of {"A":"10.5","B":"20"} gives 30.5 and the text "Deposit amount: $30.5". A
            // null response, or a total of zero or less, clears the text and hides it.
            if (deposit > 0)
            {
                transferServiceConfirmationViewModel.SecurityDeposit = "You have a deposit due. Deposit amount: $" + deposit.ToString();
                transferServiceConfirmationViewModel.IsSecurityDepositVisible = true;
            }
            else
            {
                transferServiceConfirmationViewModel.SecurityDeposit = string.Empty;
                transferServiceConfirmationViewModel.IsSecurityDepositVisible = false;
            }
            if (!string.IsNullOrEmpty(preferenceUpdatesFailureMessage))
            {
                // The message is not cleared after it is shown, so it appears again on each
                // OnAppearing.
                transferServiceConfirmationViewModel.ShowAlertDialog(preferenceUpdatesFailureMessage, "", "", null);
            }

        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page stays.
            return true;
        }
    }
}
