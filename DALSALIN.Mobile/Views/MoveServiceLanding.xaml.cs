/*
 * Code-behind that handles choosing among the three move-service options built by
 * InitializeComponent. Each tap handler makes its option the only one selected: it updates the
 * three tap flags, highlights that grid and sets the matching flag on the landing view model. It
 * also restyles every icon and label and enables Next. Leaving the page, whether by the back
 * button or otherwise, hides the existing-account pop-up.
 */
using System;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveServiceLanding : BaseContentPage
    {
        MoveServiceLandingViewModel moveServiceLandingViewModel;

        /// <summary>
        /// All three start false, so no option is highlighted at first. Once any option is tapped,
        /// exactly one flag is true. Each handler checks its own flag, so tapping the option that
        /// is already selected does nothing.
        /// </summary>
        bool isOnMoveService1Tapped;
        bool isOnMoveService2Tapped;
        bool isOnMoveService3Tapped;

        public MoveServiceLanding()
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                moveServiceLandingViewModel = App.Locator.MoveServiceLandingViewModel;
                BindingContext = moveServiceLandingViewModel;
                // Next stays disabled until a tap handler picks an option. While it is disabled,
                // the trigger added in InitializeComponent overrides its background and text
                // colours.
                btnNext.IsEnabled = false;

            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        void OnMoveService1Tapped(object sender, EventArgs e)
        {
            // Example: tap option two, then option one. Option one's flag is still false, so its
            // handler runs and clears flag two. Tapping option two again then works.
            if (!isOnMoveService1Tapped)
            {
                isOnMoveService1Tapped = true;
                isOnMoveService2Tapped = false;
                isOnMoveService3Tapped = false;

                // The highlight and label colours come from the page's own resource dictionary,
                // filled in InitializeComponent. The icon styles come from the application-wide
                // resources.
                moveService1.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                moveService2.BackgroundColor = Color.Transparent;
                moveService3.BackgroundColor = Color.Transparent;
                btnNext.IsEnabled = true;

                // These mirror the tap flags on the view model; exactly one of the three is set
                // true.
                moveServiceLandingViewModel.IsOnlineAccount = true;
                moveServiceLandingViewModel.IsExistingAccount = false;
                moveServiceLandingViewModel.IsNewAccount = false;

                // Every icon is restyled, not only the selected one, so the icon of the previous
                // choice goes back to its unselected style.
                onlineAccountImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["OnlineAccountSelectedStyle"];
                existingCustomerImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["NewDALSALINServiceIconStyle"];
                newServiceImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["DoNotDALSALINServiceIconStyle"];

                // The selected label takes SubHeadlineTextColor and the other two take
                // SubHeadlineUnselectedTextColor.
                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
            }
        }

        /// <summary>
        /// Same steps as option one, applied to the second grid, its icon and label, and
        /// IsExistingAccount.
        /// </summary>
        void OnMoveService2Tapped(object sender, EventArgs e)
        {
            if (!isOnMoveService2Tapped)
            {
                isOnMoveService1Tapped = false;
                isOnMoveService2Tapped = true;
                isOnMoveService3Tapped = false;

                moveService1.BackgroundColor = Color.Transparent;
                moveService2.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                moveService3.BackgroundColor = Color.Transparent;
                btnNext.IsEnabled = true;

                moveServiceLandingViewModel.IsOnlineAccount = false;
                moveServiceLandingViewModel.IsExistingAccount = true;
                moveServiceLandingViewModel.IsNewAccount = false;

                existingCustomerImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["NewDALSALINServiceIconSelectedStyle"];
                onlineAccountImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["OnlineAccountUnselectedStyle"];
                newServiceImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["DoNotDALSALINServiceIconStyle"];

                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
            }
        }

        /// <summary>
        /// Same steps as option one, applied to the third grid, its icon and label, and
        /// IsNewAccount.
        /// </summary>
        void OnMoveService3Tapped(object sender, EventArgs e)
        {
            if (!isOnMoveService3Tapped)
            {
                isOnMoveService1Tapped = false;
                isOnMoveService2Tapped = false;
                isOnMoveService3Tapped = true;

                moveService1.BackgroundColor = Color.Transparent;
                moveService2.BackgroundColor = Color.Transparent;
                moveService3.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                btnNext.IsEnabled = true;

                moveServiceLandingViewModel.IsOnlineAccount = false;
                moveServiceLandingViewModel.IsExistingAccount = false;
                moveServiceLandingViewModel.IsNewAccount = true;

                newServiceImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["DoNotDALSALINServiceIconSelectedStyle"];
                onlineAccountImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["OnlineAccountUnselectedStyle"];
                existingCustomerImg.Style = (Style)Xamarin.Forms.Application.Current.Resources["NewDALSALINServiceIconStyle"];

                onlineAccountLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                existingCustomerLbl.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                newServiceLbl.TextColor = (Color)Resources["SubHeadlineTextColor"];
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Hides both the overlay and the pop-up frame, since both are bound to this property,
            // before the default back handling runs.
            moveServiceLandingViewModel.IsExistingAccountVisible = false;
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Also cleared here, so the pop-up is hidden if this view model is shown again.
            moveServiceLandingViewModel.IsExistingAccountVisible = false;
        }
    }
}
