/*
 * Binds the page to the bill settings view model taken from App.Locator, marks My Account as the
 * current navigation icon, and hands each appearance to the view model for its async work.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class BillSettingsPage : BaseContentPage
    {
        DALSALIN.Mobile.ViewModels.BillSettingsViewModel billSettingsViewModel;
        public BillSettingsPage()
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;

                billSettingsViewModel = App.Locator.BillSettingsViewModel;
                BindingContext = billSettingsViewModel;
            }
            catch (Exception ex)
            {
                // The exception is logged with this page's type and the constructor label, then
                // swallowed.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        /// <summary>
        /// Must be async void to override the base handler; base.OnAppearing runs before the view
        /// model's work is awaited.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await billSettingsViewModel.OnAppearingAsync();
        }
    }
}
