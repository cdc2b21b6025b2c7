/*
 * Page code-behind that binds to the locator's redirect view model and, on each appearance, awaits
 * that model's appearing handler.
 */
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class RedirectPage : BaseContentPage
    {
        #region Constructor
        public RedirectPage()
        {
            InitializeComponent();
            BindingContext = App.Locator.RedirectAppViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The override must stay async void, so exceptions thrown here never reach a caller
            // that awaits them.
            await App.Locator.RedirectAppViewModel.OnAppearingAsync();
        }
        #endregion
    }
}
