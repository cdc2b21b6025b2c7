/*
 * Draws outage markers for the Google Maps clustering library. A single outage item gets a
 * status-specific icon, and a cluster gets a copy of a shared base bitmap with its item count
 * painted in white at the centre. Before either kind of marker is shown, its position is tested
 * against the map's visible bounds, and the marker is hidden when it falls outside. Visible single
 * items are handed to the shared PolygonManager, while rendering a cluster removes the polygons of
 * the outages it contains. Pin data is fetched by marker title from CustomMapRenderer's static
 * lookup table, so that table must be filled before items render.
 */
using System;

using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Runtime;

using Com.Google.Maps.Android.Clustering;
using Com.Google.Maps.Android.Clustering.View;
using DALSALIN.Mobile.Droid.Renderers;
using DALSALIN.Mobile.Controls;

namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomClusterRenderer : DefaultClusterRenderer
    {
        
        /// <summary>
        /// Must be assigned before the first cluster is rendered. Each cluster draws on a copy, so
        /// this base image stays blank.
        /// </summary>
        public Bitmap clusterBitmapBase;

        /// <summary>
        /// Icon descriptors are built once per renderer from drawable resources and reused for
        /// every marker. The "My" variants serve the user's home pin and the others serve other
        /// outages.
        /// </summary>
        BitmapDescriptor outageIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_multioutages_multipinsOn3_marker_icon_offline_light);
        BitmapDescriptor PowerOnIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_poweron);
        BitmapDescriptor PowerOffIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_poweroff);

        BitmapDescriptor MyOutageWaitingIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_home_Outage_Waiting);
        BitmapDescriptor OutageWaitingIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_power_flag_Outage_Waiting);

        BitmapDescriptor MyOutageReportedIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_home_Outage_Reported);
        BitmapDescriptor OutageReportedIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_power_flag_Outage_Reported);

        BitmapDescriptor MyOutageRepairIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_home_Outage_repair);
        BitmapDescriptor OutageRepairIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_power_flag_Outage_repair);

        BitmapDescriptor MyOutageCrewIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_home_Outage_Crew);
        BitmapDescriptor OutageCrewIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_power_flag_Outage_Crew);

        BitmapDescriptor MyOutageHomeIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.Outage_home_Default);

        /// <summary>
        /// Both fields are set by the public constructor; the JNI constructor leaves them null.
        /// </summary>
        PolygonManager _polygonManager;
        GoogleMap nativeMap;

        public CustomClusterRenderer(Android.Content.Context p0, GoogleMap p1, ClusterManager p2, PolygonManager polyManager) : base(p0, p1, p2)
        {
            nativeMap = p1;
            _polygonManager = polyManager;
        }

        protected CustomClusterRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inclusive test on both axes; for example, bounds from (10,20) to (11,21) contain
        /// (10,21). Longitudes are compared directly, so when the southwest longitude is greater
        /// than the northeast one, no point matches.
        /// </summary>
        bool BoundingBoxContainsCoordinate(LatLngBounds box, LatLng coordinate)
        {
            bool latMatch = box.Southwest.Latitude <= coordinate.Latitude && coordinate.Latitude <= box.Northeast.Latitude;
            bool longMatch = box.Southwest.Longitude <= coordinate.Longitude && coordinate.Longitude <= box.Northeast.Longitude;
            
            return latMatch && longMatch;
        }

        /// <summary>
        /// Called before an individual item's marker is created; p1 is the options object the
        /// marker is built from.
        /// </summary>
        protected override void OnBeforeClusterItemRendered(Java.Lang.Object p0, MarkerOptions p1)
        {
            CustomPin outage = null;

            // Visibility and polygon processing are wrapped so that a failure there still lets the
            // icon be chosen below.
            try
            {
                var box = nativeMap.Projection.VisibleRegion.LatLngBounds;
                LatLng marker = new LatLng(p1.Position.Latitude, p1.Position.Longitude);

                if (BoundingBoxContainsCoordinate(box, marker))
                {
                    p1.Visible(true);
                    _polygonManager.ProcessMarkerOption(p1, box);
                }
                else
                {
                    p1.Visible(false);
                }
            }
            catch (Exception ex)
            {
            }

            // The marker title is looked up in the static label table. An unknown title returns
            // early and leaves the marker's default icon.
            outage = CustomMapRenderer.GetCustomPin(p1.Title);

            if (outage == null)
            {
                return;
            }

            // Each status picks an icon pair, choosing the home variant when IsHomePin is set. An
            // empty status always uses the default home icon regardless of IsHomePin. Any
            // unrecognised status falls back to the reported icons.
            switch (outage.Status)
            {
                case "Outage reported":
                    p1.SetIcon(outage.IsHomePin ? MyOutageReportedIcon: OutageReportedIcon);
                    break;
                case "":
                    p1.SetIcon(MyOutageHomeIcon);
                    break;
                case "Waiting for repairs":
                     p1.SetIcon(outage.IsHomePin ? MyOutageWaitingIcon: OutageWaitingIcon);
                    break;
                case "Repair crew onsite":
                    p1.SetIcon(outage.IsHomePin ? MyOutageRepairIcon: OutageRepairIcon);
                    break;
                case "Crew assigned":
                    p1.SetIcon(outage.IsHomePin ? MyOutageCrewIcon: OutageCrewIcon);
                    break;
                default:
                    p1.SetIcon(outage.IsHomePin ? MyOutageReportedIcon: OutageReportedIcon);
                    break;
            }
        }

        /// <summary>
        /// Called before a cluster marker is created. Visibility is set the same way as for single
        /// items, then a numbered icon is built.
        /// </summary>
        protected override void OnBeforeClusterRendered(ICluster p0, MarkerOptions p1)
        {
            try
            {
                var box = nativeMap.Projection.VisibleRegion.LatLngBounds;
                LatLng marker = new LatLng(p1.Position.Latitude, p1.Position.Longitude);

                var p = nativeMap.Projection.ToScreenLocation(new LatLng(p1.Position.Latitude, p1.Position.Longitude));
                if (BoundingBoxContainsCoordinate(box, marker))
                {
                    p1.Visible(true);
                }
                else
                {
                    p1.Visible(false);
                }
            }
            catch (Exception ex)
            {
            }

            // White 36-pixel text, centred horizontally on the x coordinate passed to DrawText.
            Paint textPaint = new Paint();
            textPaint.Color = Android.Graphics.Color.White;
            textPaint.TextSize = 36;
            textPaint.TextAlign = Android.Graphics.Paint.Align.Center;

            Rect itemCountRect = new Rect();
            textPaint.GetTextBounds(p0.Items.Count.ToString(), 0, p0.Items.Count.ToString().Length, itemCountRect);

            // Drawing on a mutable copy gives each cluster its own count without changing the
            // shared base bitmap.
            Bitmap clusterBitmap = clusterBitmapBase.Copy(clusterBitmapBase.GetConfig(), true);
            int textCenterX = clusterBitmap.Width / 2;
            int textCenterY = (clusterBitmap.Height / 2) + 10; // text vertical position is not bias in comparison of the width. I add 10 to make it equal

            Canvas canvas = new Canvas(clusterBitmap);
            // With Align.Center, x is the middle of the text and y is its baseline. For example, a
            // 100x100 base with 12 items draws "12" centred at x 50 with its baseline at y 60.
            canvas.DrawText(p0.Items.Count.ToString(), textCenterX, textCenterY, textPaint);

            // Outages absorbed into a cluster lose their region polygons. The item's Snippet is
            // the polygon key: the map polygon is removed first, then the manager's entry is
            // dropped.
            foreach (OutageClusterItem outage in p0.Items)
            {
                if (_polygonManager.HasPolygon(outage.Snippet))
                {
                    _polygonManager.GetPolygon(outage.Snippet).Polygon.Remove();
                    _polygonManager.RemovePolygon(outage.Snippet);
                }
            }

            // The finished copy becomes the cluster marker's icon.
            p1.SetIcon(BitmapDescriptorFactory.FromBitmap(clusterBitmap));
        }
    }
}
