using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    /// <summary>
    /// A WebView whose page can be pinch-zoomed and may set third-party cookies (by its platform renderer).
    /// </summary>
    public class ZoomWebView : WebView
    {
    }
}
