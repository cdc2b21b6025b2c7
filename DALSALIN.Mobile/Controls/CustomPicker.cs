/*
 * A Picker with a bindable PlaceHolder string, null by default and bound one way; this class
 * stores the value but never reads it.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty PlaceHolderProperty =
        BindableProperty.Create("PlaceHolder", typeof(string), typeof(CustomPicker), null, BindingMode.OneWay, null);

        public string PlaceHolder
        {
            get
            {
                return (string)GetValue(PlaceHolderProperty);
            }

            set
            {
                SetValue(PlaceHolderProperty, value);
            }
        }
    }
}
