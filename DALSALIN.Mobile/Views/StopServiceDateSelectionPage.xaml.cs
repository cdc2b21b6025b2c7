/*
 * Sets up the stop-service date selection screen by loading its XAML, marking the account icon in
 * the navigation bar, binding to a view model from the app's locator and asking it to fill its
 * date range.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceDateSelectionPage : BaseContentPage
    {
        private DALSALIN.Mobile.ViewModels.StopServiceDateSelectionViewModel stopServiceDateSelectionViewModel;

        public StopServiceDateSelectionPage()
        {
            InitializeComponent();
            CurrentNavIcon = Enums.NavigationBarIconType.MyAccount;
            stopServiceDateSelectionViewModel = App.Locator.StopServiceDateSelectionViewModel;
            BindingContext = stopServiceDateSelectionViewModel;
            // The range is filled after the binding context is set, each time the page is
            // constructed.
            stopServiceDateSelectionViewModel.PopulateStopServiceDateRange();
        }
    }
}
