/*
 * Builds the contact-us landing page by taking its view model from the app's locator, binding the
 * page to it and setting the navigation bar icon to none.
 */
using Microsoft.AppCenter.Analytics;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsLandingPage : BaseContentPage
    {
        #region Properties
        public ContactUsLandingViewModel ContactUsLandingVM { get; set; }
        #endregion
        public ContactUsLandingPage()
        { 
            InitializeComponent();

            // Comes from App.Locator, not built here, so the page uses whatever instance the
            // locator hands out.
            ContactUsLandingVM = App.Locator.ContactUsLandingViewModel;

            // Set after the view model is fetched so XAML bindings resolve against it.
            BindingContext = ContactUsLandingVM;

            CurrentNavIcon = NavigationBarIconType.None;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();            
        } 
    }
}
