/*
 * Shows a bill as a PDF: the constructor hands the chosen bill to the PDF view model from
 * App.Locator and binds to it, and each appearance lets the view model do its loading.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFView : BaseContentPage
    {
        private PDFViewModel pdfViewModel;

        public PDFView(BillInfoMapper billInfo)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.MyBill;

            pdfViewModel = App.Locator.PDFViewModel;
            pdfViewModel.BillInfoMapperInstance = billInfo;
            // Clears any file path left on the view model from an earlier use before this bill is
            // bound.
            pdfViewModel.PdfFilePahth = null;
            BindingContext = pdfViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await pdfViewModel.OnAppearingAsync();
        }
    }
}
