/*
 * Android renderer for CustomPickerWithBottomBorder that adds 40 pixels of bottom padding on first
 * attachment and keeps the picker's text on a single line.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile.Droid.Renderers;
using DALSALIN.Mobile;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomPickerWithBottomBorder), typeof(CustomPickerWithBottomBorderRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomPickerWithBottomBorderRenderer : PickerRenderer
    {
        public CustomPickerWithBottomBorderRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // Padding is set once, with the other three sides at 0.
            if (e.OldElement == null)
            {
                Control.SetPadding(0, 0, 0, 40);
            }
            // Runs outside the check on every element change and expects Control to be present.
            Control.SetSingleLine(true);
        }
    }
}
