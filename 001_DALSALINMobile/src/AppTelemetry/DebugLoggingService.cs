namespace DALSALIN.Mobile.AppTelemetry
{
    /// <summary>
    /// Writes the telemetry of the app to the debug output (the IDE's console, logcat on a device).
    /// </summary>
    internal class DebugLoggingService : TerminalBasedLoggingService
    {
        protected override void LogMessage(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }
    }
}
