/*
 * Pairs a drawn map Polygon with its bounding box so both can be stored and looked up together.
 */
using Android.Gms.Maps.Model;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class OutagePolygon
    {
        public Polygon Polygon;
        public LatLngBounds BoundingBox;
        public OutagePolygon(Polygon polygon, LatLngBounds bounds)
        {
            Polygon = polygon;
            BoundingBox = bounds;
        }
    }
}
