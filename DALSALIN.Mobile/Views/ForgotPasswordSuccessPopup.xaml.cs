/*
 * Builds the compiled XAML page for the forgot-password success popup and binds it to a view model
 * fetched from the app's locator.
 */
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPasswordSuccessPopup : BaseContentPage
	{
		ForgotPasswordSuccessPopupViewModel forgotUsernameViewModel;
		public ForgotPasswordSuccessPopup()
		{
			InitializeComponent();
			forgotUsernameViewModel = App.Locator.ForgotPasswordSuccessPopupViewModel;
			// Bindings declared in the XAML resolve against this view model once it becomes the
			// binding context.
			BindingContext = forgotUsernameViewModel;
		}
	}
}
