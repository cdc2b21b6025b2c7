/*
 * Lets the user pick one of three stop-service options. Each tap handler marks its own option as
 * chosen and clears the other two, highlights the tapped row, swaps the icon styles and label
 * colours, enables Next, and sets the matching one of the view model's three account flags. The
 * three bool fields remember the current choice, so tapping the option that is already chosen
 * changes nothing. The view model comes from App.Locator and is also the binding context. Leaving
 * the page, or pressing back, resets IsExistingAccountVisible on it.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceLandingPage : BaseContentPage
    {
        /// <summary>
        /// Same object as BindingContext; the tap handlers write the selection flags straight onto
        /// it.
        /// </summary>
        private StopServiceLandingViewModel stopServiceLandingViewModel;
        /// <summary>
        /// At most one of these three is true after any tap, and all are false until the first tap.
        /// </summary>
        bool isOnStopService1Tapped;
        bool isOnStopService2Tapped;
        bool isOnStopService3Tapped;
         
        public StopServiceLandingPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            stopServiceLandingViewModel = App.Locator.StopServiceLandingViewModel;
            BindingContext = stopServiceLandingViewModel;
            // Next stays disabled until an option is tapped; every handler enables it and nothing
            // here disables it again.
            btnNext.IsEnabled = false;
        }

        void OnStopService1Tapped(object sender, System.EventArgs e)
        {
            // A repeat tap on the chosen option skips the whole restyle; tapping option 2 and then
            // option 1 runs it again.
            if (isOnStopService1Tapped != true)
            {
                isOnStopService1Tapped = true;
                isOnStopService2Tapped = false;
                isOnStopService3Tapped = false;

                // Colours come from the page's own Resources, while icon styles below come from
                // the application's resources.
                stopService1.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                stopService2.BackgroundColor = Color.Transparent;
                stopService3.BackgroundColor = Color.Transparent;
                btnNext.IsEnabled = true;
                // After this block exactly one of the three view model flags is true: option 1
                // maps to IsOnlineAccount.
                stopServiceLandingViewModel.IsOnlineAccount = true;
                stopServiceLandingViewModel.IsExistingAccount = false;
                stopServiceLandingViewModel.IsNewAccount = false;

                onlineAccountImg.Style = (Style)Application.Current.Resources["OnlineAccountSelectedStyle"];
                // The existing-customer icon's unselected look uses the
                // NewDALSALINServiceIconStyle key; option 2 swaps it for
                // NewDALSALINServiceIconSelectedStyle.
                existingCustomerImg.Style = (Style)Application.Current.Resources["NewDALSALINServiceIconStyle"];
                newServiceImg.Style = (Style)Application.Current.Resources["NewServiceUnSelectedStyle"];

                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
            }
        }

        /// <summary>
        /// Option 2 maps to IsExistingAccount; the structure mirrors option 1 with the highlight
        /// moved.
        /// </summary>
        void OnStopService2Tapped(object sender, System.EventArgs e)
        {
            if (isOnStopService2Tapped != true)
            {
                isOnStopService1Tapped = false;
                isOnStopService2Tapped = true;
                isOnStopService3Tapped = false;
                stopService1.BackgroundColor = Color.Transparent;
                stopService2.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                stopService3.BackgroundColor = Color.Transparent;
                btnNext.IsEnabled = true;
                stopServiceLandingViewModel.IsOnlineAccount = false;
                stopServiceLandingViewModel.IsExistingAccount = true;
                stopServiceLandingViewModel.IsNewAccount = false;

                existingCustomerImg.Style = (Style)Application.Current.Resources["NewDALSALINServiceIconSelectedStyle"];
                onlineAccountImg.Style = (Style)Application.Current.Resources["OnlineAccountUnselectedStyle"];
                newServiceImg.Style = (Style)Application.Current.Resources["NewServiceUnSelectedStyle"];

                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
            }
           
        }

        /// <summary>
        /// Option 3 maps to IsNewAccount and gives the new-service icon and label the selected
        /// look.
        /// </summary>
        void OnStopService3Tapped(object sender, System.EventArgs e)
        {
            if (isOnStopService3Tapped != true)
            {
                isOnStopService1Tapped = false;
                isOnStopService2Tapped = false;
                isOnStopService3Tapped = true;
                stopService1.BackgroundColor = Color.Transparent;
                stopService2.BackgroundColor = Color.Transparent;
                stopService3.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                btnNext.IsEnabled = true;
                stopServiceLandingViewModel.IsOnlineAccount = false;
                stopServiceLandingViewModel.IsExistingAccount = false;
                stopServiceLandingViewModel.IsNewAccount = true;

                newServiceImg.Style = (Style)Application.Current.Resources["NewServiceSelectedStyle"];
                onlineAccountImg.Style = (Style)Application.Current.Resources["OnlineAccountUnselectedStyle"];
                existingCustomerImg.Style = (Style)Application.Current.Resources["NewDALSALINServiceIconStyle"];

                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
            }
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Resets the flag and then defers to the base result, so back navigation still goes ahead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            stopServiceLandingViewModel.IsExistingAccountVisible = false;
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Covers leaving the page by any route, not only the back button.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            stopServiceLandingViewModel.IsExistingAccountVisible = false;
        }

    }
}
