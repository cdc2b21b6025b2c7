/*
 * Feeds a CustomPickerWithImage's item list to an Android spinner. Count and GetItem read the
 * picker's CustomItemSource on every call, so the adapter follows that list's current contents.
 * GetView builds the closed spinner's view, which shows only the item text. GetDropDownView passes
 * to GetCustomView, which builds each open row from a drawable chosen by the item's image file
 * name, followed by the item's text in bold. Every call creates new views, and convertView is not
 * reused.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.App.ActionBar;
using Color = Android.Graphics.Color;
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class PickerSource : BaseAdapter
    {
        /// <summary>
        /// Used to create every view and to resolve drawables by name.
        /// </summary>
        Context ccontext;
        CustomPickerWithImage sspinner;
        public PickerSource(Context context, CustomPickerWithImage spinner)
        {
            ccontext = context;
            sspinner = spinner;
        }
        public override int Count
        {
            get
            {
                // A null item list counts as empty, so the spinner shows no rows.
                return sspinner.CustomItemSource?.Count ?? 0;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // A null list yields null instead of throwing.
            return sspinner.CustomItemSource?[position].Text;
        }
        public override long GetItemId(int position)
        {
            // The position serves as the id, so ids follow list order.
            return position;
        }
        public override Android.Views.View GetDropDownView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }
        /// <summary>
        /// convertView only decides whether the image gets initial params, and a fresh row is built
        /// on each call.
        /// </summary>
        private Android.Views.View GetCustomView(int position, Java.Interop.IJavaPeerable convertView, ViewGroup parent)
        {
            CustomPickerWithImage spinner = sspinner;

            TextView textviw = new TextView(ccontext);
            textviw.Text = spinner.CustomItemSource[position].Text;
            textviw.SetPadding(0, 10, 10, 0);
            textviw.SetMaxLines(1);
            textviw.SetAllCaps(true);
            textviw.Ellipsize = TextUtils.TruncateAt.End;
            textviw.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);

            LinearLayout layout1 = new LinearLayout(ccontext);
            // -1 is match-parent width, and rows are 120 px high.
            LinearLayout.LayoutParams layoutParams1 = new LinearLayout.LayoutParams(-1, 120, 1f);
            layoutParams1.SetMargins(10, 10, 30, 0);
            layout1.LayoutParameters = layoutParams1;
            layout1.SetPadding(10, 10, 0, 0);

            LinearLayout.LayoutParams textParams = new LinearLayout.LayoutParams(700, 50);
            LinearLayout.LayoutParams imageParams = new LinearLayout.LayoutParams(60, 60);

            ImageView image = new ImageView(ccontext);
            image.SetPadding(10, 20, 0, 0);
            if (convertView == null)
            {

                image.LayoutParameters = new Google.Android.Material.AppBar.AppBarLayout.LayoutParams(60, 60);
                image.RequestLayout();
                image.SetScaleType(ImageView.ScaleType.FitXy);
            }
            if (ccontext != null)
            {
                var resources = ccontext.Resources;
                // Strips the extension to get a drawable name: "Flag.PNG" gives dot index 4, then
                // "flag.png" is cut to "flag". Each Image must contain a dot, since index -1 makes
                // Substring throw.
                var extensionStartIndex = spinner.CustomItemSource[position].Image.LastIndexOf('.');
                var extensionTrimmedImageSource = spinner.CustomItemSource[position].Image.ToLower().Substring(0, extensionStartIndex);
                if (ccontext.Resources != null)
                {

                    // GetIdentifier returns 0 when the package has no drawable of that name, so
                    // each item's image must be bundled as a drawable.
                    var resourceId = ccontext.Resources.GetIdentifier(extensionTrimmedImageSource, "drawable", ccontext.PackageName);
                    if (resources != null)
                    {
                        var imageDrawable = resources.GetDrawable(resourceId);
                        image.SetImageDrawable(imageDrawable);
                    }
                }
            }
            textParams.Weight = 1.0f;
            imageParams.Weight = 1.0f;
            textviw.LayoutParameters = textParams;
            textviw.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
            if (textviw.LayoutParameters != null)
            {
                // These lines set fields on textParams itself, so the text is added at 700 by 150
                // px rather than the 50 px it was built with.
                textviw.LayoutParameters.Height = 150;
                textviw.LayoutParameters.Width = 700;
            }
            textviw.LayoutParameters = textParams;
            // AddView applies imageParams, replacing the params set on the image above.
            layout1.AddView(image, imageParams);
            layout1.AddView(textviw, textParams);
            return layout1;
        }
        /// <summary>
        /// Builds the closed picker's view with black 18-dip text and no image. As in
        /// GetCustomView, the field changes below make the text params 700 by 250 px.
        /// </summary>
        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            CustomPickerWithImage spinner = sspinner;
            TextView textviw = new TextView(ccontext);
            textviw.Text = spinner.CustomItemSource[position].Text;
            textviw.SetPadding(10, 70, 0, 0);
            textviw.SetMinLines(1);
            textviw.SetTextSize(Android.Util.ComplexUnitType.Dip, 18);

            LinearLayout layout = new LinearLayout(ccontext);
            layout.SetPadding(80, 100, 0, 0);
            LinearLayout.LayoutParams textParams = new LinearLayout.LayoutParams(500, 50);
            textviw.LayoutParameters = textParams;
            textviw.SetTextColor(Color.Black);
            if (textviw.LayoutParameters != null)
            {
                textviw.LayoutParameters.Height = 250;
                textviw.LayoutParameters.Width = 700;
            }
            textviw.LayoutParameters = textParams;
            layout.AddView(textviw, textParams);
            return layout;
        }
    }
}
