/*
 * A parameterless constructor that builds the page and sets a BillBreakdownAdjustmentsViewModel
 * for StopResidentialSummary as the breakdownBillAdjustments table's own BindingContext.
 */
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    public partial class StopServiceConfirmSummaryPage : BaseContentPage
    {
        public StopServiceConfirmSummaryPage()
        {
            InitializeComponent();
            FindObjectByName<TableView>("breakdownBillAdjustments").BindingContext
               = new BillBreakdownAdjustmentsViewModel<StopResidentialSummary>();
        }
    }
}
