/*
 * Code-behind for the page that manages one application draft. The constructor puts the draft
 * passed in onto the view model from App.Locator and binds it. Appearing and disappearing are
 * forwarded to the view model's async handlers, and each call is awaited.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DALSALIN.Mobile.Views
{  
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageApplicationInfoPage : BaseContentPage
    {
        private ManageApplicationInfoViewModel manageApplicationInfoVM;

        public ManageApplicationInfoPage(ApplicationDraft application)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyBill;
            manageApplicationInfoVM = App.Locator.ManageApplicationInfoViewModel;
            // Assigned before BindingContext so the bindings find the draft already on the view
            // model when they first read it.
            manageApplicationInfoVM.Application = application;
            BindingContext = manageApplicationInfoVM;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await manageApplicationInfoVM.OnAppearingAsync();
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            await manageApplicationInfoVM.OnDisappearingAsync();
        }
    }
}
