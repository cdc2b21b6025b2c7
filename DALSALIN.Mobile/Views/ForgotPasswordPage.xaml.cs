/*
 * Builds the forgot-password screen by taking its view model from the app locator, resetting it,
 * and binding the page to it.
 */
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BaseContentPage
    {
        private ForgotPasswordViewModel forgotpwdViewModel;

        public ForgotPasswordPage()
        {
            InitializeComponent();
            forgotpwdViewModel = App.Locator.ForgotPasswordViewModel;
            // Resetting before the binding context is set means the page's bindings first read the
            // reset values.
            forgotpwdViewModel.ResetPage();
            BindingContext = forgotpwdViewModel;
        }
    }
}
