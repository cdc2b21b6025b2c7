/*
 * Code-behind for a XAML page derived from BaseContentPage, whose only logic loads its compiled
 * layout.
 */
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopServiceMailingAddressPage : BaseContentPage
    {
        public StopServiceMailingAddressPage()
        {
            // Must run before any XAML-named element is touched.
            InitializeComponent();
        }
    }
}
