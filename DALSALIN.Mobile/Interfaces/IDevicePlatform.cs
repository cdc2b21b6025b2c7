/*
 * Declares platform hooks for the app version string and the status bar colour.
 */
namespace DALSALIN.Mobile.Interfaces { 
    public interface IDevicePlatform
    {
        string GetAppVersion();
        void SetStatusbarColor();
    }
}
