/*
 * Lets the user choose between tenant and owner. Each tap handler restyles both option grids,
 * labels and images so that only the tapped option looks selected. It then writes the choice to
 * the view model's IsOwner and enables the Next button. The two flags make a repeated tap on the
 * option already selected do nothing, and each handler clears the other's flag so that switching
 * back still works.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TenantOwnerPage : BaseContentPage
    {
        /// <summary>
        /// Taken from App.Locator in the constructor and also used as the BindingContext, so
        /// bindings and the tap handlers share one object.
        /// </summary>
        private TenantOwnerViewModel tenantOwnerViewModel;
        private bool isOwnerTappedAlready;
        private bool isTenantTappedAleardy;

        public TenantOwnerPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;

            // IsOwner is reset to false and Next is disabled, so until a tap happens false means
            // nothing has been chosen yet, not tenant.
            tenantOwnerViewModel = App.Locator.TenantOwner;
            BindingContext = tenantOwnerViewModel;
            tenantOwnerViewModel.IsOwner = false;
            btnNext.IsEnabled = false;
            isTenantTappedAleardy = false;
            isOwnerTappedAlready = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void OnTenantTapped(object sender, EventArgs e)
        {
            if (!isTenantTappedAleardy)
            {
                // Without this, tapping owner, then tenant, then owner again would skip the owner
                // branch and leave the tenant styling in place.
                isOwnerTappedAlready = false;
                //tenant is selected
                grdOwner.BackgroundColor = Color.Transparent;
                // Looks up the page's own resource dictionary, so each key must exist there with a
                // Color value or the cast fails.
                grdTenant.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                tenantDec1Label.TextColor = (Color)Resources["SubHeadlineTextColor"];
                ownerDec1Label.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                //change image style for tenant
                tenantImage.Style = (Style)Resources["TenantImgStyleSelected"];
                //chane image style for confirm owner
                ownerCircleImage.Style = (Style)Resources["OwnerCircleImgStyle"];
                ownerImage.Style = (Style)Resources["OwnerImgStyle"];

                //isOwner property set to false
                tenantOwnerViewModel.IsOwner = false;
                //button is enabled
                btnNext.IsEnabled = true;
                // Set last, after every style and the view model are updated.
                isTenantTappedAleardy = true;
            }
        }

        void OnOwnerTapped(object sender, EventArgs e)
        {
            if (!isOwnerTappedAlready)
            {
                isTenantTappedAleardy = false;
                //owner is selected
                grdTenant.BackgroundColor = Color.Transparent;
                grdOwner.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
                ownerDec1Label.TextColor = (Color)Resources["SubHeadlineTextColor"];
                tenantDec1Label.TextColor = (Color)Resources["SubHeadlineUnselectedTextColor"];
                //change image style for confirm owner
                ownerCircleImage.Style = (Style)Resources["OwnerCircleImgStyleSelected"];
                ownerImage.Style = (Style)Resources["OwnerImgStyleSelected"];
                //change image style for tenant
                tenantImage.Style = (Style)Resources["TenantImgStyle"];
                //isOwner property is set to true
                tenantOwnerViewModel.IsOwner = true;
                //button is enabled
                btnNext.IsEnabled = true;
                // Mirrors the tenant handler, with the selected and unselected resources swapped.
                isOwnerTappedAlready = true;
            }
        }
    }
}
