/*
 * Code-behind that builds the page's XAML, marks the MyAccount navigation icon as current, and
 * binds the page to the view model supplied by App.Locator.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartMoveStopLandingPage : BaseContentPage
    {
        StartMoveStopLandingPageViewModel startMoveStopLandingPageViewModel;
        public StartMoveStopLandingPage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            // The view model is taken from App.Locator rather than created here, and is kept in a
            // field as well as set as BindingContext.
            startMoveStopLandingPageViewModel = App.Locator.StartMoveStopLandingPageViewModel;
            BindingContext = startMoveStopLandingPageViewModel;
        }
    }
}
