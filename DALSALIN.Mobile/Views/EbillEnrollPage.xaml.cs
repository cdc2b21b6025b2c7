/*
 * Code-behind for the e-bill enrollment page. It takes its view model from App.Locator, hides the
 * confirmation pop-up and binds the view model. On appearing it awaits the view model's appearing
 * logic and then its load initializer; on disappearing it calls the view model's disappearing
 * logic.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EbillEnrollPage : BaseContentPage
    {
        private EbillEnrollViewModel ebillEnrollViewModel;

        public EbillEnrollPage()
        {
            try
            {
                InitializeComponent();

                CurrentNavIcon = NavigationBarIconType.MyAccount;
                ebillEnrollViewModel = App.Locator.EbillEnrollViewModel;
                // Reset before binding so the page opens with the confirmation pop-up hidden.
                ebillEnrollViewModel.IsConfirmationPopUpVisible = false;
                BindingContext = ebillEnrollViewModel;
            }
            catch (System.Exception ex)
            {
                // Any failure during setup is logged with the method tagged ".ctor" and is not
                // rethrown.
                App.Telemetry.Error(ex, GetType(), ".ctor");
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await this.ebillEnrollViewModel.OnAppearingAsync();
            // Loading starts only after OnAppearingAsync has completed, because the two calls are
            // awaited in sequence.
            await this.ebillEnrollViewModel.OnLoadInitializer(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.ebillEnrollViewModel.OnDisappearingAsync();
        }
    }
}
