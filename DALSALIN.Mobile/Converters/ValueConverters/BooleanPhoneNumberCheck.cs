using DALSALIN.Mobile.Validations.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    /// <summary>
    /// True when the value holds a full phone number (ten digits, formatting ignored).
    /// </summary>
    public class BooleanPhoneNumberCheck : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return RegexPatternChecker.GetDigitsFromString(value as string)?.Length == 10;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
