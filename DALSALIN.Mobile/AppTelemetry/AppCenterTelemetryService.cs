using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DALSALIN.Mobile.AppTelemetry
{
    /// <summary>
    /// Sends telemetry to App Center: user events through Analytics, errors through Crashes.
    /// App Center has no channel for debug messages, so those go to the debug output only.
    /// </summary>
    internal class AppCenterTelemetryService : ITelemetryService
    {
        /// <summary>
        /// Constructor, enables logging by default.
        /// </summary>
        public AppCenterTelemetryService()
        {
            IsActive = true;
        }

        /// <summary>
        /// Indicates whether the service should collect telemetry data.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Log a crash. It is sent as a "Crash" event carrying the details.
        /// </summary>
        public void Crash(string stackTrace, string hardwareId, string errorId, DateTimeOffset appStartTime, DateTimeOffset appErrorTime)
        {
            if (!IsActive) return;

            Analytics.TrackEvent("Crash", new Dictionary<string, string>
            {
                { "StackTrace", stackTrace },
                { "HardwareId", hardwareId },
                { "ErrorId", errorId },
                { "AppStartTime", appStartTime.ToString("o") },
                { "AppErrorTime", appErrorTime.ToString("o") },
            });
        }

        /// <summary>
        /// Log a debug message
        /// </summary>
        public void Debug(string message, Type sender, [CallerMemberName] string methodName = default)
        {
            if (!IsActive) return;

            System.Diagnostics.Debug.WriteLine($"[DEBUG] {sender?.Name ?? "_"}.{methodName ?? "_"} {message}");
        }

        /// <summary>
        /// Log an error. The message, sender and method go with the exception as its properties;
        /// with no exception the message itself is reported as one.
        /// </summary>
        public void Error(string message, Exception exception, Type sender, [CallerMemberName] string methodName = default)
        {
            if (!IsActive) return;

            Crashes.TrackError(exception ?? new Exception(message), new Dictionary<string, string>
            {
                { "Message", message },
                { "Sender", sender?.Name },
                { "Method", methodName },
            });
        }

        /// <summary>
        /// Log an error.
        /// </summary>
        public void Error(Exception exception, Type sender, [CallerMemberName] string methodName = default)
        {
            if (!IsActive) return;

            Crashes.TrackError(exception, new Dictionary<string, string>
            {
                { "Sender", sender?.Name },
                { "Method", methodName },
            });
        }

        /// <summary>
        /// Log a user event, an event triggered by a user, button click, scroll, gesture, etc.
        /// </summary>
        public void UserEvent(string message, IDictionary<string, string> eventData = null)
        {
            if (!IsActive) return;

            Analytics.TrackEvent(message, eventData);
        }
    }
}
