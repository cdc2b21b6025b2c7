using System.Threading.Tasks;
using DALSALIN.Mobile.Utilities.TimerActivities;

namespace DALSALIN.Mobile.Interfaces
{
    /// <summary>
    /// OnRegistration decides whether the activity joins a pass, OnScheduleAsync does the work, and
    /// OnStopOrCompletion resets it. A single false from OnRegistration ends the whole pass.
    /// </summary>
    public interface ITimerActivity
    {
        /// <summary>
        /// How long for registration until we get a chance to execute. If the time passes the activity will be skipped.
        /// </summary>
        int DesiredTimerInterval { get; }

        /// <summary>
        /// Return true if the activity needs to be executed in the current scheduling. If anyone activity 
        /// return false. the current scheduling will be terminated.
        /// </summary>
        Task<bool> OnRegistration(int index);

        /// <summary>
        /// Returns True when perform successful.
        /// </summary>
        Task<bool> OnScheduleAsync();

        /// <summary>
        /// The current ativity stopped by the system caused by signout or routines termination.
        /// Activity will never be used after OnStop method. 
        /// Activity should be reset for reuse purposes.
        /// TimerUtiltiy destroy activities after OnStop.
        /// </summary>
        bool OnStopOrCompletion();

        /// <summary>
        /// The higher priority item keep on the list after each execution.
        /// The Lower priority might be destroyed after each pass of execution.
        /// </summary>
        ActivityPriority Priority { get; }


    }
}
