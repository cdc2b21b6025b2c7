using Xamarin.Forms;

namespace DALSALIN.Mobile.Effects
{
    /// <summary>
    /// Pads the element by the device's safe-area insets (resolved by the platform project).
    /// </summary>
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("DALSALIN.SafeAreaPaddingEffect")
        {
        }
    }
}
