/*
 * Builds a Xamarin.Forms page that takes its view model from the app-wide locator, binds to it,
 * and hides the navigation bar's back button.
 */
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Views
{  
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailVerificationGreeting : BaseContentPage
    {
        private EmailVerificationGreetingViewModel emailVerificationViewModel;
        public EmailVerificationGreeting()
        {
            InitializeComponent();
            // The page does not create its view model; it uses whatever instance App.Locator
            // returns.
            emailVerificationViewModel = App.Locator.EmailVerificationGreetingViewModel;
            BindingContext = emailVerificationViewModel;
            // Without a back button in the navigation bar, the user cannot step back from this
            // page that way.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
