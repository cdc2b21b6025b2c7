using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// The rebates tab of MainPage; the app has no rebates content, so the page shows only its title.
    /// </summary>
    public class RebatesPage : ContentPage
    {
    }
}
