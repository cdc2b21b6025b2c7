/*
 * Extends ITimerActivity with a step that sets outage map events for a signed-in user.
 */
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IOutagesTimerActivity:ITimerActivity
    {
        Task SetAuthenticatedUserOutageMapEventsAsync();
    }
}
