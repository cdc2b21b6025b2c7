/*
 * Code-behind page that takes its view model from the app locator, hides the view model's
 * confirmation popup, and binds the page to it. The page's appearing and disappearing events are
 * forwarded to that view model.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EbillUnenrollPage : BaseContentPage
    {
        private EbillUnenrollViewModel ebillunenrollViewModel;
        public EbillUnenrollPage()
        {
            // Any failure during setup is sent to telemetry with the ".ctor" tag rather than
            // thrown, so the page is still created.
            try
            {
                InitializeComponent();
                CurrentNavIcon = NavigationBarIconType.MyAccount;
                ebillunenrollViewModel = App.Locator.EbillUnenrollViewModel;
                ebillunenrollViewModel.IsConfirmationPopUpVisible = false;
                this.BindingContext = ebillunenrollViewModel;
            }
            catch (System.Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Each call is awaited, so initialization finishes before OnAppearingAsync begins.
            await ebillunenrollViewModel.OnLoadInitializer(true);
            await ebillunenrollViewModel.OnAppearingAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This call is not awaited, so the page does not wait for it to finish.
            ebillunenrollViewModel.OnDisappearingAsync();
        }
    }
}
