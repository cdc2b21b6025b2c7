/*
 * Android renderer for CustomRightSideSearchBar that moves the native search icon to the end of
 * its parent layout and makes the search plate background transparent. Both views are found
 * through their Android framework ids.
 */
using Android.Content;
using Android.Views;
using Java.Lang;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using Android.Widget;
using Android.Graphics;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomRightSideSearchBar), typeof(CustomRightSideSearchBarRenderer))]

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomRightSideSearchBarRenderer : SearchBarRenderer
    {
        public CustomRightSideSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.SearchBar> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // Looks up the framework's search_mag_icon view inside the native search control.
                var closeButtonID = Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                var closeImage = Control.FindViewById<ImageView>(closeButtonID);

                var pnlParent = (ViewGroup)closeImage.Parent;

                // Lets the icon's bounds follow its drawable's aspect ratio.
                closeImage.SetAdjustViewBounds(true);

                // Removing and re-adding the icon puts it last among its parent's children, so it
                // is laid out after the other views.
                pnlParent.RemoveView(closeImage);
                pnlParent.AddView(closeImage);

                int searchPlateId = Resources.GetIdentifier("android:id/search_plate", null, null);
                var background = Control.FindViewById(searchPlateId);

                // Clears the plate's default background so only the search bar's own background
                // shows.
                background.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }

}
