/*
 * Runs the start-service choice screen. The three tap handlers keep the selection exclusive. Each
 * one sets its own flag and clears the other two. It highlights its own grid and swaps the image
 * styles and label colors. It also sets exactly one of the view model's IsOnlineAccount,
 * IsExistingAccount and IsNewAccount to true. Next starts disabled and becomes enabled on the
 * first tap. Going back or leaving the page hides the existing-account popup.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartServiceLandingPage : BaseContentPage
    {
        StartServiceLandingPageViewModel startServiceLandingPageViewModel;
        public StartServiceLandingPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            startServiceLandingPageViewModel = App.Locator.StartServiceLandingPageViewModel;
            // The null-conditional gives null when App.SitecoreContent is null. In that case every
            // SitecoreContent.* binding in the layout resolves to nothing.
            startServiceLandingPageViewModel.SitecoreContent = App.SitecoreContent?.StartSvcLandingPageItem;
            BindingContext = startServiceLandingPageViewModel;
            // Next stays disabled until an option is tapped. No handler turns it off again, so
            // once enabled it stays enabled.
            btnNext.IsEnabled = false;
        }
        /// <summary>
        /// All three flags start false. After the first tap exactly one of them is true. For
        /// example, tapping option 2 and then option 3 moves the flags from (false, true, false) to
        /// (false, false, true).
        /// </summary>
        bool isStartService1Tapped;
        bool isStartService2Tapped;
        bool isStartService3Tapped;
        void OnStartService1Tapped(object sender, EventArgs e)
        {
            // Tapping the option that is already selected does nothing, so the restyling and view
            // model writes are skipped.
            if (isStartService1Tapped == false)
            {
                isStartService1Tapped = true;
                isStartService2Tapped = false;
                isStartService3Tapped = false;

                // Resources here is the page dictionary filled in InitializeComponent. The image
                // styles below come from Application.Current.Resources instead.
                startService1.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                startService2.BackgroundColor = Color.Transparent;
                startService3.BackgroundColor = Color.Transparent;
                startServiceLandingPageViewModel.IsOnlineAccount = true;
                startServiceLandingPageViewModel.IsExistingAccount = false;
                startServiceLandingPageViewModel.IsNewAccount = false;
                btnNext.IsEnabled = true;
                onlineAccountImg.Style = (Style)Application.Current.Resources["OnlineAccountSelectedStyle"];
                existingCustomerImg1.Style = (Style)Application.Current.Resources["OwnerCircleImgStyle"];
                existingCustomerImg2.Style = (Style)Application.Current.Resources["ExistingServiceIconStyle"];
                newServiceImg.Style = (Style)Application.Current.Resources["NewServiceUnSelectedStyle"];
                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
            }
        }
        void OnStartService2Tapped(object sender, EventArgs e)
        {
            if (isStartService2Tapped == false)
            {
                isStartService1Tapped = false;
                isStartService2Tapped = true;
                isStartService3Tapped = false;
               
                startService1.BackgroundColor = Color.Transparent;
                startService2.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                startService3.BackgroundColor = Color.Transparent;
                startServiceLandingPageViewModel.IsOnlineAccount = false;
                startServiceLandingPageViewModel.IsExistingAccount = true;
                startServiceLandingPageViewModel.IsNewAccount = false;

                btnNext.IsEnabled = true;
                existingCustomerImg1.Style = (Style)Application.Current.Resources["OwnerCircleImgSelectedStyle"];
                existingCustomerImg2.Style = (Style)Application.Current.Resources["ExistingAccountSelectedStyle"];
                onlineAccountImg.Style = (Style)Application.Current.Resources["OnlineAccountUnselectedStyle"];
                newServiceImg.Style = (Style)Application.Current.Resources["NewServiceUnSelectedStyle"];
                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
            }
        }

        /// <summary>
        /// Does the same work as the other two handlers, but in a different order. The styles and
        /// colors change first, and the view model flags are set last. For example, after this tap
        /// IsNewAccount is true and IsOnlineAccount and IsExistingAccount are false.
        /// </summary>
        void OnStartService3Tapped(object sender, EventArgs e)
        {
            if (isStartService3Tapped == false)
            {
                isStartService1Tapped = false;
                isStartService2Tapped = false;
                isStartService3Tapped = true;
                btnNext.IsEnabled = true;
                newServiceImg.Style = (Style)Application.Current.Resources["NewServiceSelectedStyle"];
                onlineAccountImg.Style = (Style)Application.Current.Resources["OnlineAccountUnselectedStyle"];
                existingCustomerImg1.Style = (Style)Application.Current.Resources["OwnerCircleImgStyle"];
                existingCustomerImg2.Style = (Style)Application.Current.Resources["ExistingServiceIconStyle"];
                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                startService1.BackgroundColor = Color.Transparent;
                startService2.BackgroundColor = Color.Transparent;
                startService3.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                startServiceLandingPageViewModel.IsOnlineAccount = false;
                startServiceLandingPageViewModel.IsExistingAccount = false;
                startServiceLandingPageViewModel.IsNewAccount = true;
            }
        }

        /// <summary>
        /// Only calls the base implementation. It adds nothing else.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Hides the popup and overlay before the base decides how the back press is handled.
            startServiceLandingPageViewModel.IsExistingAccountVisible = false;
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clears the popup flag. Because of this, if the page is shown again, the overlay and
            // frame start hidden.
            startServiceLandingPageViewModel.IsExistingAccountVisible = false;
        }
    }
}
