using Android.Content;
using Android.Graphics;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(BorderlessEntry), typeof(BorderlessEntryRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    /// <summary>
    /// Strips the native underline and forces black text on disabled entries.
    /// </summary>
    public class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);


            if (e.OldElement == null)
            {
                // Clearing the background removes the underline. This is done once per attach.
                Control.Background = null;
            }

            // Checked on every element change, so disabled entries get black text.
            if (!Control.Enabled)
            {
                Control.SetTextColor(Android.Graphics.Color.Black);
            }
        }
    }
}
