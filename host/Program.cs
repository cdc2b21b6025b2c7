// Stand-in for the Android launcher that starts MainActivity: the desktop start, running until stopped.
using System.Threading;

namespace DALSALIN.Mobile.Host
{
    /// <summary>
    /// The start on the desktop: sets the platform up as MainActivity does on Android, starts the app and runs until stopped.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            DesktopHost.Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
