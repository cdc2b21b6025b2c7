/*
 * Android renderer for CustomButton that shows the text in the element's TextColor while enabled
 * and in white while disabled. The colour is applied when an element is first attached and again
 * whenever IsEnabled changes.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile.Droid.Renderers;
using DALSALIN.Mobile;
using Xamarin.Forms;
using System.ComponentModel;

[assembly: ExportRenderer(typeof(CustomButton), typeof(CustomButtonRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{

    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Colours are set only when a fresh element is attached, not on re-attachment or
            // detachment.
            if (e.OldElement != null || Element == null)
                return;

            if (Control != null)
            {
                SetColors();
            }

        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only IsEnabled triggers recolouring here. A change to TextColor alone does not call
            // SetColors.
            if (e.PropertyName == "IsEnabled")
            {
                SetColors();
            }
        }


        /// <summary>
        /// Does nothing until both the native control and the element exist. For example, a
        /// disabled button with blue TextColor shows white text and turns blue again once enabled.
        /// </summary>
        void SetColors()
        {
            if (Control != null && Element != null)
            {
                Control.SetTextColor(Element.IsEnabled ? Element.TextColor.ToAndroid() : Android.Graphics.Color.White);
            }
        }
    }
}
