/*
 * Returns the error red resource color when the bound list of validation messages contains the
 * message given as the converter parameter, and the light text color otherwise. Failures are
 * logged and also yield the light color.
 */
using DALSALIN.Mobile.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class ErrorMessagePresenceToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var errorMessages = value as List<string>;
                var targetValue = parameter as string;
                // A null or non-list value makes this throw; the catch logs it and the light color
                // is returned.
                if (errorMessages.Contains(targetValue))
                {
                    // Both colors are looked up by key in the application resource dictionary.
                    return (Color)Application.Current.Resources["ErrorRedColor"];
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(Convert));
            }
            return (Color)Application.Current.Resources["LightTextColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ExtendedNotImplementedException($"{nameof(ConvertBack)} method not implmented in class: {"ErrorMessageToColorConverter"}, targetType is: {targetType} and Paraemter is: {parameter}");
           
        }
    }
}
