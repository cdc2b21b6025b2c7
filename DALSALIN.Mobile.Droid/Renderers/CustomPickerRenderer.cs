/*
 * Android renderer for CustomPicker that, on first attachment, gives the native picker 15 pixels
 * of right padding, zero padding on the other sides, and at most one line of text.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile;
using DALSALIN.Mobile.Droid.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // Does nothing on re-attachment, on detachment, or before the native control exists.
            if (e.OldElement != null || Element == null)
                return;

            if (Control == null)
                return;

            Control.SetPadding(0, 0, 15, 0);
            Control.SetMaxLines(1);
        }
    }
}
