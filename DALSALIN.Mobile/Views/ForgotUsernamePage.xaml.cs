/*
 * Builds the forgot-username page, takes its view model from App.Locator, resets it and makes it
 * the page's binding context.
 */
using DALSALIN.Mobile.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ForgotUsernamePage : BaseContentPage {
    readonly ForgotUsernameViewModel forgotUsernameViewModel;

    public ForgotUsernamePage() {
      InitializeComponent();
      forgotUsernameViewModel = App.Locator.ForgotUsernameViewModel;
      // Reset runs before binding, so the page binds to the reset state.
      forgotUsernameViewModel.ResetPage();
      BindingContext = forgotUsernameViewModel;
    }
  }
}
