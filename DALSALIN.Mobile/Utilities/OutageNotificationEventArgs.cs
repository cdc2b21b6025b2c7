/*
 * Event data that carries a list of outage notifications to an event's handlers.
 */
using System;
using System.Collections.Generic;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Utilities
{
    public class OutageNotificationEventArgs : EventArgs
    {
        public IList<Models.OutageNotificationInfo> Notifications { get; set; }
    }
}
