/*
 * Android renderer for CustomMap that shows the map's CustomPins through the Google Maps
 * clustering library rather than as plain markers. When the native map is ready, it creates the
 * ClusterManager, a PolygonManager, a CustomClusterRenderer and the click and camera listeners. It
 * then loads each pin as a cluster item and fills a static label-to-pin table that the cluster
 * renderer reads to choose icons. The MessagingCenter messages RefreshOutages, ClearOutages and
 * AddOutages later reload or empty the clusters. The pin collection and lookup table are static,
 * so all instances share them and they reflect the most recently attached map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.Google.Maps.Android.Clustering;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    /// <summary>
    /// Also acts as the map's info-window adapter, matching markers to pins by position.
    /// </summary>
    public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        /// <summary>
        /// Taken from the attached CustomMap's CustomPins. Because it is static, the most recently
        /// attached map's collection is the one in use.
        /// </summary>
        static ObservableCollection<CustomPin> customPins;

        CustomMap customMap;
        /// <summary>
        /// Keyed by pin Label, so labels must be distinct: Dictionary.Add throws on a repeated key,
        /// which ends the rebuild at that pin.
        /// </summary>
        static Dictionary<string, CustomPin> pinLookupTable = new Dictionary<string, CustomPin>();

        /// <summary>
        /// Null until OnMapReady runs, so message handlers leave the clusters alone before then.
        /// </summary>
        ClusterManager clusterManager;

        public CustomMapRenderer(Context context) : base(context)
        {
            // RefreshOutages empties the clusters, rebuilds the lookup table from the current pins
            // and reclusters with one item per pin.
            MessagingCenter.Subscribe<CustomMap>(this, "RefreshOutages", (sender) =>
            {
                try
                {
                    if (clusterManager != null)
                    {
                        clusterManager.ClearItems();
                        clusterManager.Cluster();
                        pinLookupTable.Clear();

                        // Each pin is wrapped in an OutageClusterItem built from the pin, its
                        // Label and its Address.
                        var myOutageClusterItems = customPins.ToList().ConvertAll(x => new OutageClusterItem(x, x.Label, x.Address));
                        foreach (var pin in customPins)
                            pinLookupTable.Add(pin.Label, pin);

                        clusterManager.AddItems(myOutageClusterItems);
                        clusterManager.Cluster();
                    }
                }
                catch (Java.Lang.Exception jlx)
                {
                }
                catch (Exception ex)
                {
                }
            }, null);
            // ClearOutages only empties the cluster manager. The pin collection and lookup table
            // are left as they are.
            MessagingCenter.Subscribe<OutagesPage>(this, "ClearOutages", (sender) =>
            {
                try
                {
                    if (clusterManager != null)
                    {
                        clusterManager.ClearItems();
                        clusterManager.Cluster();
                    }
                }
                catch (Java.Lang.Exception jlx)
                {
                }
                catch (Exception ex)
                {
                }
            }, null);

            // AddOutages rebuilds the lookup table even before the map is ready, but adds items
            // only once the cluster manager exists. Unlike RefreshOutages, it does not clear
            // existing items first, so the new items are added beside any already present.
            MessagingCenter.Subscribe<OutagesPage>(this, "AddOutages", (sender) =>
            {
                try
                {
                    pinLookupTable.Clear();
                    var myOutageClusterItems = customPins.ToList().ConvertAll(x => new OutageClusterItem(x, x.Label, x.Address));

                    foreach (var pin in customPins)
                        pinLookupTable.Add(pin.Label, pin);

                    if (clusterManager != null)
                    {
                        clusterManager.AddItems(myOutageClusterItems);
                        clusterManager.Cluster();
                    }
                }
                catch (Java.Lang.Exception jlx)
                {
                    Android.Util.Log.Debug(jlx.Source, jlx.Message);
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Debug(ex.Source, ex.Message);
                }
            }, null);
        }

        /// <summary>
        /// A new CustomMap replaces the stored map and the shared pin collection, then requests the
        /// native GoogleMap, which arrives later in OnMapReady.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            var oldMapView = e.OldElement;
            if (e.NewElement != null)
            {
                var formsMap = (CustomMap)e.NewElement;
                customMap = e.NewElement as CustomMap;
                customPins = formsMap.CustomPins;
                Control.GetMapAsync(this);
            }
        }

        /// <summary>
        /// The two UI settings are re-read from CustomMap when IsShowingUser changes, once the
        /// native map exists.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "IsShowingUser" && NativeMap != null)
            {
                NativeMap.UiSettings.ZoomControlsEnabled = customMap.ZoomControlsEnabled;
                NativeMap.UiSettings.MyLocationButtonEnabled = customMap.CurrentLocationControlEnabled;
            }
        }

        /// <summary>
        /// Sets up clustering once the native map is available. Everything is in one try block, so
        /// a failure at any step leaves the later listeners and items unset and reports the error
        /// to telemetry.
        /// </summary>
        protected override void OnMapReady(GoogleMap map)
        {
            try
            {
                // This needs to be set, because our Init() calls are happening too late. 
                map.UiSettings.ZoomControlsEnabled = customMap.ZoomControlsEnabled;
                map.UiSettings.MyLocationButtonEnabled = customMap.CurrentLocationControlEnabled;


                // Setting the values again after the base call keeps CustomMap's choices in place
                // if the base call changes them.
                base.OnMapReady(map);

                map.UiSettings.ZoomControlsEnabled = customMap.ZoomControlsEnabled;
                map.UiSettings.MyLocationButtonEnabled = customMap.CurrentLocationControlEnabled;

                // All cluster pieces share this one manager and map. The polygon manager goes to
                // both the cluster renderer and the camera-idle listener.
                clusterManager = new ClusterManager(Context, map);

                CustomOnClusterClickListener customOnClusterClickListener = new CustomOnClusterClickListener();
                CustomOnClusterItemClickListener customOnClusterItemClickListener = new CustomOnClusterItemClickListener();
                PolygonManager polyManager = new PolygonManager(map, clusterManager);

                CustomClusterRenderer clusterRenderer = new CustomClusterRenderer(Context, map, clusterManager, polyManager);

                customOnClusterClickListener.Map = map;
                customOnClusterClickListener.CustomMap = customMap;
                customOnClusterItemClickListener.CustomMap = customMap;

                // Override the cluster bitmap
                clusterRenderer.clusterBitmapBase = Android.Graphics.BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.Outage_MultipleOutages);
                // The base bitmap is assigned before the renderer is installed, since cluster
                // rendering copies it.
                clusterManager.Renderer = clusterRenderer;

                map.SetOnMarkerClickListener(clusterManager);
                map.SetOnCameraIdleListener(clusterManager);

                OutageRegionOnPolygonClickListener c = new OutageRegionOnPolygonClickListener();
                c.CustomMap = customMap;
                map.SetOnPolygonClickListener(c);
                // This call replaces the camera-idle listener set a few lines above, so
                // camera-idle events go to ClusterOnCameraIdleListener, which holds the manager,
                // the map and the polygon manager.
                map.SetOnCameraIdleListener(new ClusterOnCameraIdleListener(clusterManager, map, polyManager));
                clusterManager.SetOnClusterClickListener(customOnClusterClickListener);
                clusterManager.SetOnClusterItemClickListener(customOnClusterItemClickListener);

                NativeMap.SetOnMarkerClickListener(clusterManager);

                // Initial load: one cluster item per pin, then the label table is rebuilt from
                // scratch so entries from an earlier map are dropped.
                var myOutageClusterItems = customPins.ToList().ConvertAll(x => new OutageClusterItem(x, x.Label, x.Address));
                clusterManager.AddItems(myOutageClusterItems);
                pinLookupTable.Clear();
                foreach (var pin in customPins)
                    pinLookupTable.Add(pin.Label, pin);

                // From here on, the map asks this renderer for info-window content.
                NativeMap.SetInfoWindowAdapter(this);
            }
            catch (Java.Lang.Exception jlx)
            {
                App.Telemetry.Error(jlx, GetType(), "OnMapReady");
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "OnMapReady");
            }
        }

        /// <summary>
        /// Pins passed to the base renderer are sent to the cluster manager instead. The returned
        /// marker sits at 0,0 and is hidden, so only the clustered version shows. clusterManager
        /// must already exist, which means OnMapReady has run.
        /// </summary>
        protected override MarkerOptions CreateMarker(Pin pin)
        {
            MarkerOptions markerOptions = new MarkerOptions();
            markerOptions.SetPosition(new LatLng(0.0, 0.0));
            OutageClusterItem newPinForCluster = new OutageClusterItem(pin, pin.Label, pin.Address);
            clusterManager.AddItem(newPinForCluster);
            markerOptions.Visible(false);
            return markerOptions;
        }

        /// <summary>
        /// Returns null when no pin shares the marker's position, which leaves the map's default
        /// contents. Pins with Id "Xamarin" use the XamarinMapInfoWindow layout and all others use
        /// OutageInfoWindow. Title and snippet are copied from the marker when the layout has those
        /// TextViews.
        /// </summary>
        public Android.Views.View GetInfoContents(Marker marker)
        {
            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as Android.Views.LayoutInflater;
            if (inflater != null)
            {
                Android.Views.View view;

                var customPin = GetCustomPin(marker);
                if (customPin == null)
                {
                    return null;
                }

                if (customPin.Id == "Xamarin")
                {
                    view = inflater.Inflate(Resource.Layout.XamarinMapInfoWindow, null);
                }
                else
                {
                    view = inflater.Inflate(Resource.Layout.OutageInfoWindow, null);
                }

                var infoTitle = view.FindViewById<TextView>(Resource.Id.InfoWindowTitle);
                var infoSnippet = view.FindViewById<TextView>(Resource.Id.InfoWindowSnippet);


                if (infoTitle != null)
                {
                    infoTitle.Text = marker.Title;
                }
                if (infoSnippet != null)
                {
                    infoSnippet.Text = marker.Snippet;
                }

                return view;
            }
            return null;
        }

        /// <summary>
        /// Returning null lets the map draw its default frame around the view from GetInfoContents.
        /// </summary>
        public Android.Views.View GetInfoWindow(Marker marker)
        {
            return null;
        }

        /// <summary>
        /// Linear scan for the first pin whose Position exactly equals the marker's position. Two
        /// pins at one spot resolve to the earlier one, and no match or no pin collection gives
        /// null.
        /// </summary>
        public DALSALIN.Mobile.Controls.CustomPin GetCustomPin(Marker marker)
        {
            var position = new Position(marker.Position.Latitude, marker.Position.Longitude);

            if (customPins != null)
            {
                foreach (var pin in customPins)
                {
                    if (pin.Position == position)
                    {
                        return pin;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Static lookup by label, used by CustomClusterRenderer. Returns null when the label is
        /// absent.
        /// </summary>
        public static CustomPin GetCustomPin(string outageEventId)
        {

            if (pinLookupTable.ContainsKey(outageEventId))
                return pinLookupTable[outageEventId];

            return null;
        }
    }
}
