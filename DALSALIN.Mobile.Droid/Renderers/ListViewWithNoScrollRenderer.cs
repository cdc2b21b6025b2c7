/*
 * Android renderer registered for every ListView that lets the list marked with ClassId
 * "AccountHistoryBillListView" dispatch touches normally, while every other list view drops
 * finger-lift events before they reach the base renderer.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ListView), typeof(ListViewWithNoScrollRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    // Used to allow an instance of a ListView to scroll with its parent
    // Added to AccountHistory page when programmatically generating a Bill.
    public class ListViewWithNoScrollRenderer : ListViewRenderer
    {
        /// <summary>
        /// Set on each element change to the marker ClassId or reset to empty, so a renderer reused
        /// for another list does not keep an earlier match.
        /// </summary>
        private string ClassID = string.Empty;

        public ListViewWithNoScrollRenderer(Context context) :
            base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && e.NewElement.ClassId != null &&
                e.NewElement.ClassId.Equals("AccountHistoryBillListView"))
            {
                ClassID = e.NewElement.ClassId;
            }
            else
            {
                ClassID = string.Empty;
            }
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (!string.IsNullOrEmpty(ClassID) && ClassID.Equals("AccountHistoryBillListView")) { }
            else
            {
                if (e.Action == (MotionEventActions.Up))
                {
                    // Returning false without calling base means the native list never sees the
                    // finger lift.
                    return false;
                }
            }
            return base.DispatchTouchEvent(e);
        }
    }
}
