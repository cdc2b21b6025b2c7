/*
 * Adapts a map pin into an item the clustering library can group, copying the pin's latitude and
 * longitude into a native position and keeping the two text values it is given.
 */
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Com.Google.Maps.Android.Clustering;
using System;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class OutageClusterItem : Java.Lang.Object, IClusterItem
    {
        string _title;
        string _snippet;

        public OutageClusterItem(Xamarin.Forms.Maps.Pin outageItem, string title, string snippet)
        {
            Position = new LatLng(outageItem.Position.Latitude, outageItem.Position.Longitude);
            _title = title;
            _snippet = snippet;
        }

        /// <summary>
        /// Used by the Java bridge when wrapping an existing native object.
        /// </summary>
        public OutageClusterItem(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public LatLng Position { get; set; }

        public string Snippet => _title;

        public string Title => _snippet;
    }
}
