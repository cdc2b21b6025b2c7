/*
 * Android renderer for BorderlessEntry that clears the native entry's background drawable when it
 * is first attached and shows black text while the entry is disabled. Both OnElementChanged and
 * IsEnabled property changes route into UpdateDisabledTextColor. That method saves the native text
 * colors in a field before the first black override and puts them back once the entry is enabled
 * again.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(BorderlessEntry), typeof(BorderlessEntryRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Colors captured before the black override; null means no override is active, which stops
        /// a second disabled update from saving black as the colors to restore.
        /// </summary>
        private ColorStateList _enabledTextColors;

        public BorderlessEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && Control != null)
            {
                UpdateDisabledTextColor();
            }
        }

        private void UpdateDisabledTextColor()
        {
            if (!Control.Enabled)
            {
                if (_enabledTextColors == null)
                {
                    _enabledTextColors = Control.TextColors;
                }
                Control.SetTextColor(Android.Graphics.Color.Black);
            }
            else if (_enabledTextColors != null)
            {
                Control.SetTextColor(_enabledTextColors);
                _enabledTextColors = null;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);


            if (e.OldElement == null)
            {
                Control.Background = null;
            }

            // Checked on every element change and on enabled changes, so disabled entries get black text.
            UpdateDisabledTextColor();
        }
    }
}
