/*
 * A one-way converter that picks a row background from a selection flag.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    /// <summary>
    /// Gives the selected-address background for true and no background otherwise.
    /// </summary>
    public class SelectionBoolToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives the highlight colour. Null, false and non-bool values all
            // give Color.Transparent.
            return value is bool isSelected && isSelected ? Color.FromHex("#D0E8E7") : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
