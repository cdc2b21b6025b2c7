/*
 * Declares a read-only flag telling whether the device is connected.
 */
namespace DALSALIN.Mobile.Interfaces
{
    public interface INetworkStateManager
    {
        bool IsConnected { get; }
    }
}
