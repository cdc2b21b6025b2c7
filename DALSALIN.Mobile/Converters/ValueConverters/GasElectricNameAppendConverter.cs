/*
 * Builds a display label from a "name,TYPE" string. The text after the comma is parsed as an
 * InstallationType, and an empty name is replaced by a default label for that type. Electric and
 * gas entries get a " (required)" suffix. Any split or parse failure is logged and yields an empty
 * string.
 */
using DALSALIN.Mobile.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class GasElectricNameAppendConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var formattedValue = string.Empty;
            try
            {
                var input = (value as string).Split(new char[] { ',' });

                var name = input[0];
                // Enum.Parse here is case-sensitive, so the second part must match a member name
                // exactly, such as "GAS".
                var installationType = (InstallationType)Enum.Parse(typeof(InstallationType), input[1]);
                switch (installationType)
                {
                    case InstallationType.ELECTRIC:
                        // ",ELECTRIC" gives "Electric (required)"; "Main,ELECTRIC" gives "Main
                        // (required)".
                        formattedValue = $"{(!string.IsNullOrEmpty(name) ? name : "Electric")}{" (required)"}";
                        break;
                    case InstallationType.GAS:
                        formattedValue = $"{(!string.IsNullOrEmpty(name) ? name : "Gas")}{" (required)"}";
                        break;
                    case InstallationType.INTOLIGHT:
                        formattedValue = $"{(!string.IsNullOrEmpty(name) ? name : "Street and Area Lighting")}";
                        break;
                    default:
                        // Other types show the enum member name when no name is given.
                        formattedValue = $"{(!string.IsNullOrEmpty(name) ? name : installationType.ToString())}";
                        break;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(Convert));
            }
            return formattedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
