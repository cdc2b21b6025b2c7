using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// The navigation shell the app's pages are pushed on; NavigationService drives it.
    /// </summary>
    public class CustomNavigationView : NavigationPage
    {
        public CustomNavigationView(Page root) : base(root)
        {
        }
    }
}
