/*
 * Models a closed date interval, so both endpoints count as inside for the Includes checks.
 * GetDateRange lists each day from Start through End into the shared Range list.
 */
using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Utilities
{
    public class DateRange : IRange<DateTime>
    {
        public DateRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
            Range = new List<DateTime>();
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public List<DateTime> Range { get; private set; }

        public bool Includes(DateTime value)
        {
            return (Start <= value) && (value <= End);
        }

        public IEnumerable<DateTime> GetDateRange()
        {
            var day = Start;
            // Steps by whole days and keeps Start's time of day. When End is before Start, nothing
            // is added. Each call appends to the same Range list it returns.
            while (day <= End)
            {
                Range.Add(day);
                day = day.AddDays(1);
            }

            return Range;
        }

        /// <summary>
        /// True only when the other range lies entirely within this one, with the endpoints
        /// inclusive.
        /// </summary>
        public bool Includes(IRange<DateTime> range)
        {
            return (Start <= range.Start)
                && (range.End <= End);
        }
    }
}
