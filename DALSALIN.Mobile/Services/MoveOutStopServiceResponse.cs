/*
 * Holds move-out results: final bill and due dates as strings, a warmHomeFund amount that may be
 * null, and a string-to-string status map.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class MoveOutStopServiceResponse
    {
        public string finalBillDate { get; set; }
        public string finalBillDueDate { get; set; }
        public double? warmHomeFund { get; set; }
        public Dictionary<string, string> status { get; set; }
    }
}
