/*
 * Binds the page to the locator's security-question view model. When the page appears, it removes
 * the sign-in page from the navigation stack so that going back cannot return to it. When it
 * disappears, it clears the answers and validation results held in the create-question view model
 * from the locator.
 */
using System.Linq;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetUpSecurityQuestion : BaseContentPage
    {
        private SetUpSecurityQuestionViewModal SetUpSecurityQuestionViewModal;
        public SetUpSecurityQuestion()
        {
            InitializeComponent();

            SetUpSecurityQuestionViewModal = App.Locator.SetUpSecurityQuestionViewModal;

            BindingContext = SetUpSecurityQuestionViewModal;

            // Sets the label on the locator's create-question view model, not on this page's
            // binding context.
            App.Locator.CreateSecurityQuestionViewModal.ButtonText = "Submit";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {

                var navService = (NavigationService)App.Locator.Navigation;
                // Matches by the type the navigation service maps to the "SignInPage" key, and
                // only the first matching page is removed.
                var loginPage = navService.NavigationPage.Navigation.NavigationStack
                    .FirstOrDefault(q => q.GetType() == navService.GetTypeFromKey("SignInPage"));
                if (loginPage != null)
                {
                    Navigation.RemovePage(loginPage);
                }
            }
            catch (System.Exception ex)
            {                
                // Errors are logged and swallowed so that the page still appears.
                App.Telemetry.Error(ex, GetType(), "OnAppearing");
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // All four answers lose their validation flags and then their values, so the next use
            // starts empty.
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionAnswer.IsValid = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionTwoAnswer.IsValid = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionThreeAnswer.IsValid = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionFourAnswer.IsValid = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionAnswer.Value = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionTwoAnswer.Value = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionThreeAnswer.Value = null;
            App.Locator.CreateSecurityQuestionViewModal.SecurityQuestionFourAnswer.Value = null;
        }

        protected override bool OnBackButtonPressed() 
        {
            return base.OnBackButtonPressed();
        }
    }
}
