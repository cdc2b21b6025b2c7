/*
 * Builds a summary page bound to a view model taken from the app locator, and on every appearance
 * resets that view model and then runs its load step.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceSummaryPage : BaseContentPage
    {
        StartServiceSummaryViewModel ssSummaryVM;
        public StartServiceSummaryPage()
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                ssSummaryVM = App.Locator.StartServiceSummaryViewModel;
                BindingContext = ssSummaryVM;
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                // A bare throw rethrows the same exception with its stack trace, so construction
                // failures still reach the caller.
                throw;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on each appearance, reset before load.
            ssSummaryVM.ResetContent();
            ssSummaryVM.OnLoadInitialize();
        }
    }
}
