/*
 * Forwards a tap on a single clustered outage to CustomMap.PinClickedCallback, passing the item's
 * snippet.
 */
using System;

using Android.Gms.Maps.Model;

using Com.Google.Maps.Android.Clustering;
using DALSALIN.Mobile.Controls;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomOnClusterItemClickListener : Java.Lang.Object, ClusterManager.IOnClusterItemClickListener
    {
        public CustomMap CustomMap;

        /// <summary>
        /// Returning true marks the click as handled. Any exception, including one from an unset
        /// CustomMap or a non-item argument, returns false instead.
        /// </summary>
        public bool OnClusterItemClick(Java.Lang.Object p0)
        {
            try
            {
                var x = p0 as Com.Google.Maps.Android.Clustering.IClusterItem;

                CustomMap.PinClickedCallback(x.Snippet);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
