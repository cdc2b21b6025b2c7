/*
 * Code-behind for the outage page. It binds the outage view model and makes two call labels open
 * the customer-service phone URI when tapped. The home button goes to the landing page or the home
 * page depending on the remember-me setting and sign-in state.
 */
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OmsOutage : BaseContentPage
    {
        OmsOutageViewModel omsOutageViewModel;

        IDalsalinNavigationService _nav = App.Locator.Navigation;

        /// <summary>
        /// A tel: URI, which OpenUrlAsync hands to the device so it can dial.
        /// </summary>
        const string DALSALIN_CUSTOMER_SERVICE_CALL = "tel:1-555-010-0199";

        public OmsOutage()
        {
            InitializeComponent();
            CurrentNavIcon = Enums.NavigationBarIconType.Outage;
            omsOutageViewModel = App.Locator.OmsOutageViewModel;
            BindingContext = omsOutageViewModel;
        }

        protected override async void OnAppearing()
        {
            // The view model's appearing work is awaited before base.OnAppearing and the gesture
            // setup run.
            await omsOutageViewModel.OnAppearingAsync();

            base.OnAppearing();

            // The cast throws InvalidCastException if App.Locator.Navigation is not a
            // NavigationService.
            _nav = (NavigationService)App.Locator.Navigation;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await App.Locator.Helper.OpenUrlAsync(DALSALIN_CUSTOMER_SERVICE_CALL);
            };

            // OnAppearing runs on every showing. Without clearing, each visit would add another
            // recognizer, and one tap would open the dialer several times.
            lblTab2Call.GestureRecognizers.Clear();
            lblTab2Call2.GestureRecognizers.Clear();
            lblTab2Call.GestureRecognizers.Add(tapGestureRecognizer);
            lblTab2Call2.GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected async void OnHomeButtonClicked(object sender, System.EventArgs e)
        {

            // A user who has neither chosen remember-me nor signed in goes to LandingPage. If
            // either one is true, the user goes to HomePage.
            if (!Settings.IsOptedForRememberMe && !App.Locator.AuthenticationService.IsAuthenticated)
            {
                await _nav.NavigateToAsync("LandingPage");
            }
            else
            {
                await _nav.NavigateToAsync("HomePage");
            }
        }
    }
}
