/*
 * Zooms the map to fit a tapped cluster: the lowest and highest latitude and longitude of its
 * items become the southwest and northeast corners of a bounds the camera animates to with 100
 * pixels of padding. Returns true to consume the tap, false if anything throws.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering;
using DALSALIN.Mobile.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomOnClusterClickListener : Java.Lang.Object, ClusterManager.IOnClusterClickListener
    {
        public GoogleMap Map;
        public CustomMap CustomMap;

        public bool OnClusterClick(ICluster p0)
        {
            try
            {
                // Items at (1, 5) and (3, 2) give southwest (1, 2) and northeast (3, 5).
                List<IClusterItem> all = p0.Items.Cast<IClusterItem>().ToList();
                double neLat = all.Max(x => x.Position.Latitude);
                double neLong = all.Max(x => x.Position.Longitude);
                double swLat = all.Min(x => x.Position.Latitude);
                double swLong = all.Min(x => x.Position.Longitude);

                LatLng min = new LatLng(swLat, swLong);
                LatLng max = new LatLng(neLat, neLong);

                LatLngBounds bounds = new LatLngBounds(min, max);
                Map.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 100));
                return true;
            }
            catch
            { return false; }
        }
    }
}
