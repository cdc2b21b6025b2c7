/*
 * Code-behind for a XAML view compiled at build time; it only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PAAccountBalanceView
    {
        public PAAccountBalanceView()
        {
            // Creates the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
