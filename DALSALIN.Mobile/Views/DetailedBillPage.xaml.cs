/*
 * Main part of DetailedBillPage. It sets the title, takes DetailedBillViewModel from App.Locator,
 * gives it the billing detail content item and updates the current charges, then binds it and
 * installs the row templates for the charges and payments lists. Appearing and disappearing are
 * passed on to the view model.
 */
using System;

using Plugin.Settings.Abstractions;

using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Views
{
    public partial class DetailedBillPage : BaseContentPage
    {
        private DetailedBillViewModel detailedBillVM = null;

        public DetailedBillPage()
        {
            try
            {
                // The title is set from a localized resource before InitializeComponent runs.
                Title = LocalisationResourceManager.AccessResourceValue("DueDateLabel");
                InitializeComponent();
                this.CurrentNavIcon = NavigationBarIconType.MyBill;

                detailedBillVM = App.Locator.DetailedBillViewModel;

                // Null-conditional: if the app-level content object is null, the view model
                // receives null.
                detailedBillVM.SitecoreContent = App.SitecoreContent?.BillingDetailPageItem;
                detailedBillVM.UpdateCurrentCharges();

                BindingContext = detailedBillVM;
                
                BillChargesLstVw.ItemTemplate = CreateBillChargeTemplate();
                PaymentsLstVw.ItemTemplate = CreatePaymentReceivedTemplate();
                // Setting SelectedItem back to null right after each selection means tapping a row
                // leaves no row selected in either list.
                BillChargesLstVw.ItemSelected += (sender, e) => ((Xamarin.Forms.ListView)sender).SelectedItem = null;
                PaymentsLstVw.ItemSelected += (sender, e) => ((Xamarin.Forms.ListView)sender).SelectedItem = null;

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the page is still shown, possibly without
                // its binding or templates.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await detailedBillVM.OnAppearingAsync();
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            await detailedBillVM.OnDisappearingAsync();
        }
    }
}
