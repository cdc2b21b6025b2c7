/*
 * Replaces the standard picker with an Android Spinner whose items come from a PickerSource
 * adapter built on the CustomPickerWithImage element. One spinner is created per renderer and kept
 * across element changes. Its adapter is rebuilt when a new element attaches or when ItemsSource
 * changes, and a selection is reported back through NotifyItemSelected.
 */
using System.Linq;
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomPickerWithImage), typeof(CustomPickerWithImageRenderer))]
namespace DALSALIN.Mobile.Droid.Renderers
{
    public class CustomPickerWithImageRenderer : ViewRenderer<Picker, Spinner>
    {
        private Spinner _spinner;
        private Context _context;

        public CustomPickerWithImageRenderer(Android.Content.Context context) : base(context)
        {
            _spinner = new Spinner(context);
            _context = context;
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);
            // The selection handler is removed for the old element and added for the new one, so a
            // swap does not leave it subscribed twice.
            if (e.OldElement != null)
            {
                _spinner.ItemSelected -= SpinnerOnItemSelected;
            }
            if (e.NewElement != null)
            {
                _spinner.Adapter = new PickerSource(_context, e.NewElement as CustomPickerWithImage);
                _spinner.ItemSelected += SpinnerOnItemSelected;
            }
            // The same spinner is installed as the native control on every element change.
            SetNativeControl(_spinner);
        }

        /// <summary>
        /// Maps the spinner position to an item by index into CustomItemSource; for example,
        /// position 2 selects the third item. This depends on the adapter listing items in the same
        /// order.
        /// </summary>
        private void SpinnerOnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var picker = (CustomPickerWithImage)Element;
            picker.NotifyItemSelected(picker.CustomItemSource.ToList()[e.Position]);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // On an ItemsSource change, a fresh adapter is built from the current element.
            if (e.PropertyName == Picker.ItemsSourceProperty.PropertyName)
            {
                _spinner.Adapter = new PickerSource(_context, Element as CustomPickerWithImage);
            }
        }
    }
}
