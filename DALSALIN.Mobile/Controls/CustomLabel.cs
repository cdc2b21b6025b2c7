/*
 * Adds a bindable MaximumLines integer to a Label, defaulting to 1 and bound one way; nothing in
 * this class reads the value.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Controls
{
    public class CustomLabel : Label
    {
        public static readonly BindableProperty MaximumLinesProperty = BindableProperty.Create("MaximumLines", typeof(int), typeof(CustomLabel), 1, BindingMode.OneWay, null);
        public int MaximumLines
        {
            get => (int)GetValue(MaximumLinesProperty);
            set => SetValue(MaximumLinesProperty, value);
        }
    }
}
