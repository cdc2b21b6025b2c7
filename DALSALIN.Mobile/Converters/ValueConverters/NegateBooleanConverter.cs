using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    /// <summary>
    /// Negates a bool. A null (not yet validated) gives false, so error views bound to
    /// IsValid stay hidden until a validation has run.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolValue && !boolValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolValue && !boolValue;
        }
    }
}
