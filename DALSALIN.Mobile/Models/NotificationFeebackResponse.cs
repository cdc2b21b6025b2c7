using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Response to a notification feedback request
    /// </summary>
    public class NotificationFeebackResponse
    {
        /// <summary>
        /// True if request operation was successful, false if not
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// The status of the http call
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// Text returned alongside the status; mb_ids holds the ids the response lists and is null
        /// when absent from the json.
        /// </summary>
        public string message { get; set; }
        public string resolution { get; set; }
        public List<string> mb_ids { get; set; }
    }


}
