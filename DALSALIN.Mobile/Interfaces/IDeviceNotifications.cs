/*
 * Declares a check for whether the device has notifications enabled.
 */
namespace DALSALIN.Mobile.Interfaces
{
    public interface IDeviceNotifications
    {
        bool AreNotificationsEnabled();
    }
}
