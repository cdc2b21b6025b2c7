/*
 * Confirmation page for a finished start-service request, built from the request's response. The
 * constructor stores the response and its formatted message and binds the view model from the app
 * locator. Each time the page appears it removes the earlier start-service flow pages from the
 * navigation stack. It then sums the deposits in the response into the view model's deposit text
 * and visibility, sets the account number text, and shows the response message as an alert when it
 * is non-empty.
 */
using Xamarin.Forms;
using System;
using DALSALIN.Mobile.Services;
using System.Collections.Generic;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceConfirmationPage : BaseContentPage
    {
        #region Members
        /// <summary>
        /// Set as the BindingContext, so the text and visibility values assigned in OnAppearing are
        /// what the page shows.
        /// </summary>
        StartServiceConfirmationPageViewModel startServiceConfirmationPageViewModel;
        /// <summary>
        /// Kept until OnAppearing. When it is null, no account number text is set and the deposit
        /// stays hidden.
        /// </summary>
        private CleanMoveInResponse cleanMoveInResponse;

        /// <summary>
        /// Comes from the response's formattedMsg. Any non-empty value is shown as an alert; the
        /// field is never cleared, so the alert repeats on each appearance.
        /// </summary>
        string preferenceUpdatesFailureMessage;
        #endregion

        #region Constructor
        public StartServiceConfirmationPage(CleanMoveInResponse cleanMoveInResponse)
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                // The null-conditional leaves the message null for a null response instead of
                // throwing.
                preferenceUpdatesFailureMessage = cleanMoveInResponse?.formattedMsg;
                this.cleanMoveInResponse = cleanMoveInResponse;

                startServiceConfirmationPageViewModel = App.Locator.StartServiceConfirmationPageViewModel;
                BindingContext = startServiceConfirmationPageViewModel;
            }
            catch (Exception exception)
            {

                var Msg = exception.Message;
            }
        }
        #endregion
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Remove all the start service flow pages from the stack.
                NavigationService navigationService = (NavigationService)App.Locator.Navigation;
                // Matching pages are gathered first and removed in a second loop, because removing
                // them while enumerating NavigationStack would change the collection
                // mid-iteration.
                List<Page> stackPages = new List<Page>();
                foreach (var pages in navigationService.NavigationPage.Navigation.NavigationStack)
                {
                    // Each page is compared with the type the navigation service registers under
                    // each key. Pages of any other type, including this one, stay on the stack.
                    if (pages.GetType() == navigationService.GetTypeFromKey("StartDateChangePage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceAccountAdditionsPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceCustomerInformationPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceLeasedServicesCustomerInformationPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceMailingServiceNavigationPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceMailingAddressPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceCreatePersonalIdentifierPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceServiceAddressPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceStartDateRenewablePage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("StartServiceSummaryPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("LeasedServicesInstallationPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("TenantOwnerPage"))
                        stackPages.Add(pages);
                    else if (pages.GetType() == navigationService.GetTypeFromKey("ManageMyPremisesPage"))
                        stackPages.Add(pages);
                }
                foreach (var page in stackPages)
                {
                    Navigation.RemovePage(page);
                }

                // Validating deposit due from CleanMoveInResponse.
                double depositTotalAmount = 0.00;
                if (cleanMoveInResponse != null)
                {
                    if (cleanMoveInResponse.depositsByContractId != null)
                    {
                        // This inner catch stops the summing at the first value that is not a
                        // number. Amounts added before it stay in the total, and the account
                        // number and alert steps still run. For example, {"A":"10.50","B":"x"}
                        // gives a total of 10.5.
                        try
                        {
                            foreach (KeyValuePair<string, string> keyValue in cleanMoveInResponse?.depositsByContractId)
                            {
                                // Invariant culture makes "12.50" parse with a dot on any device
                                // locale. For example, "12.50" plus "7.50" gives 20.
                                depositTotalAmount += Convert.ToDouble(keyValue.Value, System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception ex)
                        {
                            App.Telemetry.Error(ex, GetType(), "OnAppearing");
                        }
                    }

                    // A null contractAccountId leaves the text ending at the prefix.
                    startServiceConfirmationPageViewModel.ContractAccountNumber = "Your account number is: " + cleanMoveInResponse?.contractAccountId;
                }
                // A total of zero or less, which includes a null response, hides the deposit and
                // clears its text.
                if (depositTotalAmount > 0.00)
                {
                    // The default ToString drops trailing zeros, so a total of 20 is shown as
                    // "$20".
                    startServiceConfirmationPageViewModel.SecurityDeposit = "You have a deposit due. Deposit amount: $" + depositTotalAmount.ToString();
                    startServiceConfirmationPageViewModel.IsSecurityDepositVisible = true;
                }
                else
                {
                    startServiceConfirmationPageViewModel.SecurityDeposit = string.Empty;
                    startServiceConfirmationPageViewModel.IsSecurityDepositVisible = false;
                }

                if(!string.IsNullOrEmpty(preferenceUpdatesFailureMessage))
                {
                    startServiceConfirmationPageViewModel.ShowAlertDialog(preferenceUpdatesFailureMessage, "", "", null);
                }
            }
            catch (Exception ex)
            {
                // Any failure while pruning the stack or updating the view model is logged under
                // "OnAppearing", and the steps after the failing one are skipped.
                App.Telemetry.Error(ex, GetType(), "OnAppearing");
            }
        }

    }
}
