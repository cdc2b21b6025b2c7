/*
 * Page for reporting an outage, bound to the report-outage view model, which runs its own
 * appearing and disappearing work. When the user picks a suggested address, the address parts are
 * copied into the view model's address fields. The suggestion list is then hidden and the list
 * selection cleared.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportOutagePage : BaseContentPage
    {
        private ReportOutageViewModel reportOutageViewModel;

        public ReportOutagePage()
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.Outage;
            reportOutageViewModel = App.Locator.ReportOutageViewModel;
            BindingContext = reportOutageViewModel;
        }

        protected override async void OnAppearing()
        {
            // The view model's appearing work is awaited before base.OnAppearing runs.
            await reportOutageViewModel.OnAppearingAsync();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // OnDisappearingAsync is not awaited, so the page returns before that work finishes.
            reportOutageViewModel.OnDisappearingAsync();
        }

        void AddressSuggestions_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises this event again with null; this check ends
            // that second call.
            if (e.SelectedItem == null)
            {
                return;
            }

            CloudSearchAddress enteredAddress = reportOutageViewModel.SuggestedAddresses[e.SelectedItemIndex];

            // House and street are joined with a space and trimmed, e.g. "12" and "Main St" give
            // "12 Main St", while an empty house gives "Main St".
            reportOutageViewModel.lastAddress1Value = $"{enteredAddress.house} {enteredAddress.street}".Trim();
            reportOutageViewModel.Line1.Value = reportOutageViewModel.lastAddress1Value;
            reportOutageViewModel.Line2.Value = enteredAddress.unit;
            reportOutageViewModel.City.Value = enteredAddress.city;
            reportOutageViewModel.ZipCode.Value = enteredAddress.postal;
            reportOutageViewModel.IsAddressSuggestionsShowing = false;
            ((ListView)sender).SelectedItem = null;
        }
    }
}
