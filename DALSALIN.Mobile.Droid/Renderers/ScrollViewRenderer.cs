/*
 * Android renderer for MenuScrollView that reports element-change exceptions to telemetry instead
 * of letting them propagate. It also skips the base detach handling when no element is attached.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile;
using DALSALIN.Mobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(MenuScrollView), typeof(ScrollViewRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class ScrollViewRenderer : Xamarin.Forms.Platform.Android.ScrollViewRenderer
    {
        public ScrollViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        { 
            try
            {
                base.OnElementChanged(e);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnElementChanged");
            }
        }

        /// <summary>
        /// With no element attached, the base call is skipped and detaching does nothing here.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            if(Element == null)
            {
                return;
            }
            base.OnDetachedFromWindow();
        }
    }
}
