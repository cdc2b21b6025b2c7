/*
 * A one-way binding converter that passes the bound value to the shared phone-number formatter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    /// <summary>
    /// Shows a phone number in the app's format, e.g. "(555) 123-4567".
    /// </summary>
    public class FormatPhoneNumber : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string reaches the formatter as null. The call also requires
            // App.Locator to be set up before binding.
            return App.Locator.Helper.GetFormattedPhoneNumber(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
