/*
 * Declares four attached colour properties that are set on the switch itself, plus a routing
 * effect that resolves to the platform effect by id.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Effects
{
    /// <summary>
    /// Routes to the platform SwitchEffect, which tints the switch track and thumb from these
    /// attached colours.
    /// </summary>
    public class SwitchColorEffect : RoutingEffect
    {
        /// <summary>
        /// All four properties default to Color.Default and have no change callback, so setting
        /// them does nothing by itself.
        /// </summary>
        public static readonly BindableProperty TrueColorProperty =
            BindableProperty.CreateAttached("TrueColor", typeof(Color), typeof(SwitchColorEffect), Color.Default);

        public static readonly BindableProperty FalseColorProperty =
            BindableProperty.CreateAttached("FalseColor", typeof(Color), typeof(SwitchColorEffect), Color.Default);

        public static readonly BindableProperty ThumbColorProperty =
            BindableProperty.CreateAttached("ThumbColor", typeof(Color), typeof(SwitchColorEffect), Color.Default);

        public static readonly BindableProperty FalseThumbColorProperty =
            BindableProperty.CreateAttached("FalseThumbColor", typeof(Color), typeof(SwitchColorEffect), Color.Default);

        /// <summary>
        /// The effect is resolved by this id when the effect is added to an element.
        /// </summary>
        public SwitchColorEffect() : base("DALSALIN.SwitchEffect")
        {
        }
    }
}
