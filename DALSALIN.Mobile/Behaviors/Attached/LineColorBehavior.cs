/*
 * Two attached properties work together to tint an underline. ApplyLineColor adds or removes one
 * platform effect on a View, looked up by its resolve id, and LineColor holds the colour that
 * effect uses. Objects that are not Views are ignored.
 */
using System.Linq;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Behaviors.Attached
{
    /// <summary>
    /// Attached properties that tint the underline of an Entry or Picker. ApplyLineColor adds the
    /// platform line-colour effect, which reads LineColor.
    /// </summary>
    public static class LineColorBehavior
    {
        /// <summary>
        /// OnApplyLineColorChanged uses this id to resolve the effect and also to find an effect it
        /// added earlier in view.Effects.
        /// </summary>
        private const string EntryLineColorEffectId = "DALSALIN.EntryLineColorEffect";

        public static readonly BindableProperty ApplyLineColorProperty =
            BindableProperty.CreateAttached("ApplyLineColor", typeof(bool), typeof(LineColorBehavior), false,
            propertyChanged: OnApplyLineColorChanged);

        /// <summary>
        /// This property has no change callback, so changing LineColor never adds or removes the
        /// effect.
        /// </summary>
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(LineColorBehavior), Color.Default);

        public static bool GetApplyLineColor(BindableObject view)
        {
            return (bool)view.GetValue(ApplyLineColorProperty);
        }

        public static void SetApplyLineColor(BindableObject view, bool value)
        {
            view.SetValue(ApplyLineColorProperty, value);
        }

        public static Color GetLineColor(BindableObject view)
        {
            return (Color)view.GetValue(LineColorProperty);
        }

        public static void SetLineColor(BindableObject view, Color value)
        {
            view.SetValue(LineColorProperty, value);
        }

        private static void OnApplyLineColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            // Adding only when this lookup finds nothing keeps the effect from being added twice
            // when true is set again. False removes the instance found here.
            var effect = view.Effects.FirstOrDefault(e => e.ResolveId == EntryLineColorEffectId);
            if ((bool)newValue)
            {
                if (effect == null)
                    view.Effects.Add(Effect.Resolve(EntryLineColorEffectId));
            }
            else if (effect != null)
            {
                view.Effects.Remove(effect);
            }
        }
    }
}
