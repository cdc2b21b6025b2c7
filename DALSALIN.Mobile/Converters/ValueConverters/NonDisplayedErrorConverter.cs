/*
 * Returns the first message from a bound list of validation messages, skipping any entry equal to
 * the converter parameter's string form. A null list yields null, and with no parameter the first
 * message is returned as is.
 */
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class NonDisplayedErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var errorMessages = value as List<string>;
            var invalidName = parameter;
            if (parameter == null)
            {
                if (errorMessages == null) { return null; }
                return errorMessages.FirstOrDefault();
            }
            if (errorMessages == null) { return null; }
            // The comparison is exact string equality. With ["Required", "Invalid email"] and the
            // parameter "Required", the result is "Invalid email"; the result is null when every
            // message matches.
            var nonDisplayedValue = errorMessages.FirstOrDefault(q => q != System.Convert.ToString(invalidName));
            return nonDisplayedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ExtendedNotImplementedException($"{nameof(ConvertBack)} method not implmented in class: {nameof(NonDisplayedErrorConverter).ToString()}, targetType is: {targetType} and parameter is: {parameter}");
        }
    }
}
