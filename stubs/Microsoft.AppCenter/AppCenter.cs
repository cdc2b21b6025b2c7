// Stand-in for the Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes
// packages (not served here): nothing is sent anywhere; calls are logged to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The secret is ignored and nothing starts, unlike App Center, which starts the listed
        /// services; only names print.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            var names = string.Join(", ", (services ?? new Type[0]).Select(s => s.Name));
            Console.WriteLine($"AppCenter: Start ({names})");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Properties are dropped, unlike App Center, which sends them with the event.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"AppCenter: event {name}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public string Id { get; set; }
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
    }

    public delegate void FailedToSendErrorReportEventHandler(object sender, FailedToSendErrorReportEventArgs e);

    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var where = string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"AppCenter: error {exception?.GetType().Name}: {exception?.Message} ({where})");
        }

        // No report is ever sent, so this is never raised.
        public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport
        {
            add => Console.WriteLine("AppCenter: FailedToSendErrorReport handler added");
            remove { }
        }
    }
}
