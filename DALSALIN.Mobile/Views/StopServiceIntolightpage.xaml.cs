/*
 * Builds a page that marks the account navigation icon as current and binds its XAML controls to a
 * view model taken from the app's shared locator.
 */
using Xamarin.Forms;
using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Views
{
    public partial class StopServiceIntolightPage : BaseContentPage
    {
        StopServiceIntolightViewModel stopServiceIntolightViewModel;
        public StopServiceIntolightPage()
        {
            InitializeComponent();
            CurrentNavIcon = DALSALIN.Mobile.Enums.NavigationBarIconType.MyAccount;
            stopServiceIntolightViewModel = App.Locator.StopServiceIntolightViewModel;
            // Set after InitializeComponent, so the bindings that the XAML declares resolve
            // against this view model.
            BindingContext = stopServiceIntolightViewModel;
        }
    }
}
