/*
 * Adds two DateTime helpers. One picks the later of two values and returns the first on a tie; the
 * other tests whether a value falls on DateTime.MinValue's calendar day.
 */
using System;

namespace DALSALIN.Mobile.Utilities
{
    public static class DateTimeExtension
    {
        public static DateTime GetLaterDate(this DateTime dateTime1, DateTime dateTime2)
        {
            if (dateTime2.CompareTo(dateTime1) > 0)
            {
                return dateTime2;
            }
            else
            {
                return dateTime1;
            }
        }

        public static bool IsDefaultDate(this DateTime dateTime) => DateTime.Equals(dateTime.Date, DateTime.MinValue.Date);
    }
}
