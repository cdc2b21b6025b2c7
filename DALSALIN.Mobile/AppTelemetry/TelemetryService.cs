using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.AppTelemetry
{
    /// <summary>
    /// Telemetry logging service for the App.
    /// Multiple services logging to a users log files (AppCenter, ConsoleLogging, etc), utilize this
    /// service to forward log requests to all registered telemetry services.
    /// </summary>
    public class TelemetryService : ITelemetryService
    {
        #region Private Members

        /// <summary>
        /// Filled once in the constructor. Every forwarding method walks this list on a thread-pool
        /// thread, so changing it after construction would race with those loops.
        /// </summary>
        private readonly IList<ITelemetryService> TelemetryServices;

        #endregion

        #region Interface Implementation: ITelemetryService                

        /// <summary>
        /// Whether telemetry services are active or not.
        /// </summary>
        public bool IsActive { get; set; }



        /// <summary>
        /// Construct the logging service.
        /// </summary>
        public TelemetryService()
        {
            // Register additional services here..
            TelemetryServices = new List<ITelemetryService>
            {
                new AppCenterTelemetryService()
            };
        }


        /// <summary>
        /// Log a crash
        /// </summary>
        /// <param name="stackTrace">Details of what occurred</param>
        /// <param name="hardWareId">Hardware ID of affected device, including environment and language</param>
        /// <param name="errorId">Identifier for Exception</param>
        /// <param name="appStartTime">Time the app reported starting</param>
        /// <param name="appErrorTime">Time of the Crash</param>
        public void Crash(string stackTrace, string hardwareId, string errorId, DateTimeOffset appStartTime, DateTimeOffset appErrorTime )
        {
            // Task.Run returns at once, so callers never learn whether any service logged the
            // crash. This hub's IsActive is not read here; each service checks its own.
            _ = Task.Run(() =>
            {
                // Services run in list order on one thread. If one throws, the rest are skipped
                // for this call.
                foreach (var ts in TelemetryServices)
                {
                    ts.Crash(stackTrace, hardwareId, errorId, appStartTime, appErrorTime);
                }
            }).ContinueWith(t =>
            {
                // Reading Exception marks the fault as observed, so it is not raised as an
                // unobserved task exception. The error itself is then discarded.
                if (t.IsFaulted)
                {
                    // You can't wait in a continue with, but just trigger an observation 
                    // on the exception.
                    _ = t.Exception;
                }
            });
        }



        /// <summary>
        /// Log a debug message
        /// </summary>
        /// <param name="message">Message body.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        public void Debug(string message, Type sender, [CallerMemberName] string methodName = default)
        {
            _ = Task.Run(() =>
            {
                foreach (var ts in TelemetryServices)
                {
                    // methodName is passed on explicitly, so the service records the hub's caller
                    // rather than its own CallerMemberName default.
                    ts.Debug(message, sender, methodName);
                }
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // You can't wait in a continue with, but just trigger an observation 
                    // on the exception.
                    _ = t.Exception;
                }
            });
        }



        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="message">Message body</param>
        /// <param name="exception">Exception to log.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        public void Error(string message, Exception exception, Type sender, [CallerMemberName] string methodName = default)
        {
            _ = Task.Run(() =>
            {
                foreach (var ts in TelemetryServices)
                {
                    ts.Error(message, exception, sender, methodName);
                }
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // You can't wait in a continue with, but just trigger an observation 
                    // on the exception.
                    _ = t.Exception;
                }
            });
        }

        /// <summary>
        /// Log an error.
        /// </summary>
        /// <param name="exception">Exception to log.</param>
        /// <param name="sender">Area reporting log.</param>
        /// <param name="methodName">Method name reporting log.</param>
        public void Error(Exception exception, Type sender, [CallerMemberName] string methodName = default)
        {
            _ = Task.Run(() =>
            {
                foreach (var ts in TelemetryServices)
                {
                    ts.Error(exception, sender, methodName);
                }
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // You can't wait in a continue with, but just trigger an observation 
                    // on the exception.
                    _ = t.Exception;
                }
            });
        }



        /// <summary>
        /// Log a user event, an event triggered by a user, button click, scroll, gesture, etc.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="eventData"></param>
        public void UserEvent(string message, IDictionary<string, string> eventData)
        {
            _ = Task.Run(() =>
            {
                foreach (var ts in TelemetryServices)
                {
                    // eventData is read later on another thread, so changes the caller makes after
                    // UserEvent returns may show up in what is logged.
                    ts.UserEvent(message, eventData);
                }
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // You can't wait in a continue with, but just trigger an observation 
                    // on the exception.
                    _ = t.Exception;
                }
            });
        }



        #endregion                
    }
}   
