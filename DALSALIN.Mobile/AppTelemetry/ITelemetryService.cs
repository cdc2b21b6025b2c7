using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.AppTelemetry
{
    /// <summary>
    /// Contract for a service that collects telemetry data for the app.
    /// </summary>
    public interface ITelemetryService
    {
        /// <summary>
        /// Whether the service is active or not.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Log a user event, an event triggered by a user, button click, scroll, gesture, etc.
        /// </summary>
        /// <param name="message">Message body.</param>
        /// <param name="eventData">Additional event data.</param>
        void UserEvent(string message, IDictionary<string, string> eventData = null);

        /// <summary>
        /// Log a debug message
        /// </summary>
        /// <param name="message">Message body.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        void Debug(string message, Type sender, [CallerMemberName] string methodName = null);

        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="message">Message body</param>
        /// <param name="exception">Exception to log.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        void Error(string message, Exception exception, Type sender, [CallerMemberName] string methodName = null);

        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="exception">Exception to log.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        void Error(Exception exception, Type sender, [CallerMemberName] string methodName = null);

        /// <summary>
        /// Log a crash
        /// </summary>
        /// <param name="stackTrace">Details of what occurred</param>
        /// <param name="hardwareId">Hardware ID of affected device, including environment and language</param>
        /// <param name="errorId">Identifier for Exception</param>
        /// <param name="appStartTime">Time the app reported starting</param>
        /// <param name="appErrorTime">Time of the Crash</param>
        void Crash(string stackTrace, string hardwareId, string errorId, DateTimeOffset appStartTime, DateTimeOffset appErrorTime);
    }
}
