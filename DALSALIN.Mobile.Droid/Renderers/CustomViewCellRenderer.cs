/*
 * Registered for every Xamarin.Forms ViewCell, so each view cell in the app gets a white native
 * background after the base renderer builds or reuses its view.
 */
using Android.Content;
using Android.Views;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ViewCell), typeof(CustomViewCellRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomViewCellRenderer : ViewCellRenderer
    {
        protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);
            cell.SetBackgroundColor(Android.Graphics.Color.White);
            return cell;
        }
    }
}
