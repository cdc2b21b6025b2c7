using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace DALSALIN.Mobile.AppTelemetry
{
    /// <summary>
    /// Base logging service for the app, implements some logging-state and 
    /// message generation methods. But allows all the underlying loggers in the system to 
    /// pipe the messages to their prefered destination by providing an override.
    /// 
    /// This type of logger logs to a console window, not our user-accessable.
    /// </summary>
    /// <seealso cref="DALSALIN.Mobile.AppTelemetry.ITelemetryService" />
    internal abstract class TerminalBasedLoggingService
        : ITelemetryService
    {
        #region Public Methods

        /// <summary>
        /// Log the message to the appropriate destination.  This is provided for the implementer.
        /// </summary>
        /// <param name="message">The message.</param>
        protected abstract void LogMessage(string message);
        #endregion

        #region Constructors        

        /// <summary>
        /// Constructor, enables logging by default.
        /// </summary>
        protected TerminalBasedLoggingService()
        {
            // Loggers start active, and only an explicit IsActive = false stops their output.
            IsActive = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Create a log message from the passed in details.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="message">Message.</param>
        /// <returns>Formatted log.</returns>
        private string CreateLogMessage(string type, Type sender, Exception exception, string message, string methodName)
        {
            StringBuilder builder = new StringBuilder();
            // Example: type "Error", sender Foo, method "Load" and an InvalidOperationException
            // give "[ERROR] Foo.Load System.InvalidOperationException ". A null sender or method
            // prints "_", and no exception leaves a trailing space.
            builder.AppendLine($"[{type?.ToUpper()}] {sender?.Name ?? "_"}.{methodName ?? "_"} {exception?.GetType()?.FullName} ");

            // Whitespace-only messages are omitted, but the header line is always written.
            if (!string.IsNullOrWhiteSpace(message))
                builder.AppendLine(message);

            // ToString adds the exception's message, stack trace and inner exceptions.
            if (exception != null)
                builder.AppendLine(exception.ToString());

            return builder.ToString();
        }

        #endregion

        #region Interface Implementation: ITelemetryService                

        /// <summary>
        /// Indicates whether the service should collect telemetry data.
        /// </summary>
        public virtual bool IsActive { get; set; }



        /// <summary>
        /// Log a crash
        /// </summary>
        /// <param name="stackTrace">Details of what occurred</param>
        /// <param name="hardWareId">Hardware ID of affected device, including environment and language</param>
        /// <param name="errorId">Identifier for Exception</param>
        public virtual void Crash(string stackTrace, string hardwareId, string errorId, DateTimeOffset appStartTime, DateTimeOffset appErrorTime)
        {
            // The active check comes before formatting, so a disabled logger builds no strings.
            if (!IsActive) return;

            // Only stackTrace reaches the output; hardwareId, errorId and both times are not
            // written. The header reads "[CRASH] _._  ".
            var formattedMessage = CreateLogMessage("Crash", null, null, stackTrace, null);
            LogMessage(formattedMessage);
        }



        /// <summary>
        /// Log a debug message
        /// </summary>
        /// <param name="message">Message body.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        public virtual void Debug(string message, Type sender, [CallerMemberName] string methodName = default)
        {
            if (!IsActive) return;

            var formattedMessage = CreateLogMessage("Debug", sender, null, message, methodName);
            LogMessage(formattedMessage);
        }



        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="message">Message body</param>
        /// <param name="exception">Exception to log.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        public virtual void Error(string message, Exception exception, Type sender, [CallerMemberName] string methodName = default)
        {
            if (!IsActive) return;

            var formattedMessage = CreateLogMessage("Error", sender, exception, message, methodName);
            LogMessage(formattedMessage);
        }

        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="exception">Exception to log.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        public virtual void Error(Exception exception, Type sender, [CallerMemberName] string methodName = default)
        {
            if (!IsActive) return;

            // Same header as the message overload, and the body is only the exception text.
            var formattedMessage = CreateLogMessage("Error", sender, exception, null, methodName);
            LogMessage(formattedMessage);
        }



        /// <summary>
        /// Log a user event, an event triggered by a user, button click, scroll, gesture, etc.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="eventData"></param>
        public virtual void UserEvent(string message, IDictionary<string, string> eventData)
        {
            if (!IsActive) return;

            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(message))
                builder.AppendLine(message);

            if (eventData != null)
            {
                // One "Key: Value" line is written per entry, in the dictionary's enumeration
                // order. A null value prints as nothing after the colon.
                foreach (var dictionaryItem in eventData)
                {
                    builder.Append(dictionaryItem.Key + ": " + dictionaryItem.Value + Environment.NewLine);
                }
            }

            // UserEvent skips CreateLogMessage, so no sender or method appears. Example: message
            // "Tap" with {Screen: Home} logs "[USEREVENT] Tap", then "Screen: Home" on the next
            // line.
            LogMessage($"[{"UserEvent".ToUpper()}] {builder}");
        }

        #endregion        
    }
}
