/*
 * Shows the email verification page, bound to a view model taken from the app locator, and passes
 * the page's appear and disappear events on to that view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailVerification : BaseContentPage
    {
        EmailVerificationViewModel emailVerificationViewModel;
        public EmailVerification()
        {
            InitializeComponent();
            emailVerificationViewModel = App.Locator.EmailVerificationViewModel;
            this.BindingContext = emailVerificationViewModel;

            CurrentNavIcon = NavigationBarIconType.None;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            emailVerificationViewModel?.OnDisappearingAsync();
            // The field is cleared here, but BindingContext still holds the view model, so
            // OnAppearing can recover it if the page shows again.
            emailVerificationViewModel = null;
        }

        protected override async void OnAppearing()
        {
           base.OnAppearing();

            NavigationPage.SetHasBackButton(this, false);
            // The field is null after a previous OnDisappearing, so the reference is read back
            // from BindingContext.
            emailVerificationViewModel = emailVerificationViewModel ?? BindingContext as EmailVerificationViewModel;

            if (emailVerificationViewModel != null)
            {
                // The flag is set before OnAppearingAsync runs, so it is already true while that
                // method runs.
                emailVerificationViewModel.IsOnAppearing = true;
                await emailVerificationViewModel.OnAppearingAsync();
            }
        }
    }
}
