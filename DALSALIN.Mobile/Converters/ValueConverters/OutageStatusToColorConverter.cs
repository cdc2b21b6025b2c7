/*
 * Maps one of four outage stage labels, passed as the converter parameter, to a resource-style
 * name. A "_selected" suffix is added when the bound status equals that label, so each binding
 * asks whether its own stage is the current one. Unknown labels yield an empty string.
 */
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Utilities;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class OutageStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both casts throw if the value or the parameter is not a string, and nothing here
            // catches that.
            if ((string)value == (string)parameter)
            {
                // Status "Crew assigned" with parameter "Crew assigned" gives
                // "crew_assigned_selected"; status "Outage reported" with that same parameter
                // gives "crew_assigned".
                switch ((string)parameter)
                {
                    case "Waiting for repairs":
                        return "waiting_repairs_selected";
                    case "Crew assigned":
                        return "crew_assigned_selected";
                    case "Repair crew onsite":
                        return "repair_crew_selected";
                    case "Outage reported":
                        return "outage_reported_selected";
                    default:
                        break;
                }
            }
            else
            {
                switch ((string)parameter)
                {
                    case "Waiting for repairs":
                        return "waiting_repairs";
                    case "Crew assigned":
                        return "crew_assigned";
                    case "Repair crew onsite":
                        return "repair_crew";
                    case "Outage reported":
                        return "outage_reported";
                    default:
                        break;
                }
            }



            // Reached for any parameter outside the four labels, including null.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ExtendedNotImplementedException($"{nameof(ConvertBack)} method not implmented in class: {nameof(NonDisplayedErrorConverter).ToString()}, targetType is: {targetType} and parameter is: {parameter}");
        }
    }
}
