/*
 * Colors the user name range hint. It returns error red only when the bound list contains
 * Constants.UserNameRangeValidationErrorMessage and the parameter Entry holds fewer than 6
 * characters, and the light text color otherwise.
 */
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class UserNameRangeErrorToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not a List<string> fails this cast, and a null one fails at
                // Contains; the catch logs either and the light color is returned.
                var errorMessages = (List<string>)value;
                var entryView = parameter as Entry;
                if (errorMessages.Contains(Constants.UserNameRangeValidationErrorMessage))
                {
                    // A 5-character name gives red and a 6-character one gives light; a null Entry
                    // also gives light.
                    if (entryView?.Text?.Length < 6)
                    {
                        return (Color)Application.Current.Resources["ErrorRedColor"];
                    }
                    else
                    {
                        return (Color)Application.Current.Resources["LightTextColor"];
                    }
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
            throw new NotImplementedException();
        }
    }
}
