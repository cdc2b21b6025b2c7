/*
 * Handles taps on outage polygons by passing the polygon's Tag text, which PolygonManager sets to
 * the marker title, to CustomMap's PinClickedCallback.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using DALSALIN.Mobile.Controls;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class OutageRegionOnPolygonClickListener : Java.Lang.Object, GoogleMap.IOnPolygonClickListener
    {
        public CustomMap CustomMap;

        public void OnPolygonClick(Polygon polygon)
        {
            CustomMap.PinClickedCallback.Invoke(polygon.Tag.ToString());
        }
    }
}
