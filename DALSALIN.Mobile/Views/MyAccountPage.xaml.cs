/*
 * Code-behind for the account page. It takes the account view model from App.Locator, resets it
 * and binds it, and gives it a content item from App.SitecoreContent. It awaits the view model's
 * appearing logic each time the page is shown.
 */
using System;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class MyAccountPage : BaseContentPage
    {
        #region ViewModels

        private MyAccountViewModel myAccountViewModel;

        #endregion

        #region Constructors

        public MyAccountPage()
        {
            InitializeComponent();

            CurrentNavIcon = NavigationBarIconType.MyAccount;

            myAccountViewModel = App.Locator.MyAccount;
            // ResetPage runs before binding, so the page first binds to the view model in its
            // reset state.
            myAccountViewModel.ResetPage();
            BindingContext = myAccountViewModel;


            // The null-conditional leaves SitecoreContent null when App.SitecoreContent is null,
            // instead of throwing.
            myAccountViewModel.SitecoreContent = App.SitecoreContent?.PartialStartServiceApplicationItem;
        }

        #endregion

        #region Events

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await myAccountViewModel.OnAppearingAsync();
        }

        #endregion
    }
}
