/*
 * Android renderer for CustomEntryWithBottomBorder that sets the native entry's padding to 0 left,
 * 0 top, 20 pixels right and 50 pixels bottom, only when it is first attached rather than moved
 * from another element.
 */
using Android.Content;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntryWithBottomBorder), typeof(CustomEntryWithBottomBorderRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomEntryWithBottomBorderRenderer : EntryRenderer
    {
        public CustomEntryWithBottomBorderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                Control.SetPadding(0, 0, 20, 50);
            }
        }
    }
}
