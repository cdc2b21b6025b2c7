/*
 * Xamarin.Forms view built from compiled XAML, exposing its delete button so the containing code
 * can attach its own handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutageNotificationView : ContentView
    {
        public Button DeleteButton => btnDelete;
        public OutageNotificationView()
        {
            InitializeComponent();
        }
    }
}
