using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using DALSALIN.Mobile.Services.Dependency;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotConnectedPage : BaseContentPage
    {
        public NotConnectedPage()
        {
            InitializeComponent();
        }

        // Override OnBackButtonPressed so that the back button closes
        // the application instead of navigating away from this page.
        protected override bool OnBackButtonPressed()
        {
            var dependency = DependencyService.Get<ICloseApplication>();
            dependency?.closeApplication();

            return true;
        }
    }
}
