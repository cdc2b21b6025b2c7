/*
 * Android renderer for BorderlessPicker that removes the native picker's background and sets its
 * margins and padding to zero, so the picker draws with no border or inset.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile;
using DALSALIN.Mobile.Droid.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BorderlessPicker), typeof(BorderlessPickerRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class BorderlessPickerRenderer : PickerRenderer
    {
        public BorderlessPickerRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // The native control is restyled only on first attachment, when there is no previous
            // element.
            if (e.OldElement == null)
            {
                Control.Background = null;
                // The margin params copy the control's current layout parameters, so width and
                // height stay as they were while all four margins become 0. The same object is
                // assigned to both the renderer and the control.
                var param = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                param.SetMargins(0, 0, 0, 0);
                LayoutParameters = param;
                Control.LayoutParameters = param;
                Control.SetPadding(0, 0, 0, 0);
                this.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
