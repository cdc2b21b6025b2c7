/*
 * Declares enrolling and unenrolling a device ID, each returning a bool result.
 */
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Interfaces.Utilities
{
    public interface IPushNotificationDevice
    {
        Task<bool> Enroll(string deviceId);
        Task<bool> Unenroll(string deviceId);
    }
}
