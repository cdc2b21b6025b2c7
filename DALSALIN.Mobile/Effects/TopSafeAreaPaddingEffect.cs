using Xamarin.Forms;

namespace DALSALIN.Mobile.Effects
{
    /// <summary>
    /// Pads the element by the device's top safe-area inset only (resolved by the platform project).
    /// </summary>
    public class TopSafeAreaPaddingEffect : RoutingEffect
    {
        public TopSafeAreaPaddingEffect() : base("DALSALIN.TopSafeAreaPaddingEffect")
        {
        }
    }
}
