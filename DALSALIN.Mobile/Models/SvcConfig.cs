/*
 * Plain settable container for two platform-specific key strings, one for Android and one for iOS.
 */
namespace DALSALIN.Mobile.Models
{
    public class SvcConfig
    {
        public string AndroidAppCenterKey { get; set; }
        public string IOSAppCenterKey { get; set; }
    }
}
