/*
 * Code-behind for a page that builds its XAML layout, then binds it to a view model taken from the
 * app's locator.
 */
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotUsernameSuccessPopup : BaseContentPage
    {
        private ForgotUsernameSuccessPopupViewModel forgotUsernameViewModel;
        public ForgotUsernameSuccessPopup()
        {
            InitializeComponent();
            forgotUsernameViewModel = App.Locator.ForgotUsernameSuccessPopupViewModel;
            // Set after InitializeComponent, so the XAML's bindings resolve against this view
            // model.
            BindingContext = forgotUsernameViewModel;
        }
    }
}
