/*
 * Sets up the stop-service summary page. Both installment lists get their rows from
 * CreateArrangementItemCell, the view model comes from App.Locator and becomes the binding
 * context, and loading then starts.
 */
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceSummaryPage : BaseContentPage
    {
        private StopServiceSummaryViewModel stopServiceSummaryViewModel;
        public StopServiceSummaryPage()
        {
            InitializeComponent();
            installmentsList.ItemTemplate = new DataTemplate(CreateArrangementItemCell);
            billingInstallmentsList.ItemTemplate = new DataTemplate(CreateArrangementItemCell);
            CurrentNavIcon = NavigationBarIconType.MyAccount;
            stopServiceSummaryViewModel = App.Locator.StopServiceSummaryViewModel;
            BindingContext = stopServiceSummaryViewModel;
            // Not awaited: the constructor returns while loading runs, and the results reach the
            // page through bindings.
            stopServiceSummaryViewModel.OnLoadAsync();
        }
    }
}
