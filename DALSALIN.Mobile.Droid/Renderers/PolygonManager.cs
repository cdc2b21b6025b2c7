/*
 * Swaps outage markers for drawn outage polygons depending on how large an outage's area appears
 * on screen. ProcessVisibleMarkers is the entry point after each camera move. Markers in view go
 * through ProcessMarker, which hides a marker and draws its outline once the projected corners of
 * its bounding box lie more than 62 pixels apart. Clusters are then shown or hidden by the visible
 * bounds, and polygons whose box has shrunk below 62 pixels are removed from the map. Drawn
 * polygons are tracked by marker title so each title gets at most one.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using Com.Google.Maps.Android.Clustering;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Utilities;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class PolygonManager
    {
        ClusterManager _clusterManager;
        GoogleMap _nativeMap;
        /// <summary>
        /// Shared builder for every polygon; fill, stroke and clickability are set once here, and
        /// only its point list changes per outline.
        /// </summary>
        PolygonOptions _polygonOptions;
        float _mapZoom;
        /// <summary>
        /// Maps a marker title to its drawn polygon and the box used to decide its removal; a
        /// present key means the polygon is on the map.
        /// </summary>
        Dictionary<string, OutagePolygon> _outageRegions = new Dictionary<string, OutagePolygon>();

        public PolygonManager(GoogleMap map, ClusterManager clusterManager)
        {
            _clusterManager = clusterManager;
            _nativeMap = map;
            _polygonOptions = new PolygonOptions();
            _polygonOptions.InvokeFillColor(1727987712);
            _polygonOptions.InvokeStrokeColor(Android.Graphics.Color.Rgb(196, 31, 61));
            _polygonOptions.InvokeStrokeWidth(5);
            _polygonOptions.Clickable(true);
            _mapZoom = _nativeMap.CameraPosition.Zoom;
        }

        public bool HasPolygon(string key)
        {
            return _outageRegions.ContainsKey(key);
        }

        /// <summary>
        /// Indexes directly, so a missing key throws KeyNotFoundException; check HasPolygon first.
        /// </summary>
        public OutagePolygon GetPolygon(string key)
        {
            return _outageRegions[key];
        }

        /// <summary>
        /// Drops only the tracking entry; it does not remove the drawn polygon from the map.
        /// </summary>
        public void RemovePolygon(string key)
        {
            _outageRegions.Remove(key);
        }

        /// <summary>
        /// Shows the marker first, then, for a pin found by the marker's title that has a bounding
        /// box and points, measures the pixel length of the box diagonal at the current projection.
        /// </summary>
        public void ProcessMarker(Marker marker, LatLngBounds bounds)
        {
            marker.Visible = true;
            CustomPin outagePin = CustomMapRenderer.GetCustomPin(marker.Title);
            if (outagePin != null && (outagePin.BoundingBox != null && outagePin.Points.IsNotNullAndCountNotZero()))
            {
                LatLng anchorMax = new LatLng(outagePin.BoundingBox.Max.Latitude, outagePin.BoundingBox.Max.Longitude);
                LatLng anchorMin = new LatLng(outagePin.BoundingBox.Min.Latitude, outagePin.BoundingBox.Min.Longitude);

                Android.Graphics.Point anchorMaxPoint = _nativeMap.Projection.ToScreenLocation(anchorMax);
                Android.Graphics.Point anchorMinPoint = _nativeMap.Projection.ToScreenLocation(anchorMin);

                double distInPoints = DistanceTo(anchorMinPoint, anchorMaxPoint);

                // Example: corners projected to (100, 100) and (150, 140) are 64.03 pixels apart,
                // so the marker is hidden and its polygon drawn if none exists for the title.
                if (distInPoints > 62d)
                {
                    marker.Visible = false;
                    if (!_outageRegions.ContainsKey(marker.Title))
                    {
                        // The shared options still hold the previous outline; without clearing,
                        // its points would be joined into this polygon.
                        _polygonOptions.Points.Clear();
                        foreach (var point in outagePin.Points)
                        {
                            _polygonOptions.Add(new LatLng(point.Latitude, point.Longitude));
                        }
                        Polygon mapPolygon = _nativeMap.AddPolygon(_polygonOptions);
                        // The title in Tag is what the polygon click listener hands to the map's
                        // callback.
                        mapPolygon.Tag = marker.Title;
                        _outageRegions.Add(marker.Title, new OutagePolygon(mapPolygon, new LatLngBounds(anchorMin, anchorMax)));
                    }
                }
            }
        }

        /// <summary>
        /// Same size test as ProcessMarker but applied to MarkerOptions, so visibility is set on a
        /// marker before it is added to the map.
        /// </summary>
        public void ProcessMarkerOption(MarkerOptions marker, LatLngBounds bounds)
        {
            marker.Visible(true);
            CustomPin outagePin = CustomMapRenderer.GetCustomPin(marker.Title);
            if (outagePin != null)
            {
                if (outagePin?.BoundingBox != null && outagePin.Points.IsNotNullAndCountNotZero())
                {
                    LatLng anchorMax = new LatLng(outagePin.BoundingBox.Max.Latitude, outagePin.BoundingBox.Max.Longitude);
                    LatLng anchorMin = new LatLng(outagePin.BoundingBox.Min.Latitude, outagePin.BoundingBox.Min.Longitude);

                    Android.Graphics.Point anchorMaxPoint = _nativeMap.Projection.ToScreenLocation(anchorMax);
                    Android.Graphics.Point anchorMinPoint = _nativeMap.Projection.ToScreenLocation(anchorMin);

                    double distInPoints = DistanceTo(anchorMinPoint, anchorMaxPoint);

                    if (distInPoints > 62d)
                    {
                        marker.Visible(false);

                        if (!_outageRegions.ContainsKey(marker.Title))
                        {
                            _polygonOptions.Points.Clear();
                            foreach (var point in outagePin.Points)
                            {
                                _polygonOptions.Add(new LatLng(point.Latitude, point.Longitude));
                            }
                            Polygon mapPolygon = _nativeMap.AddPolygon(_polygonOptions);
                            mapPolygon.Tag = marker.Title;
                            _outageRegions.Add(marker.Title, new OutagePolygon(mapPolygon, new LatLngBounds(anchorMin, anchorMax)));
                        }
                    }
                }
            }
        }

        public void ProcessVisibleMarkers()
        {
            LatLngBounds viewable = _nativeMap.Projection.VisibleRegion.LatLngBounds;
            foreach (var marker in _clusterManager.MarkerCollection.Markers)
            {
                if (BoundingBoxContainsCoordinate(viewable, marker.Position))
                {
                    ProcessMarker(marker, viewable);
                }
                else
                {
                    marker.Visible = false;
                }
            }

            foreach (var cluster in _clusterManager.ClusterMarkerCollection.Markers)
            {
                if (BoundingBoxContainsCoordinate(viewable, cluster.Position))
                {
                    cluster.Visible = true;
                }
                else
                {
                    cluster.Visible = false;
                }
            }

            // Keys are gathered and removed after the loop because removing from the dictionary
            // while enumerating it throws.
            List<string> removeMarkers = new List<string>();
            foreach (var item in _outageRegions)
            {
                Android.Graphics.Point anchorPoint = _nativeMap.Projection.ToScreenLocation(item.Value.BoundingBox.Northeast);
                Android.Graphics.Point outagePoint = _nativeMap.Projection.ToScreenLocation(item.Value.BoundingBox.Southwest);

                double distFromPin = DistanceTo(outagePoint, anchorPoint);

                // Removal uses the same corners as creation, so an in-view marker whose box drops
                // under 62 pixels was already made visible in the first pass. At exactly 62 an
                // existing polygon is kept and no new one is drawn. Regions outside the view are
                // checked too.
                if (distFromPin < 62d)
                {
                    //Clean up polygon
                    item.Value.Polygon.Remove();
                    removeMarkers.Add(item.Key);
                }
            }

            foreach (var key in removeMarkers)
            {
                _outageRegions.Remove(key);
            }
        }

        /// <summary>
        /// Euclidean distance in screen pixels; (0, 0) to (3, 4) gives 5.
        /// </summary>
        public double DistanceTo(Android.Graphics.Point point1, Android.Graphics.Point point2)
        {
            double dx = point2.X - point1.X;
            double dy = point2.Y - point1.Y;

            return System.Math.Sqrt((dx * dx) + (dy * dy));
        }

        /// <summary>
        /// Same inclusive corner test as the camera-idle listener's, failing at the first latitude
        /// or longitude bound the coordinate falls outside.
        /// </summary>
        private bool BoundingBoxContainsCoordinate(LatLngBounds box, LatLng coordinate)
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
    }
}
