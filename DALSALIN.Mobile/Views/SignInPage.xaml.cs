/*
 * A sign-in page that uses App.Locator's SignInViewModel as its binding context and hands it the
 * optional navigation destination. Each appearance re-adds the entry behaviors, clears leftover
 * credentials and re-initializes the view model. Leaving the page detaches the behaviors and
 * clears the credentials again.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    public partial class SignInPage : BaseContentPage
    {
        private SignInViewModel signInViewModel;

        public SignInPage(NavigationInfo destinationNavInfo = null)
        {
            InitializeComponent();

            signInViewModel = App.Locator.SignInViewModel;
            BindingContext = signInViewModel;

            signInViewModel.DestinationNavInfo = destinationNavInfo;

            // With no destination the page keeps its default CurrentNavIcon.
            if (destinationNavInfo != null)
                CurrentNavIcon = destinationNavInfo.SelectedBarIcon;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Text left in the user name entry means an earlier visit, so both credential values
            // are reset.
            if(!string.IsNullOrEmpty(eUserName.Text))
            {
                signInViewModel.IsOnAppearing = true;
                signInViewModel.Password.Value = signInViewModel.UserName.Value = string.Empty;
            }

            // OnDisappearing removes these behaviors, so re-adding them only when none are present
            // avoids duplicates after repeated appearances.
            if (eUserName.Behaviors.Count == 0)
            {
                eUserName.Behaviors.Add(behavioursUserName);
                ePassword.Behaviors.Add(behavioursPassword);
            }

            signInViewModel.IsRememberMeEnabled = false;

            await signInViewModel.InitializeAsync(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            eUserName.Behaviors.Remove(behavioursUserName);
            ePassword.Behaviors.Remove(behavioursPassword);

            signInViewModel.Password.Value = signInViewModel.UserName.Value = string.Empty;
        }
    }
}
