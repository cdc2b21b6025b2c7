/*
 * Builds an HTML form from a BillPay and loads it into a web view, where it submits itself to the
 * bill's payment address as soon as it loads. Navigation events drive the shared view model's busy
 * flag. When the page appears with a signed-in user, it removes the unauthenticated payment page
 * from the navigation stack. When the page disappears, it starts a refresh of the account's
 * history.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class FiServPage : ContentPage
    {
        protected IAppSettings Settings { get { return App.Locator.Settings; } }
        /// <summary>
        /// Kept after construction so OnDisappearing can read the account number.
        /// </summary>
        BillPay billPay;
        /// <summary>
        /// With a null billPay no HTML is built, and the web view shows nothing.
        /// </summary>
        public FiServPage(BillPay billPay)
        {
            try
            {
                InitializeComponent();
                Title = AppResources.FiServPageTitle;
                this.billPay = billPay;

                if (billPay != null)
                {
                    // Text values go through HtmlAttribute, and the fee indicator is
                    // JavaScript-string encoded, so quotes in the data cannot break the markup.
                    // The form is hidden. Body onload selects the payment channel from the fee
                    // indicator and then calls OnReadyCheck, which clicks Continue and posts the
                    // form to BillMatrixUrl. If the indicator matches no option value, no channel
                    // is selected. Trim on a null field throws.
                    string stringHtml =
                    "<html>" +
                        "<head>" + 
                            "<script type = \"text/javascript\">" +
                                "function getTimeStamp(){" +
                                    "var now = new Date();" +
                                    "return ((now.getMonth() + 1) + '/' + (now.getDate()) + '/' + now.getFullYear());" +
                                "}" +
                                "function setDefaultValue(){" +
                                    "return \"" + HttpUtility.JavaScriptStringEncode(billPay.FeeIndicator.Trim()) + "\";" +
                                "}" +
                            "</script>" +
                        "</head>" +
                        "<body onload = \"document.getElementById('txtPaymentChannel').value = setDefaultValue();OnReadyCheck();\" >" +
                            "<form id=\"dalsalinForm\" method = \"post\" action = \"" + HtmlAttribute(billPay.BillMatrixUrl.Trim()) + "\" style=\"display: none;\"> " + 
                                "<table align = \"center\">" +
                                    "<thead>" +
                                        "<H1 style = \"text-align:center\"> DALSALIN FORM POST TEST PAGE</H1>" +
                                    "</thead>" +
                                    "<tr><td style = \"width:20%;\"> Account Number:</td>" + 
                                        "<td style = \"width:80%;\"><INPUT TYPE = \"text\" ID = \"txtAcctNumber\" NAME = \"txtAcctNumber\" VALUE =\"" + HtmlAttribute(billPay.AccountNumber.Trim()) + "\">" +
                                    "</td></tr> " +
                                    "<tr><td> Due Date:</td><td>" + 
                                        "<INPUT TYPE = \"text\" ID = \"txtDueDate\" NAME = \"txtDueDate\" VALUE=\"" + HtmlAttribute(billPay.DateDue) + "\">" +
                                    "</td></tr>" +
                                    "<tr><td> Amount Due: </td><td>" + 
                                        "<INPUT TYPE = \"text\" ID =\"txtAmountDue\" NAME = \"txtAmountDue\" VALUE = \"" + HtmlAttribute(billPay.AmountDue.ToString()) + "\">" + 
                                    "</td></tr>" +
                                    "<tr><td> Email Address: </td><td>" + 
                                        "<INPUT TYPE =\"text\" ID =\"txtEmailAddress\" NAME =\"txtEmailAddress\" VALUE =\"" + HtmlAttribute(billPay.EmailAddress) + "\"></td></tr>" +
                                    "<tr><td> Client Id: </td> " + 
                                        "<td><INPUT TYPE =\"text\" ID =\"txtClientId\" NAME =\"txtClientId\" VALUE = \"" + HtmlAttribute(billPay.ClientID) + "\"></td></tr>" + 
                                    "<tr><td> Mobile Phone: </td>" + 
                                        "<td><INPUT TYPE =\"text\" ID =\"txtMobilePhone\" NAME =\"txtMobilePhone\" VALUE =\"" + HtmlAttribute(billPay.PhoneNumber) + "\">" + 
                                    "</td></tr>" +
                                    "<tr><td> Payment Channel: </td>" +
                                        "<td>" + 
                                            "<select id = \"txtPaymentChannel\" name = \"txtPaymentChannel\" class=\"ember-view ember-text-field\" >" +
                                                 "<option value = \"I|I001629\"> Registered - Residential - No fees, all payments types allowed - [I|I001629]</option>" +
                                                 "<option value = \"I|J001629\"> Registered - Commercial - 2.7 % fees for Credit Cards, debit not accepted and free ACH - [I|J001629]</option>" +
                                                 "<option value = \"I|K001629\"> Unregistered - Residential - No fees, all payments types allowed - [I|K001629]</option>" +
                                                 "<option value = \"I|L001629\"> Unregistered - Commercial - 2.7 % fees for Credit Cards, debit not accepted and free ACH - [I|L001629]</option>" +
                                            "</select>" +
                                        "</td></tr>" +
                                    "<tr><td> First Name:</td><td><input id = \"txtCustFrstNm\" name=\"txtCustFrstNm\" value=\"\" class=\"ember-view ember-text-field\"></td></tr>" +
                                    "<tr><td> Last Name: </td><td><input id = \"txtCustLastNm\" name=\"txtCustLastNm\" value=\"\" class=\"ember-view ember-text-field\"></td></tr>" +
                                    "<tr><td><br /><INPUT id =\"btnContinue\" type =\"submit\" VALUE =\"Continue\" NAME =\"btnContinue\"></td></tr>" +
                                    "</table>" +
                                "</form>" +
                                "<script type = \"text/javascript\">" +
                                    "function OnReadyCheck(){"+
                                        "document.getElementById(\"btnContinue\").click();"+
                                    "};"+
                                "</script>" +
                            "</body>"+
                         "</html> ";

                    // Loading this string starts navigation, which raises the handlers below, and
                    // then the automatic form post follows.
                    webViewHtml.Html = stringHtml;
                }

                // Any exception before this line is swallowed by the catch below, so this
                // assignment is skipped too. The busy handlers then cast a null BindingContext.
                BindingContext = App.Locator.ExtendedViewModelBase;
            }
            catch (Exception e)
            {
                _ = e.Message;
            }

        }

        /// <summary>
        /// A signed-in user, meaning one with a non-empty token, no longer needs the
        /// unauthenticated payment page. Removing it keeps back navigation from returning there.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                // This cast assumes the registered navigation service is the concrete
                // NavigationService.
                var navService = (NavigationService)App.Locator.Navigation;
                if (!string.IsNullOrEmpty(App.Locator.CredentialsService.AuthToken))
                {
                    // First throws when no page of that type is on the stack. The catch below logs
                    // that to telemetry instead of crashing.
                    var makePaymentUnauthenticatedPage = navService.NavigationPage.Navigation.NavigationStack.First(q => q.GetType() == navService.GetTypeFromKey("MakePaymentUnauthenticatedPage"));
                    Navigation.RemovePage(makePaymentUnauthenticatedPage);
                }
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(OnAppearing));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var appManager = App.Locator.AppManager;
            // The refresh runs on the thread pool. The task is stored on the app manager so that
            // other code can await it. billPay is read inside the lambda, so a null billPay faults
            // the stored task rather than throwing here.
            appManager.RefreshingAccountHistoryTaskAsync = Task.Run(() => appManager.RefreshAccountHistoryAsync(billPay.AccountNumber));
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, and HtmlEncode escapes quotes and
        /// angle brackets. For example, a"b becomes a&amp;quot;b, which is safe inside a quoted
        /// VALUE attribute.
        /// </summary>
        private static string HtmlAttribute(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        private void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            
        }

        async Task DelayHidingLoader()
        {
        }

        /// <summary>
        /// The as cast yields null when BindingContext is not an ExtendedViewModelBase, and setting
        /// the flag would then throw.
        /// </summary>
        private void webOnNavigating(Object sender, WebNavigatingEventArgs e)
        {
            (BindingContext as ExtendedViewModelBase).IsActivityInProgress = true;
        }

        /// <summary>
        /// Clears the flag set in webOnNavigating. Each navigation, including the automatic form
        /// post, sets the flag and then clears it.
        /// </summary>
        private void webOnEndNavigating(Object sender, WebNavigatedEventArgs e)
        {
            (BindingContext as ExtendedViewModelBase).IsActivityInProgress = false;
        }
    }
}
