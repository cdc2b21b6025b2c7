/*
 * Gives Forms switches on Android a "CommonStates" visual-state group once the native control
 * exists. The "On" state sets the thumb color, and the "Off" state sets both the thumb color and
 * OnColor. The group is attached to the Forms element, whose visual state manager applies these
 * setters as the switch changes state.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace DALSALIN.Mobile.Droid.Renderers
{
    class CustomSwitchRenderer : SwitchRenderer
    {
        public CustomSwitchRenderer(Context context) : base(context)
        {      }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);

            // No styling is added until the native control exists.
            if (Control == null) { return; }
            VisualStateGroup visualStateGroup = new VisualStateGroup();
            visualStateGroup.Name = "CommonStates";

            VisualState onState = new VisualState();
            onState.Name = "On";
            onState.Setters.Add(new Setter { Property = Xamarin.Forms.Switch.ThumbColorProperty, Value = "#FF009688" }); //#FF009688
            visualStateGroup.States.Add(onState);

            VisualState offState = new VisualState();
            offState.Name = "Off";
            offState.Setters.Add(new Setter { Property = Xamarin.Forms.Switch.ThumbColorProperty, Value = "#DEDEDE" }); //#DEDEDE
            offState.Setters.Add(new Setter { Property = Xamarin.Forms.Switch.OnColorProperty, Value = "#9B9B9B" }); //#9B9B9B
            visualStateGroup.States.Add(offState);
            
            VisualStateManager.GetVisualStateGroups(this.Element).Add(visualStateGroup);
        }
    }
}
