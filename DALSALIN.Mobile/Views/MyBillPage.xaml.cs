/*
 * Content page whose constructor builds its user interface from the MyBillPage XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.Views
{
    public partial class MyBillPage : ContentPage
    {
        public MyBillPage()
        {
            InitializeComponent();
        }
        private void __InitComponentRuntime()
        {
            // Parses this page's XAML at runtime and applies it to this instance.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MyBillPage));
        }
    }
}
