/*
 * Formats a bound double or numeric string as a two-decimal dollar amount, with any minus sign
 * placed before the dollar sign. Sentinel, unknown-type and unparseable inputs fall back to "$".
 * Conversion works one way only.
 */
using DALSALIN.Mobile.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class ConvertToDecimalPrecision : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // double.MinValue serves as a no-amount marker and shows only the symbol.
                if (value is double && (double)value == double.MinValue) { return "$"; }

                else if (value is double || value is string)
                {
                    if (value?.ToString() == "NoAmount") { return "-"; }
                    var doubleValue = System.Convert.ToDouble(value);
                    var doubleString = doubleValue.ToString("0.00");
                    // Rounds to two places, parses the result again, then moves the sign outside:
                    // -3.456 gives "-3.46", then "-$3.46". Parsing and formatting use the current
                    // thread culture, not the culture argument.
                    return !string.IsNullOrEmpty(doubleString) ? $"{(System.Convert.ToDouble(doubleString) >= 0 ? "" : "-")}${Math.Abs(System.Convert.ToDouble(doubleString)).ToString("0.00")}" : "$" + doubleString;
                }
                else
                {
                    return "$";
                }
            }
            catch (Exception)
            {
                // A string that does not parse, such as "abc", ends here and shows "$".
                return "$";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
