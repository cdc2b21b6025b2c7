/*
 * Extends ITimerActivity with starting a signed-in session from an int expiration time.
 */
namespace DALSALIN.Mobile.Interfaces
{
    public interface ISessionTimerActivity : ITimerActivity
    {
        void StartAuthenticatedSession(int expirationTime);
    }
}
