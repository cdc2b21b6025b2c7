using System;
using System.Globalization;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Reads a date written in the given culture (en-US unless told). With no format any
        /// pattern of that culture is accepted, such as "2/15/2026 3:00:00 PM" or "Monday, Feb 16";
        /// with a format the text must match it exactly.
        /// </summary>
        public static DateTime ConvertToDateTimeWithCulture(this string value, string format = null, string culture = Constants.CurrentCultureName)
        {
            var cultureInfo = new CultureInfo(culture);
            return format == null ? DateTime.Parse(value, cultureInfo) : DateTime.ParseExact(value, format, cultureInfo);
        }

        /// <summary>
        /// Writes a date in the given culture (en-US unless told). With no format the culture's
        /// general pattern is used, which ConvertToDateTimeWithCulture reads back.
        /// </summary>
        public static string ConvertToStringWithCulture(this DateTime value, string format = null, string culture = Constants.CurrentCultureName)
        {
            return value.ToString(format, new CultureInfo(culture));
        }

        /// <summary>
        /// The time in Pacific time, for example "2:30 PM Feb 16, 2026".
        /// </summary>
        public static string DateTimeToPSTConvertion(this DateTime value)
        {
            var pacificTime = TimeZoneInfo.ConvertTime(value, TimeZoneInfo.FindSystemTimeZoneById(Constants.PacificStandardTime));
            return pacificTime.ToString(Constants.FullDayFormat, new CultureInfo(Constants.CurrentCultureName));
        }
    }
}
