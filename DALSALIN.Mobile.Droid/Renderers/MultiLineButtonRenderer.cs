/*
 * Android renderer for MultiLineButton that removes all padding from the native button.
 */
using Android.Content;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MultiLineButton), typeof(MultiLineButtonRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class MultiLineButtonRenderer : ButtonRenderer
    {
        public MultiLineButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // Skips when the renderer moves from another element or has no element, so padding is
            // zeroed only on first attachment and only when a native control exists.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (Control != null)
            {
                Control.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
