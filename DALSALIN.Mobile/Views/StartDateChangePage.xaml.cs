/*
 * Shows a form for changing a premise's start-of-service date, bound to a view model taken from
 * App.Locator. The constructor copies the premise's move-in date, account number, allowed date
 * window and premise ID into the view model. Each time the page appears, the view model reloads,
 * the verified-date text is cleared, the form is marked invalid and a default date is set.
 */
using System;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartDateChangePage : BaseContentPage
    {
        /// <summary>
        /// Set once in the constructor and used again by every OnAppearing call.
        /// </summary>
        private StartDateChangeViewModel startDateChangeViewModel;

        public StartDateChangePage(ManagePremises managePremises)
        {
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                startDateChangeViewModel = App.Locator.StartDateChangeViewModel;
                BindingContext = startDateChangeViewModel;

                startDateChangeViewModel.ExistingDate = managePremises.MoveInDate;
                startDateChangeViewModel.AccountNumber = managePremises.AccountNumber;
                startDateChangeViewModel.CurrentDate = "Current Start Service Date:" + managePremises.MoveInDate;
                startDateChangeViewModel.ChangeStartServiceDateFrom = DateTime.MinValue;
                startDateChangeViewModel.ChangeStartServiceDateTo = DateTime.MinValue;
                startDateChangeViewModel.ChangeStartServiceDateTo = managePremises.ChangeStartDateTo;
                startDateChangeViewModel.ChangeStartServiceDateFrom = managePremises.ChangeStartDateFrom;
                startDateChangeViewModel.PremiseID = managePremises.PremiseID;
            }
            catch (Exception ex)
            {
                // Logged rather than rethrown, so the page is still created but may be only partly
                // set up.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        // Methods
        #region Helper methods
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Awaited first, so the resets below run after loading and are not overwritten by it.
            await startDateChangeViewModel.OnLoadInitializerAsync(true);

            // making it false to keep button disabled and emmiting text for the Textbox
            startDateChangeViewModel.VerifiedDate.Value = string.Empty;
            startDateChangeViewModel.IsFormValid = false;
            try
            {
               // Runs last, after the constructor has already stored the premise's date window in
               // the view model.
               startDateChangeViewModel.SetDefaultDate();
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OnAppearing));
            }
        }
        #endregion
    }
}
