/*
 * Hosts a web view for a payment destination and filters its navigations. The page title, and for
 * authenticated payments the nav icon, depend on how the view model classifies the destination.
 * Each navigation the view model marks for redirect is cancelled in the web view and handed to
 * ManageNavigation. Any other navigation turns the busy flag on, and the Navigated handler turns
 * it off.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentusRedirectWebView : BaseContentPage
    {
        private PaymentusRedirectViewModel paymentusRedirectViewModel;

        public PaymentusRedirectWebView(PaymentusWebViewRequest paymentusWebViewRequest)
        {
            InitializeComponent();
            paymentusRedirectViewModel = App.Locator.PaymentusRedirectViewModel;

            if (paymentusRedirectViewModel.IsAuthenticatedUserPayment(paymentusWebViewRequest.Destination))
            {
                Title = AppResources.PaymentusPageAuthenticatedTitle;
                CurrentNavIcon = NavigationBarIconType.MyAccount;
            }
            else
            {
                Title = AppResources.PaymentusPageUnauthenticatedTitle;
            }

            webView.Source = paymentusWebViewRequest.Destination;
            BindingContext = paymentusRedirectViewModel;
        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (paymentusRedirectViewModel.ShouldRedirect(e.Url))
            {
                // Cancelling keeps the web view from loading the URL itself; the busy flag is left
                // unchanged on this path.
                e.Cancel = true;
                paymentusRedirectViewModel.ManageNavigation(e.Url);
                return;
            }

            paymentusRedirectViewModel.IsActivityInProgress = true;
        }

        /// <summary>
        /// Navigated is raised whatever the load result, so the busy flag also clears after a
        /// failed load.
        /// </summary>
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            paymentusRedirectViewModel.IsActivityInProgress = false;
        }
    }
}
