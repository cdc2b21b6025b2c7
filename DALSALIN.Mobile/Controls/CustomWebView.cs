/*
 * A WebView with a bindable Uri string whose binding defaults to two way, so a value set on the
 * control can flow back to its bound source.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(CustomWebView), null, BindingMode.TwoWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
