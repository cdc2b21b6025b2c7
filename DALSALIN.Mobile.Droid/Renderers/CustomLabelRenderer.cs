/*
 * Android renderer for CustomLabel that limits the native TextView to the element's MaximumLines
 * and ends overflowing text with an ellipsis.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile.Controls;
using Xamarin.Forms;
using DALSALIN.Mobile.Droid.Renderers;
using Android.Text;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{

    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Applies only on first attachment, with both the element and the native view present.
            if (e.OldElement != null || this.Element == null || this.Control == null)
                return;

            // The element is cast to CustomLabel, the type this renderer is registered for.
            this.Control.SetMaxLines((this.Element as CustomLabel).MaximumLines);
            this.Control.Ellipsize = TextUtils.TruncateAt.End;
        }
    }
}
