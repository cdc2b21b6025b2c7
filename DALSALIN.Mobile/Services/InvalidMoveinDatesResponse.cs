/*
 * Holds the list of dates returned as invalid for a move-in.
 */
using System;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class InvalidMoveinDatesResponse
    {
        public List<DateTime> invalidMoveinDates { get; set; }
    }
}
