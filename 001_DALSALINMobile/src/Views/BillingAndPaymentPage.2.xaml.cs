using Akavache;
using DALSALIN.Mobile.Constants;
using DALSALIN.Mobile.ContentService;
using DALSALIN.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingAndPaymentPage : BaseContentPage
    {
        public BillingAndPaymentPage()
        {
            this.InitializeComponent();
        }
    }
}
