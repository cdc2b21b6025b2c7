/*
 * Google Map camera-idle listener that, once the camera stops, reclusters, forwards the idle event
 * to the cluster manager and then lets PolygonManager show or hide markers and draw or drop outage
 * polygons for the new view. The polygon pass and zoom refresh are timed and the milliseconds
 * written to the debug log. OnCameraIdleTest is a lighter variant that only toggles marker and
 * cluster visibility against the visible bounds before forwarding the idle event, without
 * reclustering or polygons.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using Com.Google.Maps.Android.Clustering;
using System.Collections.Generic;
using System.Diagnostics;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class ClusterOnCameraIdleListener : Java.Lang.Object, GoogleMap.IOnCameraIdleListener
    {
        PolygonManager _polygonManager;
        ClusterManager _clusterManager;
        GoogleMap _nativeMap;
        float _currentZoom;
        Dictionary<string, Polygon> _outageRegions = new Dictionary<string, Polygon>();

        public ClusterOnCameraIdleListener(ClusterManager clusterManager, GoogleMap nativeMap, PolygonManager polyManager)
        {
            _clusterManager = clusterManager;
            _nativeMap = nativeMap;
            _polygonManager = polyManager;
            _currentZoom = _nativeMap.CameraPosition.Zoom;
        }

        /// <summary>
        /// Inclusive test of a point against a box's southwest and northeast corners, returning
        /// false at the first failed bound; with southwest (10, 20) and northeast (11, 21), the
        /// point (10.5, 21) is inside because edges count.
        /// </summary>
        bool BoundingBoxContainsCoordinate(LatLngBounds box, LatLng coordinate)
        {
            var southwestWithinNorth = box.Southwest.Latitude <= coordinate.Latitude;
            if (!southwestWithinNorth) { return false; }

            var northWithinEast = coordinate.Latitude <= box.Northeast.Latitude;
            if (!northWithinEast) { return false; }

            var southwestWithinEast = box.Southwest.Longitude <= coordinate.Longitude;
            if (!southwestWithinEast) { return false; }

            var eastWithinNorthEast = coordinate.Longitude <= box.Northeast.Longitude;
            if (!eastWithinNorthEast) { return false; }

            return true;
        }

        public void OnCameraIdleTest()
        {
            try
            {
                LatLngBounds viewable = _nativeMap.Projection.VisibleRegion.LatLngBounds;
                foreach (var marker in _clusterManager.MarkerCollection.Markers)
                {
                    LatLng latLng = new LatLng(marker.Position.Latitude, marker.Position.Longitude);
                    if (BoundingBoxContainsCoordinate(viewable, latLng))
                    {
                        marker.Visible = true;
                    }
                    else
                    {
                        marker.Visible = false;
                    }
                }

                foreach (var cluster in _clusterManager.ClusterMarkerCollection.Markers)
                {
                    LatLng latLng = new LatLng(cluster.Position.Latitude, cluster.Position.Longitude);
                    if (BoundingBoxContainsCoordinate(viewable, latLng))
                    {
                        cluster.Visible = true;
                    }
                    else
                    {
                        cluster.Visible = false;
                    }
                }
            }
            catch { }
            _clusterManager.OnCameraIdle();
        }

        public void OnCameraIdle()
        {
            _clusterManager.Cluster();
            _clusterManager.OnCameraIdle();

            Stopwatch stopWatch = Stopwatch.StartNew();
            // Runs after both cluster-manager calls, so its pass reads the marker collections they
            // leave.
            _polygonManager.ProcessVisibleMarkers();
            _currentZoom = _nativeMap.CameraPosition.Zoom;
            stopWatch.Stop();

            Log.Debug("Elapsed custom camera idle process time:  ", stopWatch.ElapsedMilliseconds.ToString());
        }
    }
}
